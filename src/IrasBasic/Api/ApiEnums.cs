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
        BUTTON_9,
        FBF_TASTER_ESTOP,

        // The box's names of the cells above (ServerBoxApi.RequestFbfState reads its LED list with them).
        FBF_LF_UEAUS = UEEAusgeloest,
        FBF_LF_LAUS = LoeschanlageAusgeloest,
        FBF_LT_BSTOP = BrandfallSteuerungAb,
        FBF_LT_AKSTOP = AkustischeSignaleAb,
        FBF_LT_BMRS = BMZRueckstellen,
        FBF_LT_UEAB = UEEAb,
        FBF_TASTER_ÜPR = UEENrPruefen,

        // CommunicationIf_FBF's LED store: the LED cells, as RequestFbfState maps the box's LED ids.
        _KeyCellLedUeAusgeloest = UEEAusgeloest,
        _KeyCellLedLoeschanlageAusgeloest = LoeschanlageAusgeloest,
        _KeyCellLedBrandfallsteuerung = BrandfallSteuerungAb,
        _KeyCellAkkustischeSignaleAbOhneProgrammierung = AkustischeSignaleAb,
        _KeyCellLedRueckstellen = BMZRueckstellen,
        _KeyCellLedUeAb = UEEAb,
        _KeyCellLedUePruefen = UEENrPruefen,
        _KeyCellLedBetrieb = BedienfeldInBetrieb,

        // CommunicationIf_FBF's key store: the box's BUTTON ids, as RequestFbfState maps them to the keys
        // and GetKeyValueFor to the key codes sent.
        Key_Cell_BrandfallsteuerungAb = FBF_LF_UEAUS,
        Key_Cell_AkkustischeSignaleAb = FBF_LF_LAUS,
        Key_Cell_BmzRueckstellen = FBF_LT_BSTOP,
        Key_Cell_UeAb = FBF_LT_AKSTOP,
        Key_Cell_UePruefen = FBF_LT_BMRS
    };
}
