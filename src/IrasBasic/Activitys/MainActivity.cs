/*
 * Runs the launcher screen: a side drawer holds the project list, and a single alarm fragment
 * shows whichever project is selected. OnCreate publishes the activity as a static instance, hooks
 * crash reporting and download callbacks, and loads preferences on a fresh start. It also makes
 * itself the ProjectStore listener. OnCreate, OnNewIntent and OnResume each start the background
 * service when it is not found running. The store calls back through ProjectListChanged and
 * SelectedProjectChanged, which build or refresh the list adapter and pass the project to the
 * fragment. Numbered dialogs from OnCreateDialog cover notes, revision start, exports, build
 * number, device reset and fire messages. Export choices end in DoDownload, and finished downloads
 * come back in DownloadFinished and go to a share chooser.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using Plugin;
using System;
using System.IO;
using AudioManager;
using System.Linq;
using Xamarin.Forms;
using IrasBasic.Api;
using IrasBasic.Utility;
using IrasBasic.BackgroundService;
using Android.Support.V4.Widget;

using Android.Preferences;
using Android.Util;
using Xamarin;
using ZenteRen;
using A;
using CheckBox = Android.Widget.CheckBox;

namespace IrasBasic.Activitys
{
	/// <summary>
	/// For the listed keyboard and orientation changes the activity is not recreated, and
	/// OnConfigurationChanged runs instead. MainLauncher makes this the activity the launcher
	/// opens.
	/// </summary>
	[Activity
		( ScreenOrientation = ScreenOrientation.SensorLandscape //+ Configuration of IRAS
        , Label = "IRAS basic"
		, WindowSoftInputMode = SoftInput.AdjustPan //+ Configuration of IRAS
		, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation
	    , Icon = "@drawable/ic_launcher"
        , MainLauncher = true
        , Theme = "@style/CustomTheme.IFAMIOS"

    )]
	public class MainActivity : Activity, IProjectStoreConsumer, IDownloadFinished
	{
        // rev
        public const int DIALOG_REVISONITEM = 0;
        /// <summary>
        /// Ids passed to ShowDialog and matched in the switch of OnCreateDialog; the numbering
        /// skips 2.
        /// </summary>
        public const int DIALOG_START_REVSION = 1;
        public const int DIALOG_EXPORTREVISION = 3;           
        public const int DIALOG_EXPORTHISTORY = 4;        
        public const int DIALOG_BUILDNR = 5;
        public const int DIALOG_RESETBMZ = 6;
        public const int DIALOG_FIRE = 7;
        /// <summary>
        /// Bundle and extra keys. DIALOG_NOTE_ARG_UNIQUEURL holds the same string as
        /// DIALOG_PROJECT_ARG_BOXIDENTIFIER, so both write and read the same key.
        /// </summary>
        public static string DIALOG_PROJECT_ARG_BOXIDENTIFIER = "boxid";
        public static string DIALOG_NOTE_ARG_TITLE = "title";
        public static string DIALOG_NOTE_ARG_BMZ = "bmz";
        public static string DIALOG_NOTE_ARG_ZONE = "zone";
        public static string DIALOG_NOTE_ARG_DET = "det";
        public static string DIALOG_NOTE_ARG_UNIQUEURL = "boxid";    

        private DrawerLayout drawerLayout;
        private Android.Widget.ListView projectList;
        private LinearLayout projectBar;
        private Dictionary<string, AlarmFragment> alarmFragments;
        /// <summary>
        /// The one fragment placed in root_frame; every project change, language update and back
        /// press is forwarded to it.
        /// </summary>
        private AlarmFragment alarmFragment;

        /// <summary>
        /// Assigned to the newest activity in OnCreate; static code such as KillAll and callers of
        /// Instance reach the activity through it.
        /// </summary>
        private static MainActivity _instance;
        private string title;
        private string drawerTitle;
		/// <summary>
		/// Only logs when no activity exists yet and still returns null, so callers must handle
		/// null themselves.
		/// </summary>
		public static MainActivity Instance
		{
			get
			{
				if (_instance == null)
				{
                    System.Console.WriteLine("Mainactivity Instance not ready");
				}

				return _instance;
			}
		}

	
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Set first so code later in OnCreate that goes through Instance, such as
			// Instance.StartService, already finds this activity.
			_instance = this;

            BackgroundService.IrasBackgroundService.InitInsights();

			// Sends unhandled managed exceptions to UnhandledException; OnDestroy removes the same
			// handler so the static event stops referencing this activity.
			AndroidEnvironment.UnhandledExceptionRaiser += UnhandledExceptionHandler;

			IrasBasicApp.GetInstance ().CreateFolders ();


            // initialize content
			SetContentView (Resource.Layout.Main);
			// Forms must be initialised before any Forms view exists; the ViewInitialized handler
			// below then sees each Forms view as it is created.
			Xamarin.Forms.Forms.Init (this, savedInstanceState);

          	A.LocalStorage.CheckTables ();

			// Copies a non-blank StyleId of each Forms view into the native ContentDescription, so
			// the native view carries the same identifier; blank ids leave the description
			// untouched.
			Xamarin.Forms.Forms.ViewInitialized += (object sender, ViewInitializedEventArgs e) =>
			{
				if (!string.IsNullOrWhiteSpace(e.View.StyleId)) {
					e.NativeView.ContentDescription = e.View.StyleId;
				}
			};

			// Only a German system language picks German; any other code, for example "fr", falls
			// back to English.
			var lang = Resources.System.Configuration.Locale.Language.ToLower ();
			if (lang == "de")
				Txt.CurrentLanguage = Txt.CurrentLanguageDE;
			else
				Txt.CurrentLanguage = Txt.CurrentLanguageEN;
			//fill all texts 
			Txt.Get(Text.LoginPassword);
			Txt.Get(Text.LoginLogin);
			Txt.Get(Text.LoginWarningInvalidPassword);
			Txt.Get(Text.LoginWarningUserNotfound);
			Txt.Get(Text.LoginWarningOffline);
			Txt.Get(Text.LoginWarningUnknown);
			Txt.Get(Text.LoginServer);
			Txt.Get(Text.LoginWarningOldAppVersion);
			Txt.Get(Text.NoteCancel);
			Txt.Get(Text.NoteOk);
			Txt.Get(Text.Ok);
			Txt.Get(Text.Cancel);

            // Registers this activity as the IDownloadFinished receiver, which is how
            // DownloadFinished gets called after DoDownload.
            DownloadHelper.Register(this);

            // Remember title
            title = drawerTitle = Title;

            // Create Alarm Fragment
            alarmFragment = new AlarmFragment();
            // ExecutePendingTransactions runs the commit at once, so the fragment is attached
            // before UpdateLanguage calls alarmFragment.UpdateLanguage at the end of OnCreate.
            FragmentManager.BeginTransaction().Replace(Resource.Id.root_frame, alarmFragment).CommitAllowingStateLoss();
            FragmentManager.ExecutePendingTransactions();
            alarmFragments = new Dictionary<string, AlarmFragment>();

            // Create ProjectBar
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // A transparent scrim leaves the alarm view unshaded while the drawer is open.
            drawerLayout.SetScrimColor(Android.Graphics.Color.Transparent);
            projectList = FindViewById<Android.Widget.ListView>(Resource.Id.projectlist);
            projectBar = FindViewById<LinearLayout>(Resource.Id.projectbar);
            // Drawer width is 60 percent of the screen width, truncated to whole pixels; for
            // example 1920 px gives 1152 px.
            projectBar.LayoutParameters.Width = (int)(Resources.DisplayMetrics.WidthPixels * 0.6);
            TextView headline = FindViewById<TextView>(Resource.Id.project_headline);
            headline.SetTextSizeDirect(Resource.Dimension.iras_headline);
            // Tapping the headline opens project settings with an empty identifier, the
            // add-project path.
            headline.Click += Addproject_Clicked;
            FindViewById<TextView>(Resource.Id.projectbar_version).SetTextSizeDirect(Resource.Dimension.iras_version);

            // Additional tasks if this Activity was just created
            if (savedInstanceState == null)
            {               
                // Delete Shared Resources
                SharedFiles.Delete();

                // Start Notifictaion Service
                Instance.StartService(new Intent(this, typeof(IrasBackgroundService)));

                // Load saved Preferences
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                IrasBasicApp.GetInstance().Preferences = prefs;
                // Both preferences are stored as strings. If TryParse fails, the out value is 0,
                // so a malformed timeout becomes 0; the default "10000" gives 10000.
                int timeout; Int32.TryParse(prefs.GetString("service_timeout", "10000"), out timeout);
                ProjectStore.Instance.RequestTimeout = timeout;
                // The value is in milliseconds and PollInterval gets seconds through integer
                // division: the default 300000 gives 300, 1500 gives 1, and a malformed string
                // gives 0.
                int updatetime; Int32.TryParse(prefs.GetString("sync_frequency", "300000"), out updatetime);
                ProjectStore.Instance.PollInterval = updatetime / 1000;
            }
            else if (!IsMyServiceRunning())
            {
                Instance.StartService(new Intent(this, typeof(IrasBackgroundService)));
            }
            // The listener is set before polling is switched on, so every store callback has a
            // receiver. UpdateLanguage below also calls NotifyListener to push the current state
            // once.
            ProjectStore.Instance.Listener = this;
            ProjectStore.Instance.IsPolling = true;

            UpdateLanguage();
        }

        /// <summary>
        /// Masks the screen size class out of ScreenLayout; large and extra large count as tablets,
        /// while small and normal return false.
        /// </summary>
        public static bool isTablet(Context context)
        {
            return (context.Resources.Configuration.ScreenLayout
                    & ScreenLayout.SizeMask) >= ScreenLayout.SizeLarge;
        }
        
        /// <summary>
        /// Runs when an intent reaches the already running activity. A "pushurl" extra is looked up
        /// as a project box identifier.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            var extra = intent.Extras;
            if (extra != null)
            {
                if (extra.ContainsKey("pushurl"))
                {
                    string url = extra.GetString("pushurl");
                    IrasProject target = ProjectStore.Instance.ProjectByBoxIdentifier(url);
                    // The lookup may return null or the IrasProject.EmptyProject placeholder. Both
                    // mean no matching project, and the push URL is then ignored.
                    if (target != null && target != IrasProject.EmptyProject)

                    {
                        // Calls SelectedProjectChanged directly, so the fragment and list change
                        // without going through the store's SelectedProject setter. The store is
                        // then told the start came from a push message.
                        SelectedProjectChanged(target);
                        ProjectStore.Instance.IsStartingFromPushMessage = true;
                        System.Console.WriteLine(url);
                    }
                }
            }
            if (!IsMyServiceRunning())
            {
                Instance.StartService(new Intent(this, typeof(IrasBackgroundService)));
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            var work = IsMyServiceRunning();
            if (!IsMyServiceRunning())
            {
                Instance.StartService(new Intent(this, typeof(IrasBackgroundService)));
            }

            // The drawer is opened on resume only when there are at least two projects; with zero
            // or one it stays closed.
            if (ProjectStore.Instance != null)
            {
                if (ProjectStore.Instance.GetProjects().Count > 1)
                {
                    ShowProjectBar();
                }
            }
        }

        /// <summary>
        /// The C# type name is cut to the part from its last dot, for example
        /// ".IrasBackgroundService". Any running service whose class name contains that suffix
        /// counts as a match.
        /// </summary>
        private bool IsMyServiceRunning()
        {
            var serviceName = typeof(IrasBackgroundService).ToString();
            serviceName = serviceName.Substring(serviceName.LastIndexOf('.'));
            return GetRunnigServices().Count(s => s.Contains(serviceName)) > 0;
        }

        private IEnumerable<string> GetRunnigServices()
        {
            // int.MaxValue asks for every running service, and only the class names are kept.
            return ((ActivityManager)GetSystemService(ActivityService)).GetRunningServices(int.MaxValue)
                    .Select(p => p.Service.ClassName).ToList();
        }
        
        /// <summary>
        /// Needs the views, the list and the fragment that OnCreate sets up, so it can only run
        /// after them. It rewrites the drawer texts, rebuilds or refreshes the list, re-sends the
        /// store state and has the fragment reload its own texts.
        /// </summary>
        private void UpdateLanguage()
        {
            // Apply text to menu titles
            FindViewById<TextView>(Resource.Id.project_headline).Text = Txt.Get(Text.ProjectList);
            FindViewById<TextView>(Resource.Id.projectbar_version).Text = Txt.Get(Text.AppVersion);
            ProjectListChanged();
            ProjectStore.Instance.NotifyListener();
            alarmFragment.UpdateLanguage();
        }

        public void ShowProjectBar()
        {
            drawerLayout.OpenDrawer(projectBar);
        }

        void UnhandledExceptionHandler(object sender, RaiseThrowableEventArgs e)
		{
			UnhandledException (e.Exception);
		}
        

        /// <summary>
        /// Reports the exception to Insights, then builds an email intent with time, version name,
        /// message and stack trace. The message/rfc822 type limits the chooser to mail apps. Finish
        /// closes the activity after the chooser is started.
        /// </summary>
        public void UnhandledException (Exception _ex)
		{			
			var rediectIntent = new Intent(Intent.ActionSend);

            Insights.Report(_ex, Insights.Severity.Error);
            rediectIntent.PutExtra(Intent.ExtraEmail, new[] {"iras@support.example"});
            rediectIntent.PutExtra(Intent.ExtraSubject, "Crash Report IRAS Basic on Android (" + _ex.Message + ")");
            rediectIntent.PutExtra(Intent.ExtraText, System.DateTime.Now.ToString()
                + "\nApp version: " + PackageManager.GetPackageInfo(PackageName, 0).VersionName
                + "\n" + _ex.Message
                + "\n" + _ex.StackTrace);
            rediectIntent.SetType("message/rfc822");
			StartActivity(Intent.CreateChooser(rediectIntent, Txt.Get(Text.CrashReport)));

			// Prevent Hang on Deletion of used ressources
			Finish();
		}                

        private void Addproject_Clicked(Object b, EventArgs e)
        {
            OpenProjectDialog(string.Empty);
        }

        /// <summary>
        /// Passes the identifier under "boxid" to ProjectSettingsActivity; the headline tap passes
        /// an empty string, and other callers pass a project's box identifier.
        /// </summary>
        public void OpenProjectDialog(string _identifier)
        {
            Intent openform = new Intent(this, typeof(ProjectSettingsActivity));
            openform.PutExtra(DIALOG_PROJECT_ARG_BOXIDENTIFIER, _identifier);
            StartActivity(openform);
        }

        /// <summary>
        /// The fragment receives the project first, then the list highlight is moved to match it.
        /// </summary>
        private void ChangeSelectedProject(IrasProject project)
        {
			// Add fragment and set Project
			alarmFragment.ProjectChanged (project);


            SelectItemInProjectList(project);
        }

        private void SelectItemInProjectList(IrasProject project)
        {           
            // A project missing from the adapter gives -1 and leaves the highlight unchanged.
            // SetItemChecked is posted to the UI thread, so this can be reached from another
            // thread.
            int nSelectedItem = GetIndex(project);
            if (nSelectedItem != -1)
                RunOnUiThread(() => projectList.SetItemChecked(nSelectedItem, true));
        }

        /// <summary>
        /// Linear search of the adapter by BoxIdentifier, returning the first match or -1. The
        /// adapter must already be an IrasListAdapter; a null adapter throws on Count.
        /// </summary>
        private int GetIndex(IrasProject project)
        {
            int nSelectedItem = -1;
            for (int nLoop = 0; nLoop < ((IrasListAdapter)projectList.Adapter).Count; nLoop++)
            {
                if (((IrasListAdapter)projectList.Adapter)[nLoop].BoxIdentifier == project.BoxIdentifier)
                {
                    nSelectedItem = nLoop;
                    break;
                }
            }
            return nSelectedItem;
        }
        
        protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
            return base.OnCreateOptionsMenu(menu);
		}

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Update selected project
            bool isOpen = drawerLayout.IsDrawerOpen((int)GravityFlags.Left);

            return base.OnPrepareOptionsMenu(menu);
        }
        
        protected override void OnDestroy ()
		{
            AndroidEnvironment.UnhandledExceptionRaiser -= UnhandledExceptionHandler;
            base.OnDestroy ();
		}

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Android keeps the dialog created for an id and reuses it on later ShowDialog calls until
        /// RemoveDialog is called; createFireDialog relies on that removal to show a new message.
        /// </summary>
        protected override Dialog OnCreateDialog(int id, Bundle args)
        {
            switch (id)
            {
                // The note editor. Its values come from the args bundle under the DIALOG_NOTE_ARG
                // keys.
                case DIALOG_REVISONITEM:                                        

                    Android.Views.View view = LayoutInflater.From(this).Inflate(Resource.Layout.layout_input_dialog, null);
                    TextView textEditor = view.FindViewById<TextView>(Resource.Id.alert_text);
                    CheckBox refreshAlarms = view.FindViewById<CheckBox>(Resource.Id.alert_refreshalarms);
                    CheckBox refreshProjects = view.FindViewById<CheckBox>(Resource.Id.alert_refreshprojects);
                    TextView headline = view.FindViewById<TextView>(Resource.Id.alert_headline);

                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
                        
                    // Read outside the click handler and captured by the closure, so it is passed
                    // to SetNoteAsync when OK is pressed.
                    int revisionStatus = args.GetInt("revisionstatus");
                    headline.Text = Txt.Get(Text.NoteTitle);
                    refreshAlarms.Text = Txt.Get(Text.NoteRefreshAlarms);
                    refreshProjects.Text = Txt.Get(Text.NoteRefreshProjects);


                    // 1. Instantiate an AlertDialog.Builder with its constructor
                    Android.App.AlertDialog.Builder buildernotedialog = builder.SetTitle(args.GetString("title")).SetView(view);

                    // set initial values in text editor
                    textEditor.SetText(args.GetString("bmz"), TextView.BufferType.Normal);
                    refreshAlarms.Checked = args.GetBoolean("det");
                    refreshProjects.Checked = args.GetBoolean("zone");
                    
                    // On OK, the widgets are looked up again through the dialog passed as sender.
                    // The work then goes to LoggedAsync.Do, so the button handler returns at once.
                    Android.App.AlertDialog.Builder notedialog = buildernotedialog.SetPositiveButton(Txt.Get(Text.NoteOk), delegate (object sender, DialogClickEventArgs e)
                    {
                        try
                        {
                            Dialog noteDialog = sender as Dialog;
                            EditText noteEditor = noteDialog.FindViewById<EditText>(Resource.Id.alert_text);
                            CheckBox noteRefreshAlarms = noteDialog.FindViewById<CheckBox>(Resource.Id.alert_refreshalarms);
                            CheckBox noteRefreshProjects = noteDialog.FindViewById<CheckBox>(Resource.Id.alert_refreshprojects);

                            // The inner catch logs and rethrows so the failure still reaches
                            // LoggedAsync. The empty outer catch only covers exceptions raised
                            // before the work is handed off.
                            LoggedAsync.Do(() =>
                            {
                                try
                                {

                                    // Codes for what to refresh: 0 for alarms and 2 for projects.
                                    // Both checked gives [0, 2], and neither gives an empty array.
                                    List<int> save = new List<int>();
                                    if (noteRefreshAlarms.Checked)         
                                    {
                                        save.Add(0);
                                    }

                                    if (noteRefreshProjects.Checked) { save.Add(2); }

                                    // get project by url
                                    string uniqueUrl = args.GetString(DIALOG_NOTE_ARG_UNIQUEURL);
                                    // A missing URL becomes empty and a missing project becomes
                                    // IrasProject.EmptyProject, so SetNoteAsync always has an object to
                                    // call on.
                                    if (uniqueUrl == null)
                                        uniqueUrl = string.Empty;

                                    // Lookup uses the box identifier bundled under the note URL
                                    // key; the zone value below is read as a long and cast to uint
                                    // for the API.
                                    IrasProject project = ProjectStore.Instance.ProjectByBoxIdentifier(uniqueUrl);

                                    if (project == null)
                                        project = IrasProject.EmptyProject;

                                    // set note
                                    project.Api.SetNoteAsync(args.GetInt("bmz"), (uint)args.GetLong("zone"), args.GetInt("det"), noteEditor.Text, save.ToArray(), revisionStatus);
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine("Edit Note : " + ex.Message + "at : " + ex.StackTrace);
                                    throw;
                                }
                            });
                        }
                        catch
                        {
                        }
                        });
                        // AlertDialogOk does nothing, so Cancel only dismisses the dialog.
                        notedialog.SetNegativeButton(Txt.Get(Text.NoteCancel), AlertDialogOk);
                        return notedialog.Create();

                case DIALOG_START_REVSION:
                    Android.App.AlertDialog.Builder builder1 = new Android.App.AlertDialog.Builder(this);
                    // 1. Instantiate an AlertDialog.Builder with its constructor
                    Android.App.AlertDialog.Builder dialog1 = builder1.SetIconAttribute(Resource.Drawable.Warning);
                    // Needs a selected project. An API version below 3 picks the older
                    // confirmation text: version 2 gives RevisionStartConfirmOld, version 3 gives
                    // RevisionStartConfirm.
                    if (ProjectStore.Instance.SelectedProject.Api.ApiVersion < 3)
                        dialog1.SetTitle(Txt.Get(Text.RevisionStartConfirmOld));
                    else
                        dialog1.SetTitle(Txt.Get(Text.RevisionStartConfirm));
                    // Add the buttons
                    builder1.SetPositiveButton(Txt.Get(Text.Ok), confirm_SetRevstatus);
                    builder1.SetNegativeButton(Txt.Get(Text.Cancel), AlertDialogOk);
                    // 3. Get the AlertDialog from create()
                    return builder1.Create();
                // Item positions follow the order of ExportoptionsRevision, which the click
                // handler indexes with e.Which.
                case DIALOG_EXPORTREVISION:
                    // 1. Instantiate an AlertDialog.Builder with its constructor
                    Android.App.AlertDialog.Builder builder3 = new Android.App.AlertDialog.Builder(this);

                    // 2. Chain together various setter methods to set the dialog characteristics
                    Android.App.AlertDialog.Builder builderdialog3 = builder3.SetTitle(Txt.Get(Text.RevisionHistoryExportOptions));

                    // 3. Add Options
                    builderdialog3.SetItems(GetExportOptions(ProjectStore.Instance.SelectedProject.Api.ExportoptionsRevision), ExportRevisionHistoryTrack_Clicked);
                    // 4. Get the AlertDialog from create()
                    return builder3.Create();
                case DIALOG_EXPORTHISTORY:
                    // 1. Instantiate an AlertDialog.Builder with its constructor
                    Android.App.AlertDialog.Builder builder4 = new Android.App.AlertDialog.Builder(this);

                    // 2. Chain together various setter methods to set the dialog characteristics
                    Android.App.AlertDialog.Builder builderdialog4 = builder4.SetTitle(Txt.Get(Text.HistoryExportOptions));

                    // 3. Add Options
                    builderdialog4.SetItems(GetExportOptions(ProjectStore.Instance.SelectedProject.Api.ExportoptionsHistory), ExportHistory_Clicked);
                    // 4. Get the AlertDialog from create()
                    return builder4.Create();

                // Shows the package VersionCode as the message under an empty title; OK only
                // dismisses.
                case DIALOG_BUILDNR:
                    // 1. Instantiate an AlertDialog.Builder with its constructor
                    Android.App.AlertDialog.Builder builder5 = new Android.App.AlertDialog.Builder(this);

                    // 2. Chain together various setter methods to set the dialog characteristics
                    builder5.SetTitle("");

                    Context mContext = ApplicationContext;
                    int buildNumber = mContext.PackageManager.GetPackageInfo(mContext.PackageName, 0).VersionCode;

                    // 2. Chain together various setter methods to set the dialog characteristics
                    builder5.SetPositiveButton(Txt.Get(Text.Ok), delegate
                    {                        
                    });
                    builder5.SetMessage(buildNumber.ToString());
                    // 3. Get the AlertDialog from create()
                    return builder5.Create();

                // Confirming calls Restart_CompleteBMZ; cancelling does nothing.
                case DIALOG_RESETBMZ:
                    // Reset BMZ Dialog
                    Android.App.AlertDialog.Builder restartbmz = new Android.App.AlertDialog.Builder(this);
                    // 1. Instantiate an AlertDialog.Builder with its constructor
                    restartbmz.SetIconAttribute(Resource.Drawable.Warning);
                    restartbmz.SetTitle(Txt.Get(Text.ResetBmzConfirm));
                    // Add the buttons
                    restartbmz.SetPositiveButton(Txt.Get(Text.Ok), Restart_CompleteBMZ);
                    restartbmz.SetNegativeButton(Txt.Get(Text.Cancel), AlertDialogOk);
                    // 3. Get the AlertDialog from create()
                    return restartbmz.Create();
                // The message comes from the bundle's title key, filled by createFireDialog.
                case DIALOG_FIRE:
                    // 1. Instantiate an AlertDialog.Builder with its constructor
                    Android.App.AlertDialog.Builder builder7 = new Android.App.AlertDialog.Builder(this);
                        
                    // 2. Chain together various setter methods to set the dialog characteristics
                    builder7.SetTitle(Txt.Get(Text.FireMessage));                                        
                    builder7.SetPositiveButton(Txt.Get(Text.Ok), delegate {
                    });
                    builder7.SetMessage(args.GetString(DIALOG_NOTE_ARG_TITLE));
                    return builder7.Create();

                // Any other id yields no dialog.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each option becomes "type||description" in list order; for example type "pdf" with
        /// description "Report" gives "pdf||Report".
        /// </summary>
        private string[] GetExportOptions(List<ExportOption> options)
        {
            List<string> drOptions = new List<string>();
            System.Console.WriteLine("OPTIONEN");
            foreach (ExportOption str in options)
            {
                System.Console.WriteLine("METHODE" + str.type);
                drOptions.Add(str.type+ "||" + str.description);
            }
            return drOptions.ToArray();
        }

        /// <summary>
        /// e.Which indexes ExportoptionsRevision in the same order as the dialog items. The URL
        /// uses an empty ExportFilter and AppHelper.NoRevision, and the file name is
        /// "RevisionHistory" plus the date as yyyy-MM-dd, a dot and the option's extension.
        /// </summary>
        private void ExportRevisionHistoryTrack_Clicked(object b, Android.Content.DialogClickEventArgs e)
        {
            string url = ProjectStore.Instance.SelectedProject.Api.GetRevisionExportURL(ProjectStore.Instance.SelectedProject.Api.ExportoptionsRevision[e.Which].type, new ExportFilter(), AppHelper.NoRevision);
            String outFileName = "RevisionHistory" + System.DateTime.Now.ToString("yyyy-MM-dd") + "." + ProjectStore.Instance.SelectedProject.Api.ExportoptionsRevision[e.Which].extension;
            DoDownload(url,outFileName, ProjectStore.Instance.SelectedProject.Api.ExportoptionsRevision[e.Which].mime);
        }

        /// <summary>
        /// Same pattern as the revision export, but it indexes ExportoptionsHistory, applies the
        /// project's history filter and uses the "DeviceEvents" file prefix.
        /// </summary>
        private void ExportHistory_Clicked(object b, Android.Content.DialogClickEventArgs e)
        {
            string url = ProjectStore.Instance.SelectedProject.Api.GetHistoryExportURL(ProjectStore.Instance.SelectedProject.Api.ExportoptionsHistory[e.Which].type, ProjectStore.Instance.SelectedProject.HistorySettings.GetExportFilter());
            String outFileName = "DeviceEvents" + System.DateTime.Now.ToString("yyyy-MM-dd") + "." + ProjectStore.Instance.SelectedProject.Api.ExportoptionsHistory[e.Which].extension;
            DoDownload(url, outFileName, ProjectStore.Instance.SelectedProject.Api.ExportoptionsHistory[e.Which].mime);
        }

        private void DoDownload(string protocolUri, string fileName, string mimeType)
        {
                                            
                // Only URLs starting with IrasParams.PROTOCOL_HTTPS are downloaded; any other URL
                // returns without a message. The target folder is the external storage path joined
                // by "/" to the Downloads directory name.
                if (protocolUri.StartsWith(IrasParams.PROTOCOL_HTTPS))
                {

                        string downloadPath = string.Empty;

                        if(Android.OS.Environment.ExternalStorageState != null)
                            downloadPath = Android.OS.Environment.ExternalStorageDirectory.Path + "/" + Android.OS.Environment.DirectoryDownloads;
                        else
                            downloadPath = Android.OS.Environment.ExternalStorageDirectory.Path + "/" + Android.OS.Environment.DirectoryDownloads;

                    // DownloadHelper reports completion through DownloadFinished, because this
                    // activity was passed to Register.
                    DownloadHelper.StartDownload(UriHelper.Create(protocolUri), fileName, Txt.Get(Text.ExportOptionDownloadNotification), mimeType, downloadPath);
                   
                }
            }

        /**
         * 
         * Buttonclicks
         * 
         */       
        private void confirm_SetRevstatus (Object b, Android.Content.DialogClickEventArgs e)
        {      
            // Starts the revision on the selected project's alarm model once the user confirms.
            ProjectStore.Instance.SelectedProject.AlarmModel.StartRevision();
        }

        /// <summary>
        /// Builds the command payload. The request tag is formatted with "0" as a plain integer, so
        /// a tag of 12 gives the action "modify:12", sent with "bmzrestart", "0" and an empty third
        /// parameter.
        /// </summary>
        private async void Restart_CompleteBMZ(Object b, DialogClickEventArgs e)
        {
            int restartTag = (int)RequestTag.RequestRestartBMZ;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("action", string.Format("modify:{0}", restartTag.ToString("0")));
            data.Add("param1", "bmzrestart");
            data.Add("param2", "0");
            data.Add("param3", "");

            await ProjectStore.Instance.SelectedProject.Api.ExecuteCommand("perform_on_device", "trigger_device_event", data);
        }

        /// <summary>
        /// If the fragment reports a history mode change, the press is consumed there; otherwise
        /// default back handling runs.
        /// </summary>
        public override void OnBackPressed()
        {
            if (alarmFragment.BoHistoryModeChanged())
                return;
            base.OnBackPressed();
        }

        /**
         * open revisiondialog
         */
        public void openrevisionDialog(String _text, int _bmz, long _zone, int _det, string _uniqueurl)
        {            
            Intent openform = new Intent(this, typeof(NoteEditActivity));
            openform.PutExtra(DIALOG_NOTE_ARG_TITLE, _text);
            openform.PutExtra(DIALOG_NOTE_ARG_BMZ, _bmz);
            openform.PutExtra(DIALOG_NOTE_ARG_ZONE, _zone);
            openform.PutExtra(DIALOG_NOTE_ARG_DET, _det);
            openform.PutExtra(DIALOG_NOTE_ARG_UNIQUEURL, _uniqueurl);
            
            StartActivity(openform);
        }
        
        /// <summary>
        /// Goes through Instance.RunOnUiThread, so it can be called from a background thread. The
        /// old dialog is removed first so the new message replaces the cached one.
        /// </summary>
        public void createFireDialog(String _message)
        {
            Instance.RunOnUiThread(() =>{

            RemoveDialog(DIALOG_FIRE);
            Bundle args = new Bundle();
            args.PutString(DIALOG_NOTE_ARG_TITLE, _message);
            ShowDialog(DIALOG_FIRE, args);

                });                  
        }


        
        /// <summary>
        /// Does nothing when no activity was ever created. Otherwise it closes the app's
        /// activities, stops the background service, and hands Common.Do the value 1000 and the
        /// cancellation of both numbered notifications and then all of them.
        /// </summary>
        public static void KillAll()
        {
            if(MainActivity._instance != null)
            {
                // Stop alarmpolling
                IrasBasicApp.GetInstance().CloseActivities();

                MainActivity._instance.StopService(new Intent(MainActivity._instance, typeof(IrasBackgroundService)));
                
                Common.Do(1000, () => {
                    NotificationManager nMgr = (NotificationManager)MainActivity._instance.ApplicationContext.GetSystemService(Context.NotificationService);
                    nMgr.Cancel((int)NotificationTypes.NotificationIdPersistent);
                    nMgr.Cancel((int)NotificationTypes.NotificationIdIndividual);
                    nMgr.CancelAll();
                });                                             
            }
        }

        /// <summary>
        /// Shared no-op handler for negative buttons; the dialog is dismissed by Android itself.
        /// </summary>
        void AlertDialogOk(Object b, Android.Content.DialogClickEventArgs e)
        {            
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
           return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Store callback; delegates to ChangeSelectedProject for the fragment and list.
        /// </summary>
        public void SelectedProjectChanged(IrasProject project)
        {
            // Update ProjectBar and Fragment
            ChangeSelectedProject(project);
        }

        /// <summary>
        /// While the list exists but has no adapter, the adapter and its click handler are created;
        /// after that, later calls only refresh the data. Both paths are posted to the UI thread,
        /// and a null list does nothing.
        /// </summary>
        public void ProjectListChanged()
        {
            if (projectList != null && projectList.Adapter == null)
            {
                RunOnUiThread(() => ProjectListChangedCall());
                return;
            }
            if (projectList != null)
                RunOnUiThread(() => UpdateProjectListCall());
        }

		/// <summary>
		/// Passes the downloaded file's URI and MIME type to a share chooser so the user picks an
		/// app to open it.
		/// </summary>
		public void DownloadFinished (Download dl)
		{
			var sendIntent = new Intent();
			sendIntent.SetAction(Intent.ActionSend);
			sendIntent.PutExtra(Intent.ExtraStream, dl.FileUri);
			sendIntent.SetType(dl.MimeType);
			StartActivity(Intent.CreateChooser(sendIntent, Txt.Get(Text.ChooserForOpen)));
		}

        /// <summary>
        /// Runs only while the adapter is null, so the click handler is attached once. A tap only
        /// sets the store's SelectedProject.
        /// </summary>
        private void ProjectListChangedCall()
        {
            projectList.Adapter = new IrasListAdapter(this, ProjectStore.Instance.GetProjects());
            projectList.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
                IrasProject project = ((IrasListAdapter)projectList.Adapter)[e.Position];
                
                // A tap only sets the selected project in the store. The fragment and list highlight
                // are updated through SelectedProjectChanged.
                ProjectStore.Instance.SelectedProject = project;
            };
        }

        /// <summary>
        /// Swaps in the store's current project list on the existing adapter and refreshes it,
        /// keeping the click handler.
        /// </summary>
        private void UpdateProjectListCall()
        {
            (projectList.Adapter as IrasListAdapter).SetNewListAndRefresh(ProjectStore.Instance.GetProjects());
        }
    }
}
