/*
 * Builds a settings screen for creating or editing one project's server connection and
 * notification options, and writes the choices back to the project store. The constructor lays out
 * a two-column grid of entries, switches and buttons, then UpdateSettings copies userSettings into
 * the controls; UpdateIrasProjectSettings copies them back before a save or before opening the
 * project in a browser. Saving rejects a duplicate server URL or empty fields, adds or replaces
 * the project in ProjectStore, then polls in the background until the saved project's push token
 * is sent, showing a cover and an error alert along the way. Two cancellation sources let close
 * and deactivate end that wait and stop any sound being previewed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Threading;
using IrasBasic;
using ZenteRen;

namespace A
{
    /// <summary>
    /// One instance edits exactly one project, or a new one when constructed with null; the
    /// launcher is told to close the page once the user saves, confirms deactivation or cancels.
    /// </summary>
    sealed class ProjectSettingsPage : Xamarin.Forms.ContentPage
    {
        string myString;
        Button clearCacheButton, saveButton, deactivateButton, closeButton;
        MyEntry serverUrlEntry, userNameEntry, passwordEntry;
        Switch httpsSwitch, onlyAlarmSwitch, onlyRevisionSwitch, cacheAllSwitch, pushOffSwitch, notifyOnDisconnectSwitch, cacheOnlyWifiSwitch, revisionSoundSwitch, pollingSwitch, fireSoundSwitch;
        Button openProjectButton, soundButton;
        Label cacheSizeLabel, soundLabel;
        ISettingsLauncher launcher;
        Grid grid;
        SettingsFrame settingsView;
        /// <summary>
        /// Replaced on every preview in PlaySound after the previous one is cancelled, so only the
        /// latest preview can be stopped through this field; close and deactivate cancel it.
        /// </summary>
        CancellationTokenSource soundCancellation = new CancellationTokenSource();
        /// <summary>
        /// Recreated at the start of each save so a cancel from an earlier close or deactivate does
        /// not end the new wait; WaitForConnection reads it on each pass.
        /// </summary>
        CancellationTokenSource connectCancellation = new CancellationTokenSource();
        /// <summary>
        /// The project built by the last successful SaveProject; WaitForConnection and
        /// ShowConnectionError read its connection state, and it stays null until a save succeeds.
        /// </summary>
        IrasProject savedProject;
        /// <summary>
        /// Shared working copy of the form's values: UpdateSettings reads from it and
        /// UpdateIrasProjectSettings writes into it, and a save builds the new IrasProject from it.
        /// </summary>
        IrasProjectUserSettings userSettings;
        /// <summary>
        /// Null for a brand-new project; after a successful save it points at savedProject, so a
        /// second save replaces the project instead of adding another.
        /// </summary>
        IrasProject currentProject;
        /// <summary>
        /// Set only after a save has finished and closed the page, so CloseSettings does not ask
        /// the launcher to close a second time.
        /// </summary>
        bool settingsClosed;

        public ProjectSettingsPage(ISettingsLauncher launcher, IrasProject project)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            currentProject = project;
            this.launcher = launcher;

            // With a project the page edits that project's UserSettings object directly; without
            // one it starts from fresh settings.
            if (project != null)
            {

                userSettings = project.UserSettings;
            }
            else
            {
                userSettings = new IrasProjectUserSettings();

                // Only these three platform names set Os; on any other platform Os keeps whatever
                // the new settings object starts with.
                switch (Xamarin.Forms.Device.RuntimePlatform)
                {
                    case ("Android"): userSettings.Os = IrasOperatingSystem.Android; break;

                    case ("iOS"): userSettings.Os = IrasOperatingSystem.Ios; break;

                    case ("UWP"): userSettings.Os = IrasOperatingSystem.Uwp; break;
                }

            }

            var color = UniColor.RGB(153, 200, 250);

            settingsView = new SettingsFrame();
            Content = settingsView;
            // The frame's own images act as shortcuts for save, deactivate and close, so those
            // handlers can run even when the matching button is absent.
            settingsView.ScreenLockImageClicked += OnSaveClicked;
            settingsView.TaskBarImageClicked += OnDeactivateClicked;
            settingsView.SkipTheSettingsButtonClicked += OnCloseClicked;

            grid = new Grid
            {
                RowSpacing = 6,
                ColumnSpacing = 10,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };
            // Star widths split the row 20 to 10, so labels get two thirds of the width and the
            // controls one third.
            grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(20, Xamarin.Forms.GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            // Star heights share the vertical space proportionally; the taller rows hold controls
            // and the shorter ones serve as spacers.
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(20, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(10, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(23, Xamarin.Forms.GridUnitType.Star) });

            settingsView.ScrollView.Content = grid;

            // Each control takes one row and FormHelpers.AddHorizontalSeperator adds a spacer; grouped switches share no spacer,
            // so the order of these calls sets the layout.
            var row = 0;

            FormHelpers.AddHorizontalMyEntry(grid, Txt.Get(Text.ServerUrl), FormHelpers.MyFont, color, ref serverUrlEntry, "", false, row);
            row++;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            FormHelpers.AddHorizontalMyEntry(grid, Txt.Get(Text.UserName), FormHelpers.MyFont, color, ref userNameEntry, "", false, row);
            row++;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            FormHelpers.AddHorizontalMyEntry(grid, Txt.Get(Text.Password), FormHelpers.MyFont, color, ref passwordEntry, "", false, row);
            row++;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.EnableHttps), FormHelpers.MyFont, color, ref httpsSwitch, HI.C(37178), row);
            row++;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.ViewOnlySignalsOfAlarm), FormHelpers.MyFont, color, ref onlyAlarmSwitch, HI.C(37203), row);
            row++;

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.ViewOnlySignalsOfRevise), FormHelpers.MyFont, color, ref onlyRevisionSwitch, HI.C(37228), row);
            row++;

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.DeactivatePushNotifications), FormHelpers.MyFont, color, ref pushOffSwitch, HI.C(37259), row);
            row++;

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.AlarmOnLostConnection), FormHelpers.MyFont, color, ref notifyOnDisconnectSwitch, HI.C(37286), row);
            row++;

            FormHelpers.AddHorizontalLableAndButton(grid, Txt.Get(Text.NotyficationSound), FormHelpers.MyFont, color, ref soundLabel, ref soundButton, Txt.Get(Text.ChangeSound), row);
            row++;
            // The label beside this button shows the chosen sound's file name, which
            // UpdateIrasProjectSettings later saves as NotificationSound.
            soundButton.Clicked += OnChooseSoundClicked;

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.DINFirePlaySound), FormHelpers.MyFont, color, ref fireSoundSwitch, HI.C(37323), row);
            row++;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.RevisionPlaySound), FormHelpers.MyFont, color, ref revisionSoundSwitch, HI.C(37346), row);
            row++;

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.AlwaysPolling), FormHelpers.MyFont, color, ref pollingSwitch, HI.C(37409), row);
            row++;
            // Subscribed before UpdateSettings runs, so loading a stored value that turns polling
            // on also raises this handler.
            pollingSwitch.Toggled += OnPollingToggled;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.CacheAllSounds), FormHelpers.MyFont, color, ref cacheAllSwitch, HI.C(37444), row);
            row++;

            FormHelpers.AddHorizontalSwithcLine(grid, Txt.Get(Text.CacheOnlyOverWifi), FormHelpers.MyFont, color, ref cacheOnlyWifiSwitch, HI.C(37477), row);
            row++;
            // Disabled until the cache-all switch is on; UpdateSettings and OnCacheAllToggled then
            // keep it matched to that switch.
            cacheOnlyWifiSwitch.IsEnabled = false;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            FormHelpers.AddHorizontalLable(grid, Txt.Get(Text.CachesSizes), FormHelpers.MyFont, color, ref cacheSizeLabel, row);
            row++;
            FormHelpers.AddHorizontalSeperator(grid, row++);

            saveButton = FormHelpers.AddHorizontalButton(grid, Txt.Get(Text.SaveSettings), "", FormHelpers.MyFont, row);
            row++;
            saveButton.Clicked += OnSaveClicked;

            if (project != null)
            {
                // The empty project gets neither clear-cache nor deactivate buttons;
                // OnDeactivateClicked also checks for it, since the view raises TaskBarImageClicked independently of
                // the button.
                if (project != IrasProject.EmptyProject)
                {
                    clearCacheButton = FormHelpers.AddHorizontalButton(grid, Txt.Get(Text.ClearCache), "", FormHelpers.MyFont, row);
                    row++;
                    clearCacheButton.Clicked += OnClearCacheClicked;
                    deactivateButton = FormHelpers.AddHorizontalButton(grid, Txt.Get(Text.DeactivateProject), "", FormHelpers.MyFont, row);
                    row++;
                    deactivateButton.Clicked += OnDeactivateClicked;
                }

            }

            openProjectButton = FormHelpers.AddHorizontalButton(grid, Txt.Get(Text.OpenProject), "", FormHelpers.MyFont, row);
            row++;
            openProjectButton.Clicked += OnOpenInBrowserClicked;
            closeButton = FormHelpers.AddHorizontalButton(grid, Txt.Get(Text.Cancel), "", FormHelpers.MyFont, row);
            row++;
            closeButton.Clicked += OnCloseClicked;

            // Must run after every control above exists, since it writes to each of them without
            // checking for null, except the revision sound switch.
            UpdateSettings();

            // Attached only after UpdateSettings has loaded the stored value, so opening a project
            // with caching already on does not show the data warning.
            cacheAllSwitch.Toggled += OnCacheAllToggled;
        }

        public string MyString
        {
            get { return myString; }
            set { myString = value; }
        }

        protected override void OnAppearing() { }

        /// <summary>
        /// Shows an information alert on every change and does not await it; the switch keeps the
        /// new value whichever alert is shown.
        /// </summary>
        void OnPollingToggled(object sender, ToggledEventArgs e)
        {
            if (pollingSwitch.IsToggled)
            {
                DisplayAlert(Txt.Get(Text.WarningCPU), Txt.Get(Text.WarningPollingHasMoreCPUBattery), Txt.Get(Text.OK));
            }
            else
            {
                DisplayAlert(Txt.Get(Text.AttentionPushNotificationsReceived), Txt.Get(Text.TimePollingOnlyInOpenState), Txt.Get(Text.OK));
            }
        }

        /// <summary>
        /// Save runs in four stages: show the connecting cover, validate and store the project,
        /// wait for the connection, then hide the cover and close the page.
        /// </summary>
        async void OnSaveClicked(object sender, EventArgs e)
        {
            settingsClosed = false;

            // Posted to the main thread so the cover is shown before the awaited store and
            // validation work begins.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(ShowConnecting);

            connectCancellation = new CancellationTokenSource();
            // On a duplicate server or empty fields SaveProject shows its alert and returns false;
            // the page then stays open with the input as typed.
            if (!await SaveProject(null, null))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(HideConnecting);
                return;
            }

            // Runs the polling loop off the UI thread; the page stays open under the cover until
            // the push token is sent or a close or deactivate cancels the wait.
            await Task.Run(WaitForConnection);

            Xamarin.Forms.Device.BeginInvokeOnMainThread(HideConnecting);

            // Marks the page closed only after asking the launcher to close it, so a close request
            // arriving during the wait still reaches the launcher through CloseSettings.
            launcher.CloseProjectSettings();

            settingsClosed = true;
        }

        void OnCloseClicked(object sender, EventArgs e) => Xamarin.Forms.Device.BeginInvokeOnMainThread(CloseSettings);

        async void OnDeactivateClicked(object sender, EventArgs e)
        {

            // Stops any pending connection wait first, even when the dialog is later cancelled or
            // the project is new or the empty project.
            connectCancellation.Cancel();

            // A new page has no project and the empty project has no stored entry, so for those
            // the handler only cancels the wait and shows nothing.
            if (currentProject != null && currentProject != IrasProject.EmptyProject)
            {
                // Stops any sound preview before the confirmation dialog appears.
                soundCancellation.Cancel();

                // The OK button is the accept button, so decision is true only when the user
                // confirms deactivation.
                var decision = await DisplayAlert(Txt.Get(Text.Warning), Txt.Get(Text.TheProjectBeDeactivated), Txt.Get(Text.OK), Txt.Get(Text.Cancel));

                if (decision)
                {
                    if (currentProject != null)
                    {
                        // A project with an empty BoxIdentifier is not passed to RemoveProject, yet the page still closes
                        // when the user confirms.
                        if (currentProject.BoxIdentifier != string.Empty)
                        {
                            ProjectStore.Instance.RemoveProject(currentProject);
                        }


                    }

                    launcher.CloseProjectSettings();
                }
            }


        }

        /// <summary>
        /// The duplicate check runs before the empty-field check, so a taken URL is reported even
        /// when other fields are blank; the sender and event arguments are not used.
        /// </summary>
        async Task<bool> SaveProject(object sender, EventArgs e)
        {
            // Unfocusing commits any pending edit in the three entries before their Text is read
            // below.
            serverUrlEntry.Unfocus();
            userNameEntry.Unfocus();
            passwordEntry.Unfocus();

            var sameServer = (from r in ProjectStore.Instance.GetProjects() where HasSameServerUrl(r) select r).ToList();
            // Another project on that server is a duplicate; currentProject itself is not.
            var existing = (from r in sameServer where !IsCurrentProject(r) select r).FirstOrDefault();

            if (existing != null)
            {
                await DisplayAlert(Txt.Get(Text.Error), Txt.Get(Text.ProjectAlreadyExists), Txt.Get(Text.OK));
                return false;
            }

            if (!string.IsNullOrEmpty(serverUrlEntry.Text) && !string.IsNullOrEmpty(userNameEntry.Text) && !string.IsNullOrEmpty(passwordEntry.Text))
            {
                // Copies every control into userSettings first, so the project created below
                // carries the values on screen.
                UpdateIrasProjectSettings();

                //Create Project
                if (currentProject == null || currentProject.BoxIdentifier == string.Empty)
                {
                    savedProject = new IrasProject(userSettings);
                    ProjectStore.Instance.AddProject(savedProject);
                }
                else
                {
                    savedProject = new IrasProject(userSettings);
                    ProjectStore.Instance.ReplaceProject(currentProject, savedProject);
                }

                // From here on the page edits the stored project, so a later save takes the
                // replace branch and the duplicate check skips this project.
                currentProject = savedProject;
                return true;
            }

            await DisplayAlert(Txt.Get(Text.Error), Txt.Get(Text.FillAllFields), HI.C(19202));
            return false;
        }

        /// <summary>
        /// Offers the names without extension of every sound in Database.SoundsInStorage, then
        /// hands the choice to PlaySound; any exception is written to the console and the page
        /// stays as it was.
        /// </summary>
        async void OnChooseSoundClicked(object sender, EventArgs e)
        {
            try
            {
                List<string> list = new List<string>();

                foreach (var i in Database.SoundsInStorage)
                {
                    var sound = i.Key;
                    list.Add(sound.FileNameWithoutExtension);

                }

                // Returns the cancel text when the user taps cancel and can return null when the
                // sheet is dismissed; PlaySound ignores both.
                string actionSheet = await DisplayActionSheet(Txt.Get(Text.SelectSound), Txt.Get(Text.Cancel), null, list.ToArray());

                PlaySound(actionSheet);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }



        }

        /// <summary>
        /// Maps the picked display name back to its full file name, plays it once, and only after
        /// playback ends shows that file name in the sound label.
        /// </summary>
        async void PlaySound(string soundName)
        {
            string soundFilePath = "";

            // Skips null, empty and the cancel text, so cancelling the sheet leaves the current
            // sound unchanged.
            if (soundName != null && soundName != "" && soundName != Txt.Get(Text.Cancel))
            {
                // Takes the first sound whose name without extension matches; if none matches, the
                // path stays empty and that empty path is what gets played and shown.
                foreach (var i in Database.SoundsInStorage)
                {
                    var sound = i.Key;
                    if (sound.FileNameWithoutExtension == soundName)
                    {
                        soundFilePath = sound.FileName;
                        break;
                    }
                }

                // Cancels a preview still playing so two sounds never overlap when the user picks
                // again quickly.
                if (soundCancellation != null) soundCancellation.Cancel();

                soundCancellation = new CancellationTokenSource();
                await Database.Speak(soundFilePath, soundCancellation.Token);

                soundLabel.Text = soundFilePath;
            }
        }

        /// <summary>
        /// Copies the form into userSettings first, so the browser opens with the URL and
        /// credentials as currently typed, even when nothing has been saved.
        /// </summary>
        private void OnOpenInBrowserClicked(object sender, EventArgs e)
        {
            UpdateIrasProjectSettings();

            launcher.OpenProjectInBrowser(userSettings);
        }

        /// <summary>
        /// Shows a data-usage warning when caching all media is turned on and lets the user undo
        /// it; the cache-only-Wi-Fi switch is enabled only while caching is on.
        /// </summary>
        async void OnCacheAllToggled(object sender, ToggledEventArgs e)
        {
            // Unhooked so that resetting IsToggled below does not re-enter this handler and show
            // the warning again.
            cacheAllSwitch.Toggled -= OnCacheAllToggled;

            if (cacheAllSwitch.IsToggled)
            {
                // Cancel is the accept button here, so the result is true when the user backs out
                // and the switch is turned off again.
                var decline = await DisplayAlert(Txt.Get(Text.Warning), Txt.Get(Text.ThisOperationMayCauseHighConsumptionOfMobileData), Txt.Get(Text.Cancel), Txt.Get(Text.OK));

                if (decline) cacheAllSwitch.IsToggled = false;
            }

            cacheAllSwitch.Toggled += OnCacheAllToggled;
            cacheOnlyWifiSwitch.IsEnabled = cacheAllSwitch.IsToggled;
        }

        /// <summary>
        /// Loads userSettings into every control and sets the title; it writes no settings back, so
        /// unsaved edits on screen are overwritten when it runs.
        /// </summary>
        public void UpdateSettings()
        {
            httpsSwitch.IsToggled = userSettings.IsHttpsEnabled;

            onlyAlarmSwitch.IsToggled = userSettings.NofifyOnlyFire;

            onlyRevisionSwitch.IsToggled = userSettings.NotifyOnlyComming;

            pushOffSwitch.IsToggled = userSettings.PushNotificationOff;

            cacheAllSwitch.IsToggled = userSettings.CacheAllMedia;

            // Enabled before its value is loaded so the Wi-Fi option matches the cache-all state
            // just read.
            cacheOnlyWifiSwitch.IsEnabled = cacheAllSwitch.IsToggled;
            cacheOnlyWifiSwitch.IsToggled = userSettings.CacheOnlyInWiFi;

            soundLabel.Text = userSettings.NotificationSound;

            if (revisionSoundSwitch != null) revisionSoundSwitch.IsToggled = userSettings.SprachAusgabeBeiRevision;

            fireSoundSwitch.IsToggled = userSettings.DINFeuerSound;

            notifyOnDisconnectSwitch.IsToggled = userSettings.NotifyOnDisconnect;

            pollingSwitch.IsToggled = userSettings.AllwaysPolling;

            serverUrlEntry.Text = userSettings.ServerUrl;
            userNameEntry.Text = userSettings.UserName;
            passwordEntry.Text = userSettings.Password;

            if (settingsView != null)
            {
                // Title priority: project name with firmware version for API versions above 5,
                // then project name, then server URL, then a prompt to create a new server URL.
                if (currentProject != null && currentProject.Api.ApiVersion > 5)
                    settingsView.Title = "\ue145 " + userSettings.ProjectName + " ( " + Txt.Get(Text.FwVersion) + " " + currentProject.Api.ApiVersion.ToString() + " )";

                else if (userSettings.ProjectName != "") settingsView.Title = "\ue145 " + userSettings.ProjectName;
                else if (userSettings.ServerUrl != "") settingsView.Title = "\ue145 " + userSettings.ServerUrl;
                else settingsView.Title = "\ue145 " + Txt.Get(Text.CreateNewServerUrl);
            }



            // A new page has no project, so the cache size label keeps its empty text.
            if (currentProject != null)
            {
                cacheSizeLabel.Text = FormatSize(currentProject.CachedMediaFileSize);
            }

        }

        /// <summary>
        /// Thresholds are powers of 1000 while the divisors are powers of 1024: for example
        /// 1,500,000 passes the MB test and shows "1.43 MB", and 999 shows "999.00 B".
        /// </summary>
        string FormatSize(long size)
        {

            if (size >= 1000000000)
            {
                return string.Format("{0:0.00} GB", (double)size / 1024 / 1024 / 1024);
            }
            else if (size >= 1000000)
            {
                return string.Format("{0:0.00} MB", (double)size / 1024 / 1024);
            }
            else if (size >= 1000)
            {
                return string.Format("{0:0.00} KB", (double)size / 1024);
            }
            return string.Format("{0:0.00} B", size);
        }

        /// <summary>
        /// Copies every control back into userSettings; it stores nothing by itself, so callers
        /// must still save or use the settings afterwards.
        /// </summary>
        public void UpdateIrasProjectSettings()
        {

            userSettings.IsHttpsEnabled = httpsSwitch.IsToggled;
            userSettings.NofifyOnlyFire = onlyAlarmSwitch.IsToggled;
            userSettings.NotifyOnlyComming = onlyRevisionSwitch.IsToggled;
            userSettings.PushNotificationOff = pushOffSwitch.IsToggled;
            userSettings.AllwaysPolling = pollingSwitch.IsToggled;
            userSettings.NotifyOnDisconnect = notifyOnDisconnectSwitch.IsToggled;
            userSettings.NotificationSound = soundLabel.Text;
            userSettings.CacheAllMedia = cacheAllSwitch.IsToggled;
            userSettings.CacheOnlyInWiFi = cacheOnlyWifiSwitch.IsToggled;
            userSettings.ServerUrl = serverUrlEntry.Text;
            userSettings.UserName = userNameEntry.Text;
            userSettings.Password = passwordEntry.Text;

            // With no revision sound switch built, the revision sound setting is written as false
            // instead of being left as it was.
            if (revisionSoundSwitch != null) userSettings.SprachAusgabeBeiRevision = revisionSoundSwitch.IsToggled;
            else userSettings.SprachAusgabeBeiRevision = false;

            userSettings.DINFeuerSound = fireSoundSwitch.IsToggled;
        }

        /// <summary>
        /// After confirmation, clears the stored media for a project that has a BoxIdentifier,
        /// restarts media caching, then shows whatever size the project reports afterwards.
        /// </summary>
        async void OnClearCacheClicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert(Txt.Get(Text.RemoveItem), Txt.Get(Text.DoYouWant), Txt.Get(Text.OK), Txt.Get(Text.Cancel));

            if (answer == true && currentProject != null)
            {
                if (currentProject.BoxIdentifier != string.Empty)
                {
                    // Shows zero at once so the label does not keep the old size while clearing
                    // runs.
                    cacheSizeLabel.Text = "0 B";

                    LocalStorage.ClearProjectCache(currentProject);

                    currentProject.AlarmModel.StartMediaCaching();

                    if (currentProject != null)
                    {
                        cacheSizeLabel.Text = FormatSize(currentProject.CachedMediaFileSize);
                    }
                }
            }
        }

        void ShowConnecting() => settingsView.ShowCoverView(false, Txt.Get(Text.Connecting));

        /// <summary>
        /// Polls once a second until the saved project's push token has been sent; returns at once
        /// when no project was saved.
        /// </summary>
        async Task WaitForConnection()
        {
            bool alertShown = false;
            int cancelLoopSafeguard = 0;

            if (savedProject == null) return;

            while (savedProject.Api._isPushTokenSent == false)
            {
                // Cancellation is checked before each delay, so a close or deactivate ends the
                // wait within about a second and hides the indicator.
                if (connectCancellation.Token.IsCancellationRequested) { Xamarin.Forms.Device.BeginInvokeOnMainThread(HideIndicator); /*disappearing indicator*/ break; }

                await Task.Delay(1000);

                cancelLoopSafeguard++;

                // The counter reaches 11 after about eleven seconds; a wrong login or a ban
                // triggers the alert sooner, and alertShown keeps it to one alert while polling
                // goes on.
                if (cancelLoopSafeguard > 10 || savedProject.LoginIncorrect || savedProject.Banned)
                {
                    if (alertShown == false)
                    {
                        alertShown = true;

                        Xamarin.Forms.Device.BeginInvokeOnMainThread(ShowConnectionError);
                    }
                }
            }
        }

        void HideIndicator() => settingsView.ShowIndicator = false;

        /// <summary>
        /// Runs on the main thread; shows the login message when the login was rejected, otherwise
        /// the unreachable-server message that includes the saved server URL, and in both cases
        /// hides the indicator.
        /// </summary>
        void ShowConnectionError()
        {
            if (savedProject.LoginIncorrect)
            {
                DisplayAlert(Txt.Get(Text.LoginIncorrect), Txt.Get(Text.PleaseVerifyUarserNameAndPasswordOrCreateNewAccount), Txt.Get(Text.OK));
            }
            else
            {
                DisplayAlert(Txt.Get(Text.CouldNotReatchServer), Txt.Get(Text.PleaseVerifyIfTheServerIsRunningOnSelectedServerAddress) + string.Format(HI.C(5641), savedProject.Api.Settings.ServerUrl) + Txt.Get(Text.AndTheEndpointParameterFillIsCorrect), Txt.Get(Text.OK));
            }
            settingsView.ShowIndicator = false;
        }

        void HideConnecting() => settingsView.ShowCoverView(false, "");

        /// <summary>
        /// Stops the connection wait and any sound preview before closing, so neither keeps running
        /// for a page that is gone.
        /// </summary>
        void CloseSettings()
        {
            connectCancellation.Cancel();
            soundCancellation.Cancel();
            if (!settingsClosed) launcher.CloseProjectSettings();
        }

        /// <summary>
        /// Used only by the duplicate check in SaveProject, comparing against the entry text as
        /// typed, not the stored settings.
        /// </summary>
        bool HasSameServerUrl(IrasProject other) => other.UserSettings.ServerUrl == serverUrlEntry.Text;

        /// <summary>
        /// Reference comparison: after a save, currentProject is the new instance in the store, so
        /// that entry is recognised as this page's own project.
        /// </summary>
        bool IsCurrentProject(IrasProject other) => other == currentProject;
    }
}
