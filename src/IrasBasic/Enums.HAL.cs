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
        WindowsMobile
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
        Blink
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
        Weiss
    }
}
