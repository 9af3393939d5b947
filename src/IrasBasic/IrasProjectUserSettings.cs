/*
 * Holds one user's connection and notification settings for a server, stored as a SQLite row
 * through the sqlite-net attributes, with the server URL as the key. The constructor fills in the
 * defaults, which leave the credentials blank, so a new instance counts as empty until a URL, user
 * name and password are set. IsRelayed is worked out from the URL prefix rather than stored in a
 * field. Clone gives a copy that can be edited apart from the original.
 */
using System;
using System.ComponentModel;
using SQLite;

namespace IrasBasic
{
    [Table("IrasProjectUserSettings")]
	public class IrasProjectUserSettings : INotifyPropertyChanged
	{
        /// <summary>
        /// Plain backing fields; serverUrl also holds the value of the primary-key column.
        /// </summary>
        string serverUrl;
        string userName;
        string password;
        string projectName;
        string boxLogoUrl;
        int boxLogoId;
        string boxIdentifier;
        bool alarmJumpOnly;
        bool notificationJump;
        bool nofifyOnlyFire;
        bool notifyOnlyComming;
        bool pushNotificationOff;
        bool notifyOnDisconnect;
        bool isHttpsEnabled;
        bool cacheAllMedia;
        bool cacheOnlyInWiFi;
        IrasOperatingSystem os;
        string notificationSound;
        bool sprachAusgabeBeiRevision;
        bool dinFeuerSound;
        bool allwaysPolling;
        /// <summary>
        /// Are these settings empty
        /// </summary>
        internal bool IsEmpty()
        {
            // Only the three credential properties are checked, and either null or an empty string
            // counts as missing. For example, a fresh instance has all three set to string.Empty,
            // so this returns true even though other fields have values.
            if (ServerUrl == null) return true;
            if (UserName == null) return true;
            if (Password == null) return true;

            if (ServerUrl == string.Empty) return true;
            if (UserName == string.Empty) return true;
            if (Password == string.Empty) return true;

            return false;
        }
        /// <summary>
        /// Because the server URL is the primary key, the table holds at most one settings row per
        /// server URL.
        /// </summary>
        [PrimaryKey]
        public string ServerUrl
        {
            get { return serverUrl; }
            set { serverUrl = value; }
        }
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        public string ProjectName
        {
            get { return projectName; }
            set { projectName = value; }
        }
        public string BoxLogoUrl
        {
            get { return boxLogoUrl; }
            set { boxLogoUrl = value; }
        }
        public int BoxLogoID
        {
            get { return boxLogoId; }
            set { boxLogoId = value; }
        }
        public string BoxIdentifier
        {
            get { return boxIdentifier; }
            set { boxIdentifier = value; }
        }
        public bool AlarmJumpOnly
        {
            get { return alarmJumpOnly; }
            set { alarmJumpOnly = value; }
        }
        public bool NotificationJump
        {
            get { return notificationJump; }
            set
            {
                if(notificationJump != value)
                {
                    notificationJump = value;
                }
            }
        }
        public bool NofifyOnlyFire
        {
            get { return nofifyOnlyFire; }
            set { nofifyOnlyFire = value; }
        }
        public bool NotifyOnlyComming
        {
            get { return notifyOnlyComming; }
            set { notifyOnlyComming = value; }
        }
        public bool PushNotificationOff
        {
            get { return pushNotificationOff; }
            set { pushNotificationOff = value; }
        }
        public bool NotifyOnDisconnect
        {
            get { return notifyOnDisconnect; }
            set { notifyOnDisconnect = value; }
        }
        public bool IsHttpsEnabled
        {
            get { return isHttpsEnabled; }
            set { isHttpsEnabled = value; }
        }
        public bool CacheAllMedia
        {
            get { return cacheAllMedia; }
            set { cacheAllMedia = value; }
        }
        public bool CacheOnlyInWiFi
        {
            get { return cacheOnlyInWiFi; }
            set { cacheOnlyInWiFi = value; }
        }
        public IrasOperatingSystem Os
        {
            get { return os; }
            set { os = value; }
        }
        public string NotificationSound
        {
            get { return notificationSound; }
            set { notificationSound = value; }
        }
        public bool SprachAusgabeBeiRevision
        {
            get { return sprachAusgabeBeiRevision; }
            set { sprachAusgabeBeiRevision = value; }
        }
        public bool DINFeuerSound
        {
            get { return dinFeuerSound; }
            set { dinFeuerSound = value; }
        }
        public bool AllwaysPolling
        {
            get { return allwaysPolling; }
            set { allwaysPolling = value; }
        }
        /// <summary>
        /// Worked out from ServerUrl each time it is read. A null URL gives false instead of
        /// throwing.
        /// </summary>
        public bool IsRelayed
        {
            get
            {
                if (ServerUrl == null) return false;

                return ServerUrl.StartsWith("https://relayed3.");
            }
        }
        /// <summary>
        /// The three credentials start as empty strings, not null, so IsEmpty is true and IsRelayed
        /// is false until they are filled. Both caching flags start true, and the sound starts as
        /// "silent". Flags not set here, such as PushNotificationOff and AllwaysPolling, keep the
        /// bool default of false.
        /// </summary>
        public IrasProjectUserSettings()
        {
            ServerUrl = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
            ProjectName = string.Empty;
            BoxIdentifier = string.Empty;
            AlarmJumpOnly = false;
            IsHttpsEnabled = false;
            NotificationJump = false;
            CacheOnlyInWiFi = true;
            CacheAllMedia = true;
            BoxLogoID = 0;
            BoxLogoUrl = "";
            Os = IrasOperatingSystem.Android;
            NotificationSound = "silent";
            SprachAusgabeBeiRevision = false;
            DINFeuerSound = true;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every field is a string, a bool, an int or an
        /// enum, so setting a property on the copy never changes the original. The PropertyChanged
        /// delegate field is copied too, so the clone starts with the same subscribers.
        /// </summary>
        internal IrasProjectUserSettings Clone()
        {
            return (IrasProjectUserSettings)MemberwiseClone();
        }
    }
}
