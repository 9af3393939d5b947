using System;
using IrasBasic;

namespace NoRA.Model
{

    /// <summary>Diese Klasse kann ein Gerät (Melder, Zentrale, Gruppe) beschreiben.
    /// Die Klasse stellt einen Datentransfer-Container dar. 
    /// </summary>
    public class NoraObjekt
    {
        #region Felder

        /// <summary>Gerätetyp</summary>
        public DeviceType Typ;

        /// <summary>Zentrale</summary>
        public int Zentrale;

        /// <summary>Gruppe</summary>
        public long Gruppe;

        /// <summary>Melder</summary>
        public int Melder;

        /// <summary>Der Name der Gruppe</summary>
        public string GruppenText;

        /// <summary>IRAS-Projekt-Ebene des Objektes</summary>
        public int Loop;

        /// <summary>Der Name des Melders</summary>
        public string MelderText;

        /// <summary>Beschreibt die einzigartige, in einem IRAS-Projekt unveränderliche
        /// Adresse, an der ein Ger&auml;t im Projekt hinterlegt wurde, als Ziffer. </summary>
        public int DeviceAdresse;

        #endregion

        #region Konstruktor

        /// <summary>Erstellt ein neues Ger&auml;teobjekt.</summary>
        /// <param name="typ">Der <see cref="DeviceType"> Ger&auml;tetyp</see>.</param>
        /// <param name="zentrale">Die Zentralenadresse.</param>
        /// <param name="gruppe">Die Gruppenadresse.</param>
        /// <param name="melder">Die Melderadresse.</param>
        /// <param name="loop">Die Loop-Ebene</param>
        /// <param name="devadr">Die Devices-Adresse (der eindeutige Ankerpunkt eines Melders oder Bediengeräts)</param>
        public NoraObjekt(DeviceType typ, int zentrale, long gruppe, int melder, int loop, int devadr)
        {
            Typ = typ;
            Zentrale = zentrale;
            Gruppe = gruppe;
            Melder = melder;
            Loop = loop;
            DeviceAdresse = devadr;
            // The texts start empty rather than null, so ToString and other readers never see null
            // from this constructor.
            GruppenText = String.Empty;
            MelderText = String.Empty;
        }

        /// <summary>
        /// Chains to the base constructor first, so the texts given here overwrite the empty
        /// defaults set there.
        /// </summary>
        public NoraObjekt(DeviceType typ, int zentrale, long gruppe, int melder, int loop, int devadr,
                string grpText, string mldText)
            : this (typ, zentrale, gruppe, melder, loop, devadr)
        {
            GruppenText = grpText;
            MelderText = mldText;
        }

        #endregion

        #region ToString

        /// <summary>
        /// Debug and log output; the names are quoted so empty texts still show up as "".
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                "Ebene: {0} | DevAdr: {1} | Typ: {2} | BMZ: {3} | Gruppe: {4} | Melder: {5} | GRPName: \"{6}\" MLDname: \"{7}\"",
                Loop, DeviceAdresse, Typ, Zentrale, Gruppe, Melder, GruppenText, MelderText);
        }
        #endregion
    }

}
