using IrasBasic;

namespace NoRA.Model
{
    /// <summary>
    /// Converts an Iras Event-Info into a Event that can be processed by NORA
    /// </summary>
    /// <remarks>
    /// due to the changes in the iras-setup, events arrive a little different
    /// </remarks>
    public class EventInfoEreignisConverter
    {
        /// <summary>
        /// conversion of a simple iras-info to a norawa-event
        /// </summary>
        /// <param name="info">the info</param>
        /// <returns>a norawa event</returns>
        public static NoraEreignis FromInfo(EventInfo info)
        {
            // Melder .. can be changed
            int melder = info.Melder;

            // Type : Typ
            DeviceType typ = ParseDeviceType((ushort)info.Typ, ref melder);

            // Ebene comes from info.LayerId. The text is empty, and melder is the value returned
            // through ParseDeviceType.
            return new NoraEreignis(info.LayerId, typ, info.Code, NoRA.Helper.CodeToString.Get(info.Code), info.BMZ, info.Gruppe, melder, "");
        }

        /// <summary>
        /// conversion of iras-info and iras-infodetail to a norawa-event
        /// </summary>
        /// <remarks>
        /// infos dont allow all kinds of codes, so we specialize here
        /// </remarks>  
        /// <param name="info">iras-info</param>
        /// <param name="details">iras-detail-info</param>
        /// <returns>a norawa event</returns>
        public static NoraEreignis FromDetails(EventInfo info, EventInfoDetail details)
        {
            // Detail values override the position fields taken from the info. Code is only
            // replaced when the info carried Multiple; any other code is kept.
            NoraEreignis r = FromInfo(info);
            if (r.Code == Codes.Multiple)
            {
                r.Code = ParseCodes(details);
            }
            // Category replaces the code name that FromInfo derived from the code.
            r.Codename = details.Category;
            r.Zentrale = details.BMZ;
            r.Gruppe = details.Gruppe;
            r.Melder = details.Melder;
            r.GruppenText = details.Text;
            return r;
        }

        /// <summary>
        /// device-types contain other information... so we have a number of special 
        /// cases to be considered
        /// </summary>
        /// <param name="type">the event-type</param>
        /// <param name="melder">the current index</param>
        private static DeviceType ParseDeviceType(int type, ref int melder)
        {
            // Types below 21 become 0x7FFF, and type 0x2F takes its type from melder. Other values
            // are cast unchanged to the DeviceType with that number.
            if (type < 21 || type == 0x2F)
            {
                if (type == 0x2F)
                {
                    type = melder;
                    melder = 1;
                }
                else
                {
                    type = 0x7FFF;
                }
            }
            return (DeviceType)type;
        }

        /// <summary>
        /// customcodes such as inactiv, statusoff etc can be hidden in the type.. we do something about that
        /// </summary>
        /// <param name="info">the info</param>
        /// <returns> the actual type</returns>
        private static Codes ParseCodes(EventInfo info)
        {
            if (info.Code == Codes.Multiple)
            {
                switch (info.LayerId)
                {
                    case 0:return Codes.On;
                    case 1:return Codes.StatusOff;
                    case 2 :return Codes.Inactive;
                    default: return Codes.Off;
                }
            }
            return info.Code;    // okay  that's not special at all..
        }

        /// <summary>
        /// further overlays in the codes determine what is or is not active
        /// </summary>
        /// <param name="details">iras-detail-info</param>
        private static Codes ParseCodes(EventInfoDetail details)
        {
            // Lower-casing uses the current culture. Any other text, including an empty one,
            // yields Unknown, and a null Category throws.
            switch (details.Category.ToLower())
            {
                case "fehler":return Codes.ActiveError;
                case "störung": return Codes.Anomalous;
                case "vorwarnung": return Codes.Warning;
                case "alarm": return Codes.Emergency;
                default: return Codes.Unknown;
            }
        }

    }
}
