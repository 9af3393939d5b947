namespace IrasBasic
{
	using System;
	using System.Collections.Generic;
	using IrasBasic.Api;

	/// <summary>
	/// Contains all Data to communicate with a specified IRAS host.
	/// </summary>
	public partial class IrasProject
	{
		private string comServerVersion;
		private string webVersion;
		private string dbVersion;
		private string configVersion;
		private string boxIdentifier;
		private bool loginIncorrect;
		private int attemptsLeft;
		private int banTime;
		private bool banned;
		private IrasProject.FilterSettings historySettings;
		private IrasProject.FilterSettings revisionSettings;
		private long cachedMediaFileSize;
		private string boxLogoUrl;
		private string projectName;
		private ValvaVik.WebApi webAccess;
		private ServerBoxApi api;
		private A.AlarmListModel alarmModel;
		private CommunicationIf_FBF fbfModel;
		private A.FatModel fatModel;
		private ServerBoxApiSettings serverBoxSettings;
		private IrasProjectUserSettings userSettings;
		private long lastUpdate = 0;
		private bool isUpdating = false;
		private DateTime createDate;
		private static IrasProject emptyProject;
		private ProjectLogging appLogging;

		/// <summary>
		/// Parses a saved identifier string and loads auto-login project.
		/// </summary>
		/// <param name='serializedSettings'>
		/// Serialized settings.
		/// </param>
		internal IrasProject(string serializedSettings)
			: this(serializedSettings, false)
		{
		}

		internal IrasProject(string serializedSettings, bool loadModels)
		{
			var settings = new IrasProjectUserSettings();
			var tmp = serializedSettings;
			settings.UserName = serializedSettings.Substring(0, serializedSettings.IndexOf(",password:"));
			// Skips the 10 characters of ",password:" that follow the user name.
			tmp = tmp.Substring(serializedSettings.IndexOf(",password:") + 10 /* ,password: */);
			// The password ends at the last ",http\", so a comma in the user name or the password
			// is kept.
			settings.Password = tmp.Substring(0, tmp.LastIndexOf(",http\\"));
			// Skips the 6 characters of ",http\" so the remainder is the server URL exactly as
			// stored.
			tmp = tmp.Substring(tmp.LastIndexOf(",http\\") + 6 /* ,http\ */);
			settings.ServerUrl = tmp;
			this.Init(settings, loadModels);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IrasProject"/> class and loads it into memory.
		/// </summary>
		/// <param name='project'>
		/// Project.
		/// </param>
		internal IrasProject(IrasProjectUserSettings project)
			:this(project, true)
		{}

		internal IrasProject(IrasProjectUserSettings project, bool loadModels)
		{
			this.Init(project, loadModels);
		}

		#region public properties

		/// <summary>
		/// Gets the software version of the Iras-Com-Server.
		/// </summary>
		/// <value>The com server version.</value>
		internal string ComServerVersion
		{
			get { return comServerVersion; }
			private set { comServerVersion = value; }
		}

		/// <summary>
		/// Gets the software version of the Website used to connect to this server.
		/// </summary>
		/// <value>The web version.</value>
		internal string WebVersion
		{
			get { return webVersion; }
			private set { webVersion = value; }
		}

		/// <summary>
		/// Gets the software version of the IRAS-GrundDB
		/// </summary>
		/// <value>The db version.</value>
		internal string DBVersion
		{
			get { return dbVersion; }
			private set { dbVersion = value; }
		}

		/// <summary>
		/// Gets the current IRAS-Config version.
		/// </summary>
		/// <value>The config version.</value>
		internal string ConfigVersion
		{
			get { return configVersion; }
			private set { configVersion = value; }
		}

		/// <summary>
		/// Gets the box identifier.
		/// </summary>
		/// <value>The box identifier.</value>
		internal string BoxIdentifier
		{
			get { return boxIdentifier; }
			private set { boxIdentifier = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the login is incorrect.
		/// </summary>
		/// <value><c>true</c> if login incorrect; otherwise, <c>false</c>.</value>
		internal bool LoginIncorrect
		{
			get { return loginIncorrect; }
			set { loginIncorrect = value; }
		}

		/// <summary>
		/// Gets the attempts left until a ban is issued.
		/// </summary>
		/// <value>The attempts left.</value>
		internal int AttemptsLeft
		{
			get { return attemptsLeft; }
			set { attemptsLeft = value; }
		}

		/// <summary>
		/// Gets the time until a ban is over.
		/// </summary>
		/// <value>The ban time.</value>
		internal int BanTime
		{
			get { return banTime; }
			set { banTime = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is banned.
		/// </summary>
		/// <value><c>true</c> if banned; otherwise, <c>false</c>.</value>
		internal bool Banned
		{
			get { return banned; }
			set { banned = value; }
		}

		/// <summary>
		/// Gets the history filter settings.
		/// </summary>
		/// <value>The history filter settings.</value>
		internal IrasProject.FilterSettings HistorySettings
		{
			get { return historySettings; }
			private set { historySettings = value; }
		}

		/// <summary>
		/// Gets the revision filter settings.
		/// </summary>
		/// <value>The revision filter settings.</value>
		internal IrasProject.FilterSettings RevisionSettings
		{
			get { return revisionSettings; }
			private set { revisionSettings = value; }
		}

		/// <summary>
		/// Gets or sets the size of the cached media file.
		/// </summary>
		/// <value>The size of the cached media file.</value>
		internal long CachedMediaFileSize
		{
			get { return cachedMediaFileSize; }
			set { cachedMediaFileSize = value; }
		}

		/// <summary>
		/// Reads up to three digits starting at position 5 of the trimmed identifier, e.g.
		/// "ABCDE042X" gives 42. Any parse failure or a short identifier is logged and yields 0.
		/// </summary>
		internal int BoxIdentifierIntValue
		{
			get
			{
				int identifier = 0;
				try
				{
					// Length is measured on the untrimmed identifier while Substring runs on the
					// trimmed one, so surrounding spaces can push the end past the trimmed length
					// and throw.
					identifier = Convert.ToInt32(this.BoxIdentifier.Trim().Substring(5, Math.Min(3, this.BoxIdentifier.Length - 5)), 10);
				}
				catch (Exception ex)
				{
					Logger.Write(A.LogChannel.Debug, "ProjectInit: BoxIdentifier Int Parsing failed" + ex.ToString());
				}

				return identifier;
			}
		}
 
		/// <summary>
		/// Builds the full logo address from the API prefix, server URL and the relative path sent
		/// by the server. It is empty whenever the API, its settings or the relative path are
		/// missing or empty.
		/// </summary>
		internal string BoxLogoUrl
		{
			get
			{
				if (this.Api != null)
				{
					if (this.Api.Settings != null && this.boxLogoUrl != null)
					{
						if (this.boxLogoUrl != string.Empty)
						{
							return this.Api.Settings.UrlPrefix + this.Api.Settings.ServerUrl + "/" + this.boxLogoUrl;
						}
					}
				}

				return string.Empty;
			}

			private set { this.boxLogoUrl = value; }
		}

		/// <summary>
		/// Determines whether this instance needs polling.
		/// </summary>
		/// <returns><c>true</c> if this instance needs polling; otherwise, <c>false</c>.</returns>
		public bool NeedsPolling()
		{
			// Without a usable push token this project must be polled. The disconnect text is the
			// token value that marks a rejected second connection for the same user.
			if (this.Api == null || this.Api.PushToken == string.Empty || this.Api.PushToken == "Disconnect: only one connection per user allowed")
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets or sets the name of the project.
		/// </summary>
		/// <value>The name of the project.</value>
		internal string ProjectName
		{
			get { return this.projectName; }
			// Assigning an unchanged value does nothing. Null or empty falls back to the server
			// URL, or to "Default Project" when there is none. Every real change notifies the
			// project manager.
			set
			{
				if (this.projectName != value)
				{
					if (string.IsNullOrEmpty(value))
					{
						if (this.UserSettings == null || string.IsNullOrEmpty(this.UserSettings.ServerUrl))
						{
							this.projectName = "Default Project";
						}
						else
						{
							this.projectName = this.UserSettings.ServerUrl;
						}
					}
					else
					{
						this.projectName = value;
					}

					A.ProjectStore.Instance.NewEventsReceived(null);
				}
			}
		}

		/// <summary>
		/// Gets the web accessor.
		/// </summary>
		/// <value>The web accessor.</value>
		internal ValvaVik.WebApi WebAccess
		{
			get { return this.webAccess; }
			private set { this.webAccess = value; }
		}

		/// <summary>
		/// Gets the project's log.
		/// </summary>
		internal ProjectLogging AppLogging
		{
			get { return this.appLogging ?? (this.appLogging = new ProjectLogging(this)); }
		}

		/// <summary>
		/// Gets the server box API.
		/// </summary>
		/// <value>The api.</value>
		internal ServerBoxApi Api
		{
			get { return this.api; }
			private set { this.api = value; }
		}

		/// <summary>
		/// Gets the alarm model.
		/// </summary>
		/// <value>The alarm model.</value>
		internal A.AlarmListModel AlarmModel
		{
			get { return this.alarmModel; }
			private set { this.alarmModel = value; }
		}

		/// <summary>
		/// Gets the Figure Binary File model.
		/// </summary>
		/// <value>The Figure Binary File model.</value>
		internal CommunicationIf_FBF FbfModel
		{
			get { return this.fbfModel; }
			private set { this.fbfModel = value; }
		}

		/// <summary>
		/// Gets the Figure Adjustment Table model.
		/// </summary>
		/// <value>The Figure Adjustment Table model.</value>
		internal A.FatModel FatModel
		{
			get { return this.fatModel; }
			private set { this.fatModel = value; }
		}

		/// <summary>
		/// Gets the server box settings.
		/// </summary>
		/// <value>The server box settings.</value>
		internal ServerBoxApiSettings ServerBoxSettings
		{
			get { return this.serverBoxSettings; }
			private set { this.serverBoxSettings = value; }
		}

		/// <summary>
		/// Gets the user settings.
		/// </summary>
		/// <value>The user settings.</value>
		public IrasProjectUserSettings UserSettings
		{
			get { return this.userSettings; }
			private set { this.userSettings = value; }
		}

		/// <summary>
		/// Gets the last time (in ticks) of an update attempt.
		/// </summary>
		/// <value>The last update.</value>
		internal long LastUpdate
		{
			get { return this.lastUpdate; }
			private set { this.lastUpdate = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is updating.
		/// </summary>
		/// <value><c>true</c> if this instance is updating; otherwise, <c>false</c>.</value>
		internal bool IsUpdating
		{
			get { return this.isUpdating; }
			private set { this.isUpdating = value; }
		}

		/// <summary>
		/// Must stay in step with the parsing constructor, which expects exactly this layout and
		/// these literal separators.
		/// </summary>
		internal string SerializeSettings
		{
			get { return UserSettings.UserName + ",password:" + UserSettings.Password + ",http\\" + UserSettings.ServerUrl; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance can read its fat.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance can read fat; otherwise, <c>false</c>.
		/// </value>
		internal bool HasReadFat
		{
			get
			{
				if (this.Api != null)
				{
					if (this.Api.FatIsReadable)
					{
						return true;
					}

					// Without the readable flag, reading falls back to the FAT license entry,
					// which must contain the "FAT" and "value" keys.
					return this.Api._Lizenzeinfo["FAT"]["value"] == ServerBoxApi.DigitalTrueValue;
				}

				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance can read its fbf.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance can read its fbf; otherwise, <c>false</c>.
		/// </value>
		internal bool HasReadFbf
		{
			get
			{
				if (this.FbfModel != null && this.FbfModel.fbfKonfiguration != null)
				{
					if (this.Api != null)
					{
						// Servers below API version 2 only need the init command to be active.
						// Newer ones also need the FBF license entry.
						if (this.Api.ApiVersion < 2)
						{
							return this.FbfModel.fbfKonfiguration.active == 1;
						}
						else
						{
							if (this.FbfModel.fbfKonfiguration.active == 1)
							{
								return this.Api._Lizenzeinfo["FBF"]["value"] == ServerBoxApi.DigitalTrueValue;
							}
							else
							{
								return false;
							}
						}
					}

					return false;
				}

				return false;
			}
		}
		#endregion

		#region public functions

		public DateTime CreateDateTime
		{
			get { return this.createDate; }
			set { this.createDate = value; }
		}

		/// <summary>
		/// Inits this instance.
		/// </summary>
		/// <param name='project'>
		/// Project.
		/// </param>
		private void Init(IrasProjectUserSettings project)
		{
			this.Init(project, false);
		}

		/// <summary>
		/// Inits this instance.
		/// </summary>
		/// <param name='project'>
		/// Project.
		/// </param>
		private void Init(IrasProjectUserSettings project, bool loadModels)
		{
			// When no settings are given, a fresh settings object is used and the name falls back
			// to "Default Project".
			this.CreateDateTime = DateTime.Now;
			if (project == null)
			{
				project = new IrasProjectUserSettings();
				this.ProjectName = "Default Project";
			}

			this.UserSettings = project;
			// Identity, logo and name are cleared so that stale values from saved settings are not
			// shown before UpdateByInfo fills them from the server.
			this.UserSettings.BoxIdentifier = string.Empty;
			this.UserSettings.BoxLogoUrl = string.Empty;
			this.UserSettings.ProjectName = string.Empty;
			this.ProjectName = string.Empty;
			// The API settings are built from the user settings, so UserSettings must be assigned
			// first. The web accessor and API also receive this instance, so it must be partly set
			// up by then.
			this.ServerBoxSettings = new ServerBoxApiSettings(project.ServerUrl, project.UserName, project.Password, project.Os, project.IsHttpsEnabled);
			this.WebAccess = new ValvaVik.WebApi(this);
			this.Api = new ServerBoxApi(this.ServerBoxSettings, this);
			if (loadModels)
			{
				this.AlarmModel = new A.AlarmListModel(this);
				this.FbfModel = new CommunicationIf_FBF(this.Api);
				this.FatModel = new A.FatModel(this.Api);
			}

			this.HistorySettings = new IrasProject.FilterSettings();
			this.RevisionSettings = new IrasProject.FilterSettings();
			// Registers the project manager for new events from this API. Each Init call adds one
			// more registration.
			this.Api.AddNewEventsReceivedConsumer(A.ProjectStore.Instance);
		}

		/// <summary>
		/// Copies version, identity, logo and name data from a server info dictionary. Missing keys
		/// leave most values unchanged, but a missing logo key clears the logo. The settings are
		/// saved on every call.
		/// </summary>
		internal void UpdateByInfo(Dictionary<string, string> info)
		{
			if (info.ContainsKey("COMVERSION"))
			{
				ComServerVersion = info["COMVERSION"];
			}

			if (info.ContainsKey("WEBVERSION"))
			{
				WebVersion = info["WEBVERSION"];
			}

			if (info.ContainsKey("GRUNDDBVERSION"))
			{
				DBVersion = info["GRUNDDBVERSION"];
			}

			if (info.ContainsKey("CONFIGCYCLE"))
			{
				ConfigVersion = info["CONFIGCYCLE"];
			}

			if (info.ContainsKey("FIRMENLOGO"))
			{
				var logo = Serializer.Deserialize<MediaRefInfo>(info["FIRMENLOGO"]);
				// A changed logo id makes the cached file under the old URL stale, so it is
				// removed. This happens before the URL is overwritten, and before BoxIdentifier is
				// updated from this same info.
				if (logo.sk != this.UserSettings.BoxLogoID)
				{
					A.LocalStorage.DeleteCachedFile(this.UserSettings.BoxLogoUrl, this.BoxIdentifier);
				}

				this.UserSettings.BoxLogoID = logo.sk;
				this.UserSettings.BoxLogoUrl = logo.D;
				this.BoxLogoUrl = this.UserSettings.BoxLogoUrl;
			}
			else
			{
				this.UserSettings.BoxLogoID = 0;
				this.UserSettings.BoxLogoUrl = string.Empty;
				this.BoxLogoUrl = string.Empty;
			}

			if (info.ContainsKey("BOXIDENTIFIER"))
			{
				BoxIdentifier = info["BOXIDENTIFIER"];
			}

			if (info.ContainsKey("PROJEKTNAME"))
			{
				this.ProjectName = info["PROJEKTNAME"];
			}

			// Copied back after the logo and name steps so the saved settings match what is shown.
			this.UserSettings.ProjectName = this.ProjectName;
			this.UserSettings.BoxIdentifier = BoxIdentifier;
			A.LocalStorage.UpdateUserSettings(this.UserSettings);
		}

		/// <summary>
		/// Starts the update process.
		/// </summary>
		public void StartUpdate()
		{
			this.IsUpdating = true;
			// Stored in ticks, so 1 second is 10,000,000 ticks.
			this.LastUpdate = DateTime.Now.Ticks;
		}

		/// <summary>
		/// Completes the update process.
		/// </summary>
		public void FinishUpdate()
		{
			this.IsUpdating = false;
		}

		/// <summary>
		/// Worked einmalig auf der Box 
		/// </summary>
		internal void DoWork()
		{
			api.DoWork();
		}

		/// <summary>
		/// Returns the name of the project.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="IrasBasic.IrasProject"/>.
		/// </returns>
		public override string ToString()
		{
			return this.ProjectName;
		}
		#endregion

		#region Inner Classes
		public class FilterSettings
		{
			private bool dateused;
			private bool layerused;
			private bool objectused;
			private DateTime from;
			private DateTime to;
			private List<LevelFilter> layerfilter;
			private string filtertext;

			public FilterSettings()
			{
				// By default the filter covers 1 Jan 2009 up to 23:59:55 of the day the filter was
				// created.
				this.From = new DateTime(2009, 1, 1, 0, 0, 0);
				this.To = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 55);
				this.Layerfilter = new List<LevelFilter>();
			}

			internal bool Dateused
			{
				get { return this.dateused; }
				set { this.dateused = value; }
			}

			internal bool Layerused
			{
				get { return this.layerused; }
				set { this.layerused = value; }
			}

			internal bool Objectused
			{
				get { return this.objectused; }
				set { this.objectused = value; }
			}

			internal DateTime From
			{
				get { return this.from; }
				set { this.from = value; }
			}

			internal DateTime To
			{
				get { return this.to; }
				set { this.to = value; }
			}

			internal List<LevelFilter> Layerfilter
			{
				get { return this.layerfilter; }
				set { this.layerfilter = value; }
			}

			internal string FilterText
			{
				get { return this.filtertext; }
				set { this.filtertext = value; }
			}

			/// <summary>
			/// Only filters flagged as used are exported. The level list is passed on as the same
			/// list instance.
			/// </summary>
			public ExportFilter GetExportFilter()
			{
				ExportFilter ftr = new ExportFilter();
				if (this.Dateused)
				{
					ftr.TimeArea.From = this.From.ToString(IrasBasic.Api.IrasHelper.GmtTimeFormat);
					ftr.TimeArea.To = this.To.ToString(IrasBasic.Api.IrasHelper.GmtTimeFormat);
				}

				if (this.Layerused)
				{
					ftr.Levels = this.Layerfilter;
				}

				return ftr;
			}
		}
		#endregion
	}
}
