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
        LedLeuchtet = On,
        LedLeuchtetNicht = Off,
        LedLeuchtetBlinkt = Blink
    }

    /// <summary>
    /// Display mode of an FBF LED beside the steady light, which is mode 0 (LedState_e.On):
    /// FbfActivity compares the model's LedState_e with these by value.
    /// </summary>
    public enum FBFLedMode_e
    {
        BLINK = (int)LedState_e.Blink,
        OFF = (int)LedState_e.Off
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
        RED,
        GREEN,
        BLUE,
        LEDColorRed = RED
    }
}
