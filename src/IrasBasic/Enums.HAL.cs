namespace IrasBasic
{
    /// <summary>
    /// Undef is first, so an uninitialised value reads as Undef.
    /// </summary>
    public enum IrasOperatingSystem
    {
        Undef,
        IOS,
        Android,
        WindowsMobile,
        Ios = IOS,
        Unknown,
        Uwp,
        Winphone
    }

    /// <summary>
    /// On is the first member, so default(LedState_e) is On rather than Off.
    /// </summary>
    public enum LedState_e
    {
        On,
        Off,
        Invisible,
        Pending,
        Blink,
        LedLeuchtet,
        LedLeuchtetNicht,
        LedLeuchtetBlinkt
    }

    /// <summary>
    /// Display mode of an FBF LED beside the steady light, which is mode 0.
    /// </summary>
    public enum FBFLedMode_e
    {
        BLINK = 1,
        OFF
    }

    /// <summary>
    /// Not public, so only usable within this assembly; Undef is the default value.
    /// </summary>
    enum LedColor_e
    {
        Undef,

        Schwarz,
        Rot,
        Gelb,
        Grün,
        Weiss,
        FBF_LEDCOLOR_NONE,
        LEDColorRed,
        RED,
        GREEN,
        BLUE
    }
}
