using System.Collections.Concurrent;
using Newtonsoft.Json;
using ModernHttpClient;
using System.Net.Http;
using IrasBasic.Api;
using Plugin.TextToSpeech;
using XFControls;

namespace IrasBasic.Api
{
    public enum ErrorCodes
    {
        IsConnected,
        ConnectionLost
    };

    /// <summary>
    /// Values are explicit and start at 1; 0, the default of this type, matches no named key.
    /// </summary>
    public enum FBFCellID_e
    {

        /// <summary>
        /// Keep these numbers fixed; reordering members must not change them.
        /// </summary>
        UEEAusgeloest = 1,
        LoeschanlageAusgeloest = 2,
        BrandfallSteuerungAb = 3,
        AkustischeSignaleAb = 4,
        BMZRueckstellen = 5,
        UEEAb = 6,
        UEENrPruefen = 7,
        BedienfeldInBetrieb = 8

    };
}
