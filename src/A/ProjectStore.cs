namespace A {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using IrasBasic;
	using IrasBasic.Activitys;

	/// <summary>
	/// Singleton that owns the project list and the selected project, drives polling and turns
	/// received events into notifications. The list is read under syncRoot, but several members
	/// touch it without the lock.
	/// </summary>
	internal sealed class ProjectStore:IIrasApiNewEventsReceivedConsumer {

		/// <summary>
		/// Volatile so that the unlocked first check in Instance sees a fully built instance.
		/// </summary>
		private static volatile ProjectStore instance;
		private int interval;
		private int randomDelta;
		private Random random=null;
		private bool polling;
		private string pushBoxIdentifier;
		private string pushEventId;
		private int pollCounter;
		private List<IrasProject> projects=null;
		private IProjectStoreConsumer listener=null;
		private IrasProject selectedProject=null;
		private string pushToken;

		public CancellationTokenSource pollCancellation=new CancellationTokenSource();

		private ProjectStore() {
			this.Configure();
		}

		private static object syncRoot=new object();

		/// <summary>
		/// Retreives the Singleton instance
		/// </summary>
		/// <value>The instance.</value>
		internal static ProjectStore Instance {
			get {
				if (instance==null) {
					// Double-checked locking: only the first caller builds the instance, and later
					// calls skip the lock.
					lock (syncRoot) {
						if (instance==null) {
							instance=new ProjectStore();
						}
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Gets or sets the polling interval of the selected project
		/// </summary>
		/// <value>The poll interval.</value>
		internal int PollInterval {
			set { interval=value; }
			get { return interval; }
		}

		/// <summary>
		/// Gets or sets the ramdomDelta
		/// </summary>
		/// <value>The random delta.</value>
		internal int RandomDelta {
			set { randomDelta=value; }
			get { return randomDelta; }
		}
		/// <summary>
		/// Retreives the randomGenrator for async requests
		/// </summary>
		/// <value>The <see cref="System.Random"/>.</value>
		private Random RandomGenerator {
			get { if (random==null) { random=new Random(); } return random; }
		}

		/// <summary>
		/// Retreives the Push instance Iden from google
		/// </summary>
		internal string PushToken {
			set {
				// The new token is copied into every loaded project's Api. Projects added later
				// get it in ReplaceProject and AddProject, projects loaded later in GetProjects.
				if (pushToken!=value) {
					if (this.projects!=null) {
						foreach (IrasProject i in this.projects) {
							i.Api.PushToken=value;
						}
					}
					this.pushToken=value;
				}
			}
			// Never returns null, so callers can assign it straight to Api.PushToken.
			get { return pushToken ?? string.Empty; }
		}

		/// <summary>
		/// Retreives or sets The polling status
		/// </summary>
		/// <value><c>true</c> if this instance is polling; otherwise, <c>false</c>.</value>
		public bool IsPolling {
			set {
				if (value) {
					IrasBasic.Logger.Write(A.LogChannel.Info,HI.C(6627)+polling.ToString());
					// If a poll is already running, resetting the counter extends that poll
					// instead of starting a second loop.
					if (polling) {
						this.pollCounter=II.C(4097);
						// A token cancelled by SelectedProject's setter would end the running loop on its next
						// step; a fresh one keeps it going for this request.
						if (this.pollCancellation.IsCancellationRequested) {
							this.pollCancellation=new CancellationTokenSource();
						}
					} else {
						// A fresh token is needed because SelectedProject's setter may have cancelled the
						// previous one, and a cancelled source cannot be reused.
						this.pollCancellation=new CancellationTokenSource();
						this.StartPolling();
					}
				}
				// The flag is stored after StartPolling has begun. StartPolling runs synchronously
				// up to its first await, so the order matters if that code reads IsPolling.
				this.polling=value;
			}
			get { return polling; }
		}

		/// <summary>
		/// The Running Pushnotification Box-ID
		/// </summary>
		public string PushBoxIdentifier {
			set { pushBoxIdentifier=value; }
			get { return pushBoxIdentifier; }
		}
		/// <summary>
		/// The Running PushNotification ProjectEvent ID
		/// </summary>
		public string PushEventID {
			set { pushEventId=value; }
			get { return pushEventId; }
		}

		/// <summary>
		/// General POD-Config
		/// </summary>
		private void Configure() {
			this.randomDelta=II.C(4101);
			this.interval=II.C(4105);
			// Assigning IsPolling twice runs the setter twice. With a true value, the second call only
			// resets the counter of the poll already running.
			this.IsPolling=II.C(4109)!=0;
			this.IsPolling=II.C(4113)!=0;
		}

		/// <summary>
		/// Manages the polling Requests.
		/// </summary>
		private async void StartPolling() {
			IrasBasic.Logger.Write(A.LogChannel.Info,HI.C(45353));
			// The await keeps the polling state set until the loop ends or is cancelled, and then
			// the flag is set back.
			await this.PollAsync();
			this.IsPolling=II.C(24344)!=0;
		}

		private async Task PollAsync() {
			this.pollCounter=II.C(24360);
			// The loop keeps the poll alive for a bounded number of delay steps. Setting
			// pollCounter from outside lengthens the current poll.
			while (this.pollCounter<II.C(24384)) {
				// Cancellation is checked only once per step, so a cancel takes effect after at
				// most one delay.
				if (this.pollCancellation.Token.IsCancellationRequested) {
					break;
				}
				IrasBasic.Logger.Write(A.LogChannel.Info,HI.C(45434)+this.pollCounter.ToString());
				await Task.Delay(II.C(24368));
				this.pollCounter+=II.C(24380);
			}
		}

		/// <summary>
		/// Updates the project.
		/// </summary>
		/// <param name="project">Project.</param>
		/// <param name="sek">Sek.</param>
		private void UpdateProject(IrasProject project,double sek) {
			if (project!=null) {
				IrasBasic.Logger.Write(A.LogChannel.Info,"StartUpdateOpticClick");
				// StartUpdate is called synchronously so that IsUpdating is already set before PollProjects
				// checks it again on its next pass.
				project.StartUpdate();
				LoggedAsync.Do(delegate {
					try {
						IrasBasic.Logger.Write(A.LogChannel.Info,HI.C(45479)+project.ProjectName+HI.C(4440)+project.UserSettings.ServerUrl+HI.C(45530)+sek+HI.C(45573));
						project.DoWork();
						project.FinishUpdate();
					} catch (Exception ex) {
						IrasBasic.Logger.Write(A.LogChannel.Info,HI.C(45576)+ex.Message+"|"+ex.StackTrace.ToString());
						// Finished here too, or IsUpdating would stay set and PollProjects would skip the
						// project from then on.
						project.FinishUpdate();
						// The exception is rethrown after logging so that LoggedAsync still sees
						// the failure.
						throw;
					}
				});
			}
		}

		/// <summary>
		/// Main Service-Loop
		/// Checks the APIs and uppdate, if needed. 
		/// </summary>
		internal void PollProjects() {
			if (this.projects==null) {
				return;
			}
			List<IrasProject> snapshot;
			lock (syncRoot) {
				// A snapshot under the lock lets the loop run while other threads add or remove
				// projects.
				snapshot=new List<IrasProject>(this.projects);
			}
			foreach (IrasProject project in snapshot) {
				if (project.UserSettings.AllwaysPolling||IrasBasic.Database.IsForeground||project.NeedsPolling()) {
					if (!project.IsUpdating) {
						// LastUpdate holds a DateTime in its ToBinary form. For example, 90
						// seconds since the last update gives since = 90.
						double since=(DateTime.Now-DateTime.FromBinary(project.LastUpdate)).TotalSeconds;
						if (project==this.SelectedProject) {
							if (IrasBasic.Database.IsForeground) {
								if (since>=this.PollInterval) {
									IrasBasic.Logger.Write(A.LogChannel.j,HI.C(6721));
									UpdateProject(project,since);
								}
								continue;
							}
						}
						if (project!=IrasProject.EmptyProject) {
							// The random addition spreads out background updates so that projects
							// don't all poll at the same moment.
							if (since>=this.RandomDelta+RandomGenerator.Next(II.C(4137))) {
								UpdateProject(project,since);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Manages incoming Events from the APIs, 
		/// and push a Notification if the poll is not running in Foreground. 
		/// </summary>
		public void NewEventsReceived(EventUpdateEventArgs e) {
			IrasBasic.Logger.Write(A.LogChannel.Info,"NewEventsReceived");
			if (e!=null) {
				bool notifyOnlyFires=e.Project.UserSettings.NofifyOnlyFire;
				bool notifyOnlyComing=e.Project.UserSettings.NotifyOnlyComming;
				bool infoShouldFire=II.C(4145)!=0;
				// Coming fires always notify. Going fires are filtered by the "only coming"
				// setting, and other events by the "only fire" setting.
				if(e.CommingFire != 0){
					infoShouldFire=true;
				}
				if(e.GoingFire != 0 && !notifyOnlyComing){
					infoShouldFire=true;    
				}
				if(e.CommingOthers != 0 && !notifyOnlyFires){
					infoShouldFire=true;    
				}
				if(e.GoingOthers != 0 && !notifyOnlyFires && !notifyOnlyComing){
					infoShouldFire=true;                          
				}
				if(infoShouldFire){
					IrasBasic.Database.SleepForGood("NewFireGotNotification"+this.IsPolling.ToString());
					// The selection moves to the project with the event only when no alarm mode is
					// active on the current one and no foreground poll is running.
					if (this.SelectedProject==null||!this.SelectedProject.AlarmModel.PB) {
						if (!this.IsPolling) {
							if (e.Project.UserSettings.NotificationJump) {
								IrasBasic.Database.SleepForGood("NewFireInAnotherProject");
								this.SelectedProject=e.Project;
							}
						}
					}
					try{
						LoggedAsync.Do(delegate {
							IrasBasicApp.GetInstance().ShowNotification(IrasBasic.BackgroundService.IrasBackgroundService.ServiceContext, ZenteRen.Txt.Get(IrasBasic.Text.A_s__Teilnehmer), e.Project.ToString(), null,e.Project,e.CommingFire!=0,false);
						});
						if(e.ListeDerNeuenFeuer != null){
							if(e.ListeDerNeuenFeuer.Count>0){
								// The fire dialog is shown only for the selected project, when its
								// alarm model allows it and its Api reports a maintenance box.
								if(e.Project == ProjectStore.Instance.SelectedProject){
									if(e.Project.AlarmModel.QB){
										if (e.Project.Api._boIsWartungsBox){
											MainActivity.Instance.createFireDialog(e.ListeDerNeuenFeuer[0].ToString());
										}
									}
								}
							}
						}
					}catch(Exception ex){
						IrasBasic.Database.SleepForGood("NotifyFrag:SendApiEventUpdateNotificationAbort:"+ex.Message+"|"+ex.StackTrace.ToString());
						throw;
					}
				}

			}
			// The listener is notified even when e is null or nothing triggered a notification.
			this.OnProjectListChanged(false);
		}

		/// <summary>
		/// The listener for changes of the projects
		/// </summary>
		/// <value>The listener.</value>
		internal IProjectStoreConsumer Listener {
			set {
				if (this.listener!=value) {
					this.listener=value;
					this.OnProjectListChanged(false);
					// A newly attached listener gets the current state straight away.
					this.OnSelectedProjectChanged(this.SelectedProject);
				}
			}
			get { return listener; }
		}

		/// <summary>
		/// Retrieves the selected Project
		/// </summary>
		/// <value>The selected project.</value>
		internal IrasProject SelectedProject {
			set {
				if (this.selectedProject!=value) {
					this.selectedProject=value;
					IrasBasic.Database.SleepForGood(HI.C(7061)+selectedProject);
					//Cancel poll on the newly selected Project
					if (this.pollCancellation!=null) {
						this.pollCancellation.Cancel();
					}
					this.OnSelectedProjectChanged(selectedProject);
				}
			}
			// Never returns null; if nothing is selected, IrasProject.EmptyProject is returned.
			get { if (selectedProject==null) { return IrasProject.EmptyProject; }; return selectedProject; }
		}

		internal IrasProject ProjectByBoxIdentifier(string boxIdentifier) {
			// The list is loaded lazily on first lookup, outside the lock. GetProjects then checks again
			// under the lock.
			if (this.projects==null) {
				projects=GetProjects();
			}
			lock (syncRoot) {
				return this.projects.FirstOrDefault((IrasProject project)=>{ return project.BoxIdentifier==boxIdentifier; });
			}
		}

		internal IrasProject ProjectById(string id) {
			if (this.projects==null) {
				projects=GetProjects();
			}
			lock (syncRoot) {
				return this.projects.FirstOrDefault((IrasProject project)=>{ return project.BoxIdentifier==id; });
			}
		}

		internal List<IrasProject> ReloadProjects() {
			// The reload (GetProjects) runs under the lock too, so that no other thread finds the list cleared
			// between its null check and its use.
			lock (syncRoot) {
				// Clearing the field forces a reload of the projects from the stored settings.
				this.projects=null;
				return GetProjects();
			}
		}

		/// <summary>
		/// Gets the project and initialize the Managers if the have not been done
		/// </summary>
		/// <returns>The projects.</returns>
		internal List<IrasProject> GetProjects() {
			bool listLoaded=II.C(4193)!=0;
			bool selectionChanged=false;
			List<IrasProjectUserSettings> usersettingsList=null;
			List<IrasProject> loaded;
			if (this.projects==null) {
				// The settings are read outside the lock. If another thread has already filled the
				// list, the result is thrown away.
				usersettingsList=LocalStorage.LoadUserSettings();
			}
			lock (syncRoot) {
				if (this.projects==null) {
					projects=new List<IrasProject>();
					foreach (IrasProjectUserSettings usersettings in usersettingsList) {
						IrasProject project=new IrasProject(usersettings);
						project.Api.PushToken=this.PushToken;
						// Entries without a server URL are skipped, so the list only holds usable
						// servers.
						if (!string.IsNullOrEmpty(usersettings.ServerUrl)) {
							this.projects.Add(project);
							// On a reload (ReloadProjects) the selection moves to the new project of its server, so
							// it stays one of the list's projects.
							if (this.selectedProject!=null&&this.selectedProject.UserSettings.ServerUrl==usersettings.ServerUrl) {
								this.selectedProject=project;
								selectionChanged=true;
							}
						}
					}

					//Set defaultProject for faster access and consistency
					if(this.projects.Count>0){
						// The first project is selected only if nothing is selected yet. The field
						// is set directly so that the setter's cancel and notify are not triggered
						// inside the lock.
						if(this.SelectedProject==IrasProject.EmptyProject){
							this.selectedProject=this.projects[0];
							selectionChanged=true;
						}
					}
					listLoaded=II.C(4217)!=0;
				}
				// Taken under the lock: a reload (ReloadProjects) on another thread may clear the field after it.
				loaded=projects;
			}
			// The listeners are called after the lock is released (in a reload, ReloadProjects still holds it on
			// this thread), so their callbacks can use this class again.
			if (listLoaded) {
				this.OnProjectListChanged(false);
			}
			if (selectionChanged) {
				this.OnSelectedProjectChanged(this.SelectedProject);
			}
			return loaded;
		}

		internal List<IrasProjectUserSettings> GetUserSettings() {
			List<IrasProjectUserSettings> settings=new List<IrasProjectUserSettings>();
			// Throws if the projects have not been loaded yet.
			foreach (IrasProject project in this.projects) {
				settings.Add(project.UserSettings);
			} return settings;
		}

		internal List<MediaUrl> GetMediaUrls(bool includePictures,bool includePdfs) {
			List<MediaUrl> urls=new List<MediaUrl>();
			// GetProjects loads the list if needed. Each event adds up to two entries, one picture URL and
			// one PDF URL, each paired with the box identifier.
			foreach (IrasProject project in ProjectStore.Instance.GetProjects()) {
				foreach (EventInfo eventInfo in project.Api.OverViewCache.Values) {
					if (includePictures) {
						urls.Add(new MediaUrl(project.Api.GetPicUrlForMapKey(eventInfo.MediaKey,eventInfo.PathName),project.Api.ServerBoxIdentifier));
					} if (includePdfs) {
						urls.Add(new MediaUrl(project.Api.GetPdfUrlForMapKey(eventInfo.MediaKey,eventInfo.PathName),project.Api.ServerBoxIdentifier));
					}
				}
			}
			return urls;
		}

		/// <summary>
		/// Replaces the Project.
		/// </summary>
		/// <param name="oldProject">Old project.</param>
		/// <param name="newProject">New project.</param>
		internal void ReplaceProject(IrasProject oldProject,IrasProject newProject) {
			bool overrideMain=II.C(4225)!=0;
			if (this.projects==null) {
				projects=GetProjects();
			}
			lock (syncRoot) {
				// An unknown oldProject is ignored, with no logout and no notifications.
				if (this.projects.Contains(oldProject)) {
					if (this.selectedProject==oldProject) {
						overrideMain=true;
					}
					int i=0;
					// The index is kept so that the replacement takes the old position in the
					// list.
					while (i<this.projects.Count) {
						if (this.projects[i]==oldProject) {
							break;
						}
						i++;
					}
					// The logout runs asynchronously, so it is not guaranteed to finish before the
					// new project is inserted.
					LoggedAsync.Do(delegate {
						try {
							if (oldProject!=null) {
								if (oldProject.Api!=null) {
									oldProject.Api.Logout();
								}
							}
						} catch (Exception ex) {
							IrasBasic.Database.SleepForGood(HI.C(45637)+ex.Message+"|"+ex.StackTrace);
							throw;
						}
					});
					this.projects.RemoveAt(i);
					// The replacement receives the current push token before it becomes visible in
					// the list.
					newProject.Api.PushToken=this.PushToken;
					this.projects.Insert(i,newProject);
					if (overrideMain) {
						this.selectedProject=newProject;
					}
				} else {
					return;
				}
			}
			if (overrideMain) {
				this.OnSelectedProjectChanged(this.selectedProject);
			}
			this.OnProjectListChanged(true);
		}

		/// <param name="newProject">New project.</param>
		internal void AddProject(IrasProject newProject) {
			bool overrideMain=false;
			if (this.projects==null) {
				projects=GetProjects();
			}
			lock (syncRoot) {
				// Adding the first project also selects it.
				overrideMain=this.projects.Count==0;
				this.projects.Add(newProject);
				newProject.Api.PushToken=this.PushToken;
				if (overrideMain) {
					this.selectedProject=this.projects[0];
				}
			}
			this.OnProjectListChanged(true);
			if (overrideMain) {
				this.OnSelectedProjectChanged(this.SelectedProject);
			}
		}

		/// <param name="oldProject">Old project.</param>
		internal void RemoveProject(IrasProject oldProject) {
			if (this.projects==null) {
				projects=GetProjects();
			}
			bool overrideMain=II.C(4269)!=0;
			lock (syncRoot) {
				if (this.projects.Contains(oldProject)) {
					if (oldProject==this.selectedProject) {
						overrideMain=true;
					}
					LoggedAsync.Do(delegate {
						try{    
							if(oldProject != null){
								if (oldProject.Api!=null) {
									oldProject.Api.Logout();
								}
							}
						}catch(Exception ex){
							IrasBasic.Database.SleepForGood("#logoutProblem"+ex.Message+"|"+ex.StackTrace);
							throw;
						}
					});
					this.projects.Remove(oldProject);
					// After the selected project's removal, the selection falls back to the first
					// project, or to the empty project if the list is empty.
					if (oldProject==this.selectedProject) {
						this.selectedProject=this.projects.Count>0?this.projects[0]:IrasProject.EmptyProject;
					}
				}
			}
			// Runs even when oldProject was not in the list.
			LocalStorage.ClearProjectCache(oldProject);
			if (overrideMain) {
				this.OnSelectedProjectChanged(this.selectedProject);
			}
			this.OnProjectListChanged(II.C(4289)!=0);
		}

		/// <summary>
		/// Logs out all projects and waits until they are disconnected.
		/// </summary>
		internal void LogoutAll() {
			foreach (IrasProject project in this.projects) {
				LoggedAsync.Do(delegate {
					try {
						if (project!=null) {
							if (project.Api!=null) {
								project.Api.Logout();
							}
						}
					} catch (Exception ex) {
						IrasBasic.Database.SleepForGood(HI.C(45739)+ex.Message+"|"+ex.StackTrace);
						throw;
					}
				});
			}
			// The loop polls the connection state after each wait. It stops when all projects are
			// disconnected or once the attempt limit is reached.
			int attempt=II.C(4293);
			while (true) {
				bool _boAllDisconnected=true;
				foreach (IrasProject project in this.projects) {
					// Unlike the logout loop above, this loop assumes every project has a non-null
					// Api.
					if (project.Api.IsConnected) {
						_boAllDisconnected=false;
						break;
					}
				}
				IrasBasic.Database.SleepBetweenTries(II.C(4305));
				if (_boAllDisconnected) {
					break;
				}
				int previous=attempt;
				attempt=previous+II.C(4309);
				if (previous>=II.C(4313)) {
					break;
				}
			}
		}

		internal void UpdateEventListNames() {
			foreach (IrasProject project in this.projects) {
				if (project.AlarmModel!=null) {
					project.AlarmModel.RefreshListNames();
				}
			}
		}

		internal void SaveSettings() {
			lock (syncRoot) {
				if (this.projects==null) {
					return;
				}
				List<IrasProjectUserSettings> settings=new List<IrasProjectUserSettings>();
				foreach (IrasProject project in this.projects) {
					// Projects without a server URL are not saved, which matches the filter
					// applied when loading.
					if (!string.IsNullOrEmpty(project.UserSettings.ServerUrl)) {
						settings.Add(project.UserSettings);
					}
				}
				LocalStorage.SaveUserSettings(settings);
			}
		}

		/// <summary>
		/// Notifies the listener about the selected Project.
		/// </summary>
		private void OnSelectedProjectChanged(IrasProject newSelected) {
			if (listener!=null) {
				listener.SelectedProjectChanged(newSelected);
			}
			// A selection change also re-notifies the list listener.
			this.OnProjectListChanged(II.C(4321)!=0);
		}

		/// <param name="save">If set to <c>true</c> the project settings are saved.</param>
		private void OnProjectListChanged(bool save) {
			if (listener!=null) {
				listener.ProjectListChanged();
			} if (save) {
				this.SaveSettings();
			}
		}

		/// <summary>
		/// Notifies the listener about the project list and the selected Project.
		/// </summary>
		internal void NotifyListener() {
			this.OnProjectListChanged(true);
			this.OnSelectedProjectChanged(this.SelectedProject);
		}

		/// <summary>
		/// Settings the screens hand to the project manager (request timeout in ms, ports from the
		/// preferences, whether the app was opened from a push message, the Forms app).
		/// </summary>
		internal int RequestTimeout { get; set; }
		internal int TelnetPort { get; set; }
		internal int HttpsPort { get; set; }
		internal bool IsStartingFromPushMessage { get; set; }
		internal NoRA.App App { get; set; }
	}   
}
