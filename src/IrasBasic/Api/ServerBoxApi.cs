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
        ConnectionLost,
        NO_ERROR,
        ERROR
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
        BedienfeldInBetrieb = 8,

        FBF_LF_UEAUS,
        FBF_LF_LAUS,
        FBF_LT_BSTOP,
        FBF_LT_AKSTOP,
        FBF_LT_BMRS,
        FBF_LT_UEAB,
        FBF_TASTER_ESTOP,
        FBF_TASTER_ÜPR,

        Key_Cell_BrandfallsteuerungAb,
        Key_Cell_BmzRueckstellen,
        Key_Cell_UeAb,
        Key_Cell_UePruefen,
        Key_Cell_AkkustischeSignaleAb,
        _KeyCellAkkustischeSignaleAbOhneProgrammierung,
        _KeyCellLedBetrieb,
        _KeyCellLedBrandfallsteuerung,
        _KeyCellLedLoeschanlageAusgeloest,
        _KeyCellLedRueckstellen,
        _KeyCellLedUeAb,
        _KeyCellLedUePruefen,
        _KeyCellLedUeAusgeloest,

        APPLE,
        GOOGLE,
        HDMI,
        CABLE,
        DISC,
        INTERNET,
        SATELLITE,
        POWER,
        SPLASH,
        KEY_1,
        KEY_2,
        BUTTON_1,
        BUTTON_2,
        BUTTON_3,
        BUTTON_4,
        BUTTON_5,
        BUTTON_6,
        BUTTON_7,
        BUTTON_8,
        BUTTON_9
    };
}
