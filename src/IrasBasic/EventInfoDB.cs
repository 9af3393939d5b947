/*
 * Persists EventInfo rows in the EventStore table, adding the box MAC and a language tag to the
 * inherited event fields.
 */
using System;
using System.IO;
using Environment = System.Environment;
using IrasBasic.Activitys;
using IrasBasic.Db;
using Path = System.IO.Path;
using Xamarin.Forms;
using SQLite;

namespace IrasBasic
{
    [Table("EventStore")]
   internal sealed class EventInfoDB:EventInfo
    {

        public EventInfoDB()
        {
        }

        /// <summary>
        /// Passes f to the base constructor, then tags the copy with the box and language.
        /// </summary>
        public EventInfoDB(EventInfo f, string mac, string lang) : base(f)
        {
            BoxMac = mac;
            Language = lang;
        }

        public string BoxMac { get; set; }
        /// <summary>
        /// The Language property is stored in a column named "Server", so raw queries must use that
        /// column name.
        /// </summary>
        [Column("Server")]
        public string Language { get; set; }


    }
}
