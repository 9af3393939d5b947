/*
 * SQLite-net table mappings for a box configuration keyed by MAC, a file store holding downloaded
 * bytes per URL and box, and pending downloads. The parameterless constructors let the library
 * create objects when it reads rows, and the other constructors fill every column except the
 * auto-increment ID.
 */
using SQLite;

namespace IrasBasic.Db
{
    [Table("ConfigurationID")]
    public class ConfigurationID
    {
        /// <summary>
        /// As the primary key, BoxMac allows one configuration row per box MAC; a plain Insert of
        /// an existing MAC fails where InsertOrReplace would overwrite the row.
        /// </summary>
        [PrimaryKey]
        public string BoxMac
        {
            get;
            set;
        }

        public int ID
        {
            get;
            set;
        }

        public int RouteCardID
        {
            get;
            set;
        }

        public ConfigurationID()
        {
        }

        public ConfigurationID(string _mac, int _id, int _laufkartenid)
        {
            BoxMac = _mac;
            ID = _id;
            RouteCardID = _laufkartenid;
        }

    }

    [Table("FileStore")]
    public class FileDBEntry
    {
        /// <summary>
        /// SQLite assigns this key on insert, so the constructors leave it at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        public string BoxMac
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as a blob column.
        /// </summary>
        public byte[] Data
        {
            get;
            set;
        }

        public FileDBEntry()
        {
        }

        public FileDBEntry(string _url, string _boxMac, byte[] _data)
        {
            Url = _url;
            Data = _data;
            BoxMac = _boxMac;
        }
    }

    [Table("PendingDownloads")]
    public class PendingDownload
    {
        public string Url { get; set; }

        public string MimeType { get; set; }

        public string Exportname { get; set; }

        /// <summary>
        /// Not auto-incremented, so the caller must supply a unique ID.
        /// </summary>
        [PrimaryKey]
        public long ID { get; set; }


        public PendingDownload()
        {
        }

        public PendingDownload(long _id, string _url, string _exportname, string _mimetype)
        {
            Url = _url;
            ID = _id;
            Exportname = _exportname;
            MimeType = _mimetype;
        }
    }
}
