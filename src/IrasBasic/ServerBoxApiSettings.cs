namespace IrasBasic
{
    /// <summary>
    /// These codes are public, static and not readonly; VENDOR and PRODUCT copy a code once, at
    /// type initialisation, so later reassigning a code does not change them.
    /// </summary>
    public class SERVERBOX_VENDOR
    {
        public static string SYLELIA = "1";
        public static string NOTIFIER = "2";
        public static string BRAMELIN = "3";
    }
    public class SERVERBOX_PRODUCT
    {
        public static string IRAS = "1";
        public static string NORA = "2";
        public static string ERA = "3";
    }

    public class ServerBoxApiSettings
    {

        /// <summary>
        /// Static and writable, so a reassignment affects every URL built afterwards by every
        /// instance.
        /// </summary>
        public static string PAGEPATH = "/api_v3/page";
        public static string APIPATH = "/api_v3/wss/exec";
        public static string APIPATHREACTION = "/api_v3/wss/reaction?ClusterPath=/MainCluster/UNITIASServerOnACTIVEPassive$M";
        public static string FILEDOWNLOADAPIPATH = "/api_v3/wss/download";
        public static string APIV = "3";



        public static string VENDOR = SERVERBOX_VENDOR.SYLELIA;
        public static string PRODUCT = SERVERBOX_PRODUCT.ERA;


        private string userName;
        private string password;
        private string serverUrl;
        private bool isHttpsEnabled;
        private IrasOperatingSystem os;

        //private constructor for the NULL
        private ServerBoxApiSettings()
        {
            // Fields start as empty strings rather than null, Os starts as Unknown and
            // IsHttpsEnabled keeps its default of false.
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.ServerUrl = string.Empty;
            this.Os = IrasOperatingSystem.Unknown;
        }

        public ServerBoxApiSettings(string serverUrl, string userName, string password, IrasOperatingSystem _os, bool isHttpsEnabled)
        {
            // Null arguments become empty strings, so ServerUrl is never null after construction,
            // and the Build methods see an empty string instead.
            this.UserName = userName ?? string.Empty;
            this.Password = password ?? string.Empty;
            this.ServerUrl = serverUrl ?? string.Empty;
            this.IsHttpsEnabled = isHttpsEnabled;
            this.Os = _os;

        }

        public string UserName
        {
            get { return userName; }
            private set { this.userName = value; }
        }

        public string Password
        {
            get { return password; }
            private set { this.password = value; }
        }

        public string ServerUrl
        {
            get { return serverUrl; }
            private set { this.serverUrl = value; }
        }

        public bool IsHttpsEnabled
        {
            get { return isHttpsEnabled; }
            private set { this.isHttpsEnabled = value; }
        }

        public IrasOperatingSystem Os
        {
            get { return os; }
            private set { this.os = value; }
        }

        public bool IsRelayed
        {
            get
            {
                if (this.ServerUrl == null)
                {
                    return false;
                }
                return ServerUrl.StartsWith("https://relays");
            }
        }

        public static ServerBoxApiSettings Empty
        {
            get
            {
                // Each read creates a new instance, so two reads never return the same reference.
                return new ServerBoxApiSettings();
            }
        }

        /// <summary>
        /// ServerUrl is expected to carry no scheme. The scheme comes only from IsHttpsEnabled and
        /// is prepended here. A relayed ServerUrl ("https://relays…") carries its own, so the
        /// relayed URLs start with ServerUrl instead.
        /// </summary>
        public string UrlPrefix
        {
            get
            {
                string urlPrefix = "http://";
                if (IsHttpsEnabled)
                {
                    urlPrefix = "https://";
                }
                return urlPrefix;
            }
        }

        public string PasswordHash
        {
            get
            {
                // Recomputed from Password on every read, with nothing cached; an empty password
                // is passed to SHA1.Hash as it is.
                return SHA1.Hash(this.Password);
            }
        }

        public string BuildApiUrl(string session)
        {

            if (ServerUrl != null && ServerUrl != string.Empty)
            {

                // Relayed URLs are built from the relay server (ServerUrl, with its scheme) and the
                // session path only.
                if (IsRelayed)
                {
                    return this.ServerUrl + "/user/sessions/" + session + "/service";
                }
                else
                {
                    return UrlPrefix + this.ServerUrl + ServerBoxApiSettings.APIPATH + "/user/sessions/" + session + "/service";
                }

            }
            else
            {

                return string.Empty;
            }
        }

        public string BuildRevExportApiUrl(string session, int _boxapi)
        {

            if (ServerUrl != null && ServerUrl != string.Empty)
            {

                if (IsRelayed)
                {
                    return this.ServerUrl + "/user/sessions/" + session + "/service";
                }
                else
                {
                    // _boxapi is compared with the BoxApi values cast to int: WSS or REST selects
                    // PAGEPATH, and any other number selects APIPATH. The relayed branch ignores
                    // _boxapi altogether.
                    if (_boxapi == (int)BoxApi.BOXAPI_WSS || _boxapi == (int)BoxApi.BOXAPI_REST)
                    {
                        return UrlPrefix + this.ServerUrl + ServerBoxApiSettings.PAGEPATH + "/user/sessions/" + session + "/service";
                    }
                    else
                    {
                        return UrlPrefix + this.ServerUrl + ServerBoxApiSettings.APIPATH + "/user/sessions/" + session + "/service";
                    }

                }

            }
            else
            {

                return string.Empty;
            }
        }

        public string BuildFileDownloadApiUrl(string session)
        {

            if (ServerUrl != null)
            {

                if (IsRelayed)
                {
                    return this.ServerUrl + "/user/sessions/" + session + "/service";
                }
                else
                {
                    return UrlPrefix + this.ServerUrl + ServerBoxApiSettings.FILEDOWNLOADAPIPATH + "/user/sessions/" + session + "/download";
                }

            }
            else
            {

                return string.Empty;
            }

        }

        public string BuildReactionApiUrl(string session)
        {
            if (ServerUrl != null)
            {
                if (IsRelayed)
                {
                    return this.ServerUrl + "/user/sessions/" + session + "/service";
                }
                else
                {
                    return UrlPrefix + this.ServerUrl + ServerBoxApiSettings.APIPATHREACTION + "/user/sessions/" + session + "/service";
                }
            }
            else
            {

                return string.Empty;
            }

        }

        public string BuildIndexUrl(string session)
        {
            if (ServerUrl != null)
            {
                if (IsRelayed)
                {
                    return this.ServerUrl + "/user/sessions/" + session + "/service";
                }
                else
                {
                    return UrlPrefix + this.ServerUrl + "/remote_admin/?session=" + session + "/service";
                }
            }
            else
            {

                return string.Empty;
            }
        }
    }
}
