using IrasBasic;

namespace NoRA.Model
{
    /// <summary>
    /// Names the device types of events that need special handling on the display.
    /// </summary>
    public static class EventTypeConverter
    {
        public static class EreignisTyps
        {
            /// <summary>A secondary computer (co-processor) of the panel.</summary>
            public const DeviceType Nebenrechner = DeviceType.DEV_COPRO;

            /// <summary>The mains supply.</summary>
            public const DeviceType Netzausfall = DeviceType.DEV_NETZ;

            /// <summary>The panel network.</summary>
            public const DeviceType Verbindungsfehler = DeviceType.DEV_NETW;
        }
    }
}
