/*
 * SQLite table mapping each box MAC, the primary key and so one row per MAC, to a UDID string; the
 * empty constructor lets the library create rows it reads.
 */
using System.Security.Cryptography;
using Android.Content;
using Newtonsoft.Json;
using SQLite;

namespace IrasBasic
{
    [Table("UDIDs")]
   internal sealed class MacAndUDIDMap
    {
        public MacAndUDIDMap(string mac, string UDID)
        {
            BoxMac = mac;
            this.UDID = UDID;
        }
        public MacAndUDIDMap() { }

        [PrimaryKey]
        public string BoxMac { get; set; }
        public string UDID { get; set; }
    }
}
