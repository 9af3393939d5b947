using System;
using System.ComponentModel;
using IrasBasic;
using Xamarin.Forms;

namespace NoRA.Helper
{
    /// <summary>
    /// Represents all information about an iras project including meta-data 
    /// (e.g. login credentials, etc.) that can be displayed in the GUI.
    /// </summary>
    public class BindableProject : INotifyPropertyChanged
    {
        #region private fields

        /// <summary>Reference to the actual iras project. </summary>
        public IrasProject m_IrasProj;

        /// <summary>Editable copy of the Url of the server. </summary>
        private string m_strURL;

        /// <summary>Name of the project</summary>
        private string m_strProjectName;

        /// <summary>Project has an alarm event. </summary>
        private bool m_blIsAlarm;

        /// <summary>Project has an event different from alarm (error, etc.). </summary>
        private bool m_blIsOtherEvent;

        /// <summary>Indicates the connection status to the project.</summary>
        private bool m_blIsConnected;

        /// <summary>Indicates whether a notification jumps to the project.</summary>
        private bool m_blNotificationJump;

        /// <summary>Editable copy of the user name for the login</summary>
        private string m_strUsername;

        /// <summary>Indicates whether to connection should be done with https. </summary>
        private bool m_useHttps;

        /// <summary>Editable copy of the password for the login</summary>
        private string m_strPassword;

        /// <summary>
        /// Backing delegate for PropertyChanged, updated lock-free like the event accessors in
        /// PelneLiaModel.
        /// </summary>
        private PropertyChangedEventHandler m_ptrOnPropertyChanged;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="BindableProject"/> class.
        /// </summary>
        /// <param name="_proj">Proj.</param>
        public BindableProject(IrasProject _proj)
        {
            // May be null. UpdateValues then leaves all fields at their defaults.
            m_IrasProj = _proj;
            UpdateValues();
        }

        #region properties

        /// <summary>Gets or sets the URL.</summary>
        /// <value>The URL.</value>
        public string Url
        {
            get { return m_strURL; }
            set
            {
                // No equality check here, so binding listeners are notified even for an unchanged
                // value.
                m_strURL = value;

                OnPropertyChanged("Url");
            }
        }

        /// <summary>Gets or sets the name of the project.</summary>
        /// <value>The name of the project.</value>
        public String ProjectName
        {
            get { return m_strProjectName; }
            set
            {
                m_strProjectName = value;
                OnPropertyChanged("ProjectName");
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is alarm.</summary>
        /// <value><c>true</c> if this instance is alarm; otherwise, <c>false</c>.</value>
        public bool IsAlarm
        {
            get { return m_blIsAlarm; }
            set
            {
                m_blIsAlarm = value;
                OnPropertyChanged("IsAlarm");
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is other event.</summary>
        /// <value><c>true</c> if this instance is other event; otherwise, <c>false</c>.</value>
        public bool IsOtherEvent
        {
            get { return m_blIsOtherEvent; }
            set
            {
                m_blIsOtherEvent = value;
                OnPropertyChanged("IsOtherEvent");
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is connected.</summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected
        {
            get { return m_blIsConnected; }
            set
            {
                m_blIsConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [notification jump].
        /// </summary>
        /// <value><c>true</c> if [notification jump]; otherwise, <c>false</c>.</value>
        public bool NotificationJump
        {
            get { return m_blNotificationJump; }
            set
            {
                m_blNotificationJump = value;
                // Unlike the other setters, this one writes straight through to the project's user
                // settings, not only the editable copy.
                m_IrasProj.UserSettings.NotificationJump = value;
                OnPropertyChanged("NotificationJump");
            }
        }

        /// <summary>Gets or sets the name of the user.</summary>
        /// <value>The name of the user.</value>
        public string UserName
        {
            get { return m_strUsername; }
            set
            {
                // The notification is suppressed on equal values, which avoids binding feedback
                // loops in two-way text fields.
                if (value != m_strUsername)
                {
                    m_strUsername = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether [use HTTPS].</summary>
        /// <value><c>true</c> if [use HTTPS]; otherwise, <c>false</c>.</value>
        public bool UseHttps
        {
            get { return m_useHttps; }
            set
            {
                if( value != m_useHttps )
                {
                    m_useHttps = value;
                    OnPropertyChanged("UseHttps" );
                }
            }
        }

        /// <summary>Gets or sets the password.</summary>
        /// <value>The password.</value>
        public string Password
        {
            get { return m_strPassword; }
            set
            {
                if (value != m_strPassword)
                {
                    m_strPassword = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        #endregion

        #region public Methods

        /// <summary>Updates all of its visible values from its <see cref="BindableProject.m_IrasProj">IrasProject</see> . </summary>
        public void UpdateValues()
        {
            if (m_IrasProj != null)
            {
                // Each assignment goes through the setter, so every property raises
                // PropertyChanged, and NotificationJump also writes its value back to the
                // settings.
                IsConnected = m_IrasProj.Connected;

                ProjectName = m_IrasProj.ProjectName;
                // Throws if the project has no UserSettings.
                Url = m_IrasProj.UserSettings.ServerUrl;
                IsAlarm = m_IrasProj.HasUnacknowledgedPersistentAlarm;
                IsOtherEvent = m_IrasProj.HasUnacknowledgedPermanentAlarm;
                NotificationJump = m_IrasProj.UserSettings.NotificationJump;
                UserName = m_IrasProj.UserSettings.UserName;
                UseHttps = m_IrasProj.UserSettings.IsHttpsEnabled;
                Password = m_IrasProj.UserSettings.Password;
            }
        }

        /// <summary>Gets the updated user settings.</summary>
        /// <returns>The user settings.</returns>
        public IrasProjectUserSettings GetUserSettings()
        {
            // Built from the editable copies, so unsaved UI edits are included. NotificationJump
            // is not part of this object.
            return new IrasProjectUserSettings()
                {
                    ProjectName = ProjectName, 
                    ServerUrl = Url,
                    UserName = UserName,
                    Password = Password,
                    IsHttpsEnabled = UseHttps,
                    Os = Device.OnPlatform( IrasOperatingSystem.Android,
                                            IrasOperatingSystem.Ios, 
                                            IrasOperatingSystem.Winphone )
                };
        }

        /// <summary>
        /// Gets the underlying <see cref="IrasProject">object</see>.
        /// </summary>
        /// <value>The original project.</value>
        public IrasProject OriginalProject
        {
            get { return m_IrasProj; }   
        }

        public override String ToString()
        {
            return ProjectName;
        }
        #endregion

        #region events
        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Compare-and-swap loop: retry until the delegate was not replaced meanwhile by
                // another thread.
                PropertyChangedEventHandler ptrOriginal = m_ptrOnPropertyChanged;
                PropertyChangedEventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    PropertyChangedEventHandler ptrUpdated = (PropertyChangedEventHandler)System.Delegate.Combine(ptrNew, value);
                    ptrOriginal =
                        System.Threading.Interlocked.CompareExchange(ref m_ptrOnPropertyChanged, ptrUpdated, ptrNew);
                }
                while (ptrOriginal != ptrNew);
            }

            remove
            {
                PropertyChangedEventHandler ptrOriginal = m_ptrOnPropertyChanged;
                PropertyChangedEventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    PropertyChangedEventHandler ptrUpdated = (PropertyChangedEventHandler)System.Delegate.Remove(ptrNew, value);
                    ptrOriginal =
                        System.Threading.Interlocked.CompareExchange(ref m_ptrOnPropertyChanged, ptrUpdated, ptrNew);
                }
                while (ptrOriginal != ptrNew);            
            }
        }

        private void OnPropertyChanged(string val)
        {
            // The field is read twice, so a handler removed on another thread between the check
            // and the call can leave a null delegate.
            if (m_ptrOnPropertyChanged != null)
            {
                m_ptrOnPropertyChanged(this, new PropertyChangedEventArgs(val));

            }
        }

        #endregion
    }
}
