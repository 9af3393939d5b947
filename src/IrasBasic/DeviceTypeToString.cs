/*
 * Maps a DeviceType to a display string from StringTable. The enum's raw ushort value is shifted
 * down by a constant offset, and the difference picks the entry. One raw value has its own entry,
 * and every other value falls back to the entry that difference 100 returns.
 */
namespace IrasBasic
{
    public static class DeviceTypeToString
    {
        /// <summary>
        /// Several differences share an entry: 107, 99 and 21 all return StringTable.Get(7742), 106
        /// and 98 return 7747, 96 and 72 return 7873, 93 and 74 return 7930, and 59 and 52 return
        /// 5064. Example: a raw value of exactly offset+3 returns StringTable.Get(8561).
        /// </summary>
        public static string Get(DeviceType typ)
        {
            // A raw value below the offset gives a negative difference that no case matches. Gaps
            // such as 2, 4 to 9 or 88 to 91 have no case either, and all of these reach the
            // default.
            switch ((ushort)typ - IntConstants.Get(5989))
            {
                case 107:
                    return StringTable.Get(7742);
                case 106:
                    return StringTable.Get(7747);
                case 105:
                    return StringTable.Get(7762);
                case 104:
                    return StringTable.Get(7771);
                case 103:
                    return StringTable.Get(7792);
                case 102:
                    return StringTable.Get(7809);
                case 101:
                    return StringTable.Get(7818);
                case 100:
                    return StringTable.Get(7845);
                case 99:
                    return StringTable.Get(7742);
                case 98:
                    return StringTable.Get(7747);
                case 97:
                    return StringTable.Get(7858);
                case 96:
                    return StringTable.Get(7873);
                case 95:
                    return StringTable.Get(7888);
                case 94:
                    return StringTable.Get(7913);
                case 93:
                    return StringTable.Get(7930);
                case 92:
                    return StringTable.Get(7959);
                case 87:
                    return StringTable.Get(7976);
                case 86:
                    return StringTable.Get(8013);
                case 81:
                    return StringTable.Get(8054);
                case 79:
                    return StringTable.Get(8065);
                case 78:
                    return StringTable.Get(8078);
                case 77:
                    return StringTable.Get(7220);
                case 76:
                    return StringTable.Get(8115);
                case 75:
                    return StringTable.Get(8142);
                case 74:
                    return StringTable.Get(7930);
                case 73:
                    return StringTable.Get(8185);
                case 72:
                    return StringTable.Get(7873);
                case 71:
                    return StringTable.Get(8198);
                case 70:
                    return StringTable.Get(8223);
                case 67:
                    return StringTable.Get(8236);
                case 66:
                    return StringTable.Get(8251);
                case 65:
                    return StringTable.Get(8276);
                case 64:
                    return StringTable.Get(8283);
                case 63:
                    return StringTable.Get(8300);
                case 62:
                    return StringTable.Get(8327);
                case 61:
                    return StringTable.Get(5512);
                case 60:
                    return StringTable.Get(5389);
                case 59:
                    return StringTable.Get(5064);
                case 57:
                    return StringTable.Get(8346);
                case 52:
                    return StringTable.Get(5064);
                case 42:
                    return StringTable.Get(8361);
                case 36:
                    return StringTable.Get(8384);
                case 35:
                    return StringTable.Get(8395);
                case 34:
                    return StringTable.Get(8402);
                case 33:
                    return StringTable.Get(8429);
                case 27:
                    return StringTable.Get(8458);
                case 25:
                    return StringTable.Get(8485);
                case 22:
                    return StringTable.Get(8492);
                case 21:
                    return StringTable.Get(7742);
                case 11:
                    return StringTable.Get(8525);
                case 10:
                    return StringTable.Get(8548);
                case 3:
                    return StringTable.Get(8561);
                case 1:
                    return StringTable.Get(8568);
                default:
                    // Only values matching no case get here; this check compares the unshifted raw
                    // value, not the difference.
                    if ((ushort)typ == IntConstants.Get(5993))
                    {
                        return StringTable.Get(7729);
                    }
                    break;
            }
            // Reached when the default's check fails; it returns the same entry as difference 100.
            return StringTable.Get(7845);
        }
    }
}
