/*
 * Starts the app's single Xamarin.Forms window. The App constructor loads its XAML, enables the
 * log categories, and builds a RootPage. Its master is the project settings page and its detail is
 * the display page for the project the store has selected. The constructor then registers the App
 * as the project store's listener, and each newly selected project it reports gets a freshly built
 * detail page. The base IrasFormsApp polls the project store every 10 s between OnStart or
 * OnResume and OnSleep. It numbers its loops so that only the newest one keeps polling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using IrasBasic;
using Logger = NoRA.Util.Logger;
using Xamarin.Forms;
using NoRA.View;
using NoRA.Controller;
using NoRA.Util;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;



using Xamarin.Forms.Xaml;
using IrasBasic.IrasBasicCommon.ServerBox;
using NoRA.Model;

namespace NoRA
{
    public partial class App : IrasFormsApp, IProjectStoreConsumer, INoraIras
    {
        /// <summary>
        /// Same object that goes to the base constructor; the base class keeps its own private
        /// reference, and ActivityHasFocus reads that one.
        /// </summary>
        private IActivityState activityState;

        /// <summary>
        /// Static so that MenuIsPresented can reach it without an App instance; it is assigned only
        /// in InitPage, so MenuIsPresented must not be used before an App has been constructed.
        /// </summary>
        private static RootPage rootPage;
        public App(IActivityState activityState):base(activityState)
        {
            InitializeComponent();
            this.activityState = activityState;
            InitLogging();
            // InitPage runs before InitStartseite: the first detail page is built from whatever
            // project the store holds right now, and only afterwards does this App become the
            // listener that rebuilds it.
            InitPage();
            InitStartseite();
        }

        /// <summary>
        /// Null until InitEinstellungsSeite runs; each App construction replaces it with the
        /// controller of the newly built settings page.
        /// </summary>
        private static ProjectSettingsController _ProjectSettingsController;

        public static ProjectSettingsController ProjectSettingsController
        {
            get => _ProjectSettingsController; private set => _ProjectSettingsController = value;
        }

        public static bool MenuIsPresented
        {
            get { return rootPage.IsPresented; }
            set { rootPage.IsPresented = value; }
        }

        private void InitPage()
        {
            rootPage = new RootPage();
            rootPage.Master = InitEinstellungsSeite();
            // Later replaced wholesale by SelectedProjectChanged whenever the store reports
            // another project.
            rootPage.Detail = InitAnzeigeSeite(A.ProjectStore.Instance.SelectedProject);
            MainPage = rootPage;
        }

        

        private MainPage InitAnzeigeSeite(IrasBasic.IrasProject board)
        {
            var bedienungsSender = new BedienungSender(board.Api);
            // The controller is created before its view and receives it through SetView, because
            // MainViewModel needs the controller in its own constructor; controller, sender and
            // model all share the same board.Api.
            var displayController = new DisplayController(new PelneLiaModel(board.Api), bedienungsSender, this);

            var mainViewModel = new MainViewModel(displayController, board.Api);
            displayController.SetView(mainViewModel);

            var mainPage = new MainPage(mainViewModel);
            return mainPage;
        }

        private ProjectSettingsPage InitEinstellungsSeite()
        {
            var controller = new ProjectSettingsController();
            var view = new ProjectSettingsViewModel(controller);
            // The controller gets its view model before Update is called, so the first update
            // already has a view model to write into.
            controller.SetViewModel(view);

            ProjectSettingsController = controller;

            var einstellungsSeite = new ProjectSettingsPage(view);
            controller.Update();
            return einstellungsSeite;
        }

        private void InitStartseite()
        {
            A.ProjectStore store = A.ProjectStore.Instance;
            // The listener is set before ReloadProjects so that any change the reload reports can
            // already reach SelectedProjectChanged.
            store.Listener = this;
            store.ReloadProjects();
        }

        private void InitLogging()
        {
            const string logPath = "log.txt";
            var logFile = Path.Combine(Logger.PathToDataDirectory(), logPath);
            // The writer is initialized first, then each listed category is switched on; a
            // category not listed here stays off as far as this method is concerned.
            LogWriter.Initialize();
            LogWriter.Enable(LogCategory.General);
            LogWriter.Enable(LogCategory.Connection);
            LogWriter.Enable(LogCategory.Database);
            LogWriter.Enable(LogCategory.Display);
            LogWriter.Enable(LogCategory.Controller);
            LogWriter.Enable(LogCategory.Settings);
            LogWriter.Enable(LogCategory.Notification);
            LogWriter.Enable(LogCategory.Speech);
        }

        public void SelectedProjectChanged(IrasProject project)
        {
            // Builds a new sender, controller, view model and page around the new project's Api
            // instead of reusing the old ones; the previous detail page is dropped.
            rootPage.Detail = InitAnzeigeSeite(project);
        }

        public void ProjectListChanged()
        {

        }

        public void CloseNora()
        {

        }
    }

    public class IrasFormsApp : Application

    {
        /// <summary>
        /// Set by OnSleep and cleared by OnStart and OnResume; a polling loop reads it only before
        /// each delay.
        /// </summary>
        private bool _isSleeping;

        /// <summary>Counts the loops started; only the newest one goes on.</summary>
        private int _updateLoop;

        private IActivityState activityState;

        public IrasFormsApp(IActivityState activityState)
        {
            this.activityState = activityState;
        }

        /// <summary>
        /// The loop checks the flag only after each 10 s delay, so one more refresh can run after
        /// OnSleep; a loop that a later start replaced ends there too. StartNew with an async
        /// lambda returns at the first await, and exceptions in the loop are not observed.
        /// </summary>
        private void UpdateData()
        {
            // Example: OnStart makes the counter 1; OnSleep then OnResume makes it 2, so loop 1
            // finishes its current delay, polls once more and then fails loop == _updateLoop,
            // while loop 2 continues.
            int loop = ++_updateLoop;
            Task.Factory.StartNew(async () =>
            {
                while (!_isSleeping && loop == _updateLoop)
                {
                    // The delay comes before the poll, so the first PollProjects of a loop runs 10
                    // s after it starts, not at once.
                    await Task.Delay(10000);
                    A.ProjectStore.Instance.PollProjects();
                }
            });
        }

        public bool ActivityHasFocus => activityState.ActivityHasFocus;

        protected override void OnStart()
        {
            // Cleared before the loop is started, because the loop tests the flag before its first
            // delay and would end immediately if it were still set.
            _isSleeping = false;
            UpdateData();
        }

        protected override void OnSleep()
        {
            _isSleeping = true;
        }

        /// <summary>
        /// Each resume starts a new loop; one still waiting in its delay ends after it.
        /// </summary>
        protected override void OnResume()
        {
            _isSleeping = false;
            UpdateData();
        }
        
    }



}
