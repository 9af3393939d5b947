/*
 * Declares the model that NoRA reads: the Ereignisse list with a copying accessor, the Sammel
 * flags, connection and BedienungMoeglich state, display layers and all objects.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;


namespace NoRA.Model
{
    public interface IPelneLiaModel
    {
        List<NoraEreignis> Ereignisse { get; }
        /// <summary>
        /// Deep Copy der Liste 
        /// </summary>
        /// <returns></returns>
        List<NoraEreignis> CloneEreignisse();
        /// <summary>
        /// The handlers are plain EventHandler, so subscribers must read the properties again after
        /// a change.
        /// </summary>
        event EventHandler     NewData;
        event EventHandler     BoxConfigurationChanged;
        event EventHandler     TestStatusChanged;
        bool Sammelfeuer { get; }
        bool Sammelstoerung { get; }
        bool SammelAbschaltung { get; }
        bool SammelTest { get; }
        bool IrasConnected { get; }
        bool BedienungMoeglich { get; }
        List<NoraAnzeigeEbene> AnzeigeEbenen { get; }
        List<NoraObjekt> AlleObjekte { get; }
        string GetConnectionStatus();
    }
}
