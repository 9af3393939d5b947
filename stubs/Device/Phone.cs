// Stand-in for the Android device: the system's part of running the app — its Application, the activity
// stack, services, receivers, push messages — and what the user would see or hear, printed as it happens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;

namespace AndroidDevice
{
	public sealed class Phone
	{
		enum State { Created, Started, Resumed, Paused, Stopped }

		sealed class Record
		{
			public Activity Activity;
			public State State;
			public Activity ResultTo;
			public Fragment ResultFragment;
			public int RequestCode = -1;
		}

		readonly List<Record> stack = new List<Record>();
		readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
		readonly List<Dialog> dialogs = new List<Dialog>();
		readonly Action<string> print;
		int startId;

		/// <summary>A phone with its data in that folder; what happens is written through print.</summary>
		public Phone(string dataFolder, Action<string> print)
		{
			this.print = print;
			DataFolder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(DataFolder);
			App = typeof(IrasBasic.Activitys.MainActivity).Assembly;
		}

		public string DataFolder { get; private set; }

		public Assembly App { get; private set; }

		public Looper Main { get; private set; }

		public AppResources Resources { get; private set; }

		public Android.App.Application Application { get; private set; }

		/// <summary>The activity on the screen, or null.</summary>
		public Activity Top { get { lock (stack) return stack.Count == 0 ? null : stack[stack.Count - 1].Activity; } }

		public IList<Activity> Activities { get { lock (stack) return stack.Select(r => r.Activity).ToList(); } }

		public IDictionary<Type, Service> Services { get { lock (services) return new Dictionary<Type, Service>(services); } }

		/// <summary>The dialogs that are open, the last on top.</summary>
		public IList<Dialog> Dialogs
		{
			get
			{
				lock (dialogs)
				{
					dialogs.RemoveAll(d => !d.IsShowing);
					return dialogs.ToList();
				}
			}
		}

		/// <summary>Starts the app as Android does: its data folders, the main thread, the Application, then the launcher activity.</summary>
		public void Boot()
		{
			// The app keeps its databases in the personal folder, which on Android is the app's files folder
			// (data/data/<package>/files); .NET on Unix takes it from XDG_DOCUMENTS_DIR, else $HOME/Documents.
			Android.OS.Environment.DeviceFolder = DataFolder;
			string appFolder = Path.Combine(Android.OS.Environment.DataDirectory.Path, "data", Context.AppPackageName);
			Directory.CreateDirectory(Path.Combine(appFolder, "files"));
			System.Environment.SetEnvironmentVariable("HOME", appFolder);
			System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(appFolder, "files"));

			Main = new Looper();
			Main.Crashed += OnCrash;
			Android.App.Application.SynchronizationContext = Main;
			Resources = new AppResources(App);
			Android.Views.LayoutInflater.LayoutFactory = Resources.Inflate;
			PreferenceFragment.PreferenceFactory = Resources.Preferences;
			PreferenceActivity.HeaderFactory = Resources.Headers;
			Listen();

			Main.Run(() =>
			{
				var appType = App.GetTypes().FirstOrDefault(t => typeof(Android.App.Application).IsAssignableFrom(t) && !t.IsAbstract);
				Application = appType != null ? (Android.App.Application)Activator.CreateInstance(appType) : new Android.App.Application();
				Application.Attach();
				RegisterReceivers();
				Application.OnCreate();
				var launcher = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
				var intent = new Intent(Application, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
				Launch(intent, null, null, -1);
			});
			Main.WaitIdle();
		}

		void Listen()
		{
			Context.ActivityStartRequested += (sender, intent) => Main.Post(_ => Launch(intent, null, null, -1), null);
			Activity.ActivityForResultRequested += (activity, intent, code) => Main.Post(_ => Launch(intent, activity, null, code), null);
			Fragment.FragmentForResultRequested += (fragment, intent, code) => Main.Post(_ => Launch(intent, fragment.Activity, fragment, code), null);
			Activity.FinishRequested += (sender, e) => Main.Post(_ => Finished((Activity)sender), null);
			Context.ServiceStartRequested += (sender, intent) => Main.Post(_ => StartService(intent), null);
			Context.ServiceStopRequested += (sender, intent) => Main.Post(_ => StopService(ResolveService(intent)), null);
			Service.StopSelfRequested += (sender, e) => Main.Post(_ => StopService(sender.GetType()), null);
			Service.ForegroundStarted += (sender, e) => PrintNotification("foreground " + sender.GetType().Name, ((Service)sender).ForegroundId, ((Service)sender).ForegroundNotification);
			var notifications = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
			notifications.Notified += (sender, n) => PrintNotification("notification", n.Key, n.Value);
			Android.Speech.Tts.TextToSpeech.Spoken += (sender, text) => print(text.Length == 0 ? "* speech: (pause)" : "* speech: " + text);
			Android.Media.MediaPlayer.Started += (sender, e) =>
			{
				var player = (Android.Media.MediaPlayer)sender;
				string raw;
				try { raw = "raw/" + Resources.NameOf("Raw", player.ResourceId); }
				catch (Android.Content.Res.Resources.NotFoundException) { raw = "resource #0x" + player.ResourceId.ToString("x"); }
				print("* sound: " + (player.Uri?.ToString() ?? raw));
				Main.Post(_ => player.Complete(), null);
			};
			Dialog.DialogShown += (sender, e) =>
			{
				lock (dialogs)
				{
					dialogs.Remove((Dialog)sender);
					dialogs.Add((Dialog)sender);
				}
				print("* dialog: " + ((Dialog)sender).Title);
			};
		}

		void PrintNotification(string what, int id, Notification n)
		{
			print("* " + what + " #" + id + ": " + n.Title + " | " + n.Text + (n.Ticker != null ? " | ticker: " + n.Ticker : "") + (n.Ongoing ? " (ongoing)" : ""));
		}

		/// <summary>An exception nothing in the app caught on the main thread. A phone would stop the app here; the
		/// device prints it (the innermost and outermost frames) and goes on, so that what follows can still be tried.</summary>
		void OnCrash(Exception e)
		{
			var frames = (e.StackTrace ?? "").Split('\n').ToList();
			if (frames.Count > 14)
				frames = frames.Take(6).Concat(new[] { "   …" }).Concat(frames.Skip(frames.Count - 6)).ToList();
			print("* FATAL EXCEPTION in main: " + e.GetType().FullName + ": " + e.Message + "\n" + string.Join("\n", frames));
		}

		/// <summary>Runs one lifecycle call of the app; if it throws, that is a crash, and the device goes on with the next call.</summary>
		void Step(Action call)
		{
			try { call(); }
			catch (Exception e) { OnCrash(e); }
		}

		void RegisterReceivers()
		{
			foreach (var type in App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null))
				foreach (var filterAttribute in type.GetCustomAttributes<IntentFilterAttribute>())
				{
					var filter = new IntentFilter();
					foreach (string action in filterAttribute.Actions)
						filter.AddAction(action);
					Application.RegisterReceiver((BroadcastReceiver)Activator.CreateInstance(type), filter);
				}
		}

		/// <summary>The app's class a component names, by managed type or Java name.</summary>
		Type Resolve(ComponentName component, Type kind)
		{
			if (component == null)
				return null;
			if (component.Type != null)
				return component.Type;
			return App.GetTypes().FirstOrDefault(t => kind.IsAssignableFrom(t) && !t.IsAbstract
				&& (Java.Lang.Class.FromType(t).Name == component.ClassName || t.FullName == component.ClassName || t.Name == component.ClassName));
		}

		/// <summary>The app's class an implicit intent reaches through its [IntentFilter], or null.</summary>
		Type ResolveImplicit(Intent intent, Type kind)
		{
			if (intent.Action == null)
				return null;
			return App.GetTypes().Where(t => kind.IsAssignableFrom(t) && !t.IsAbstract).FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
				f.Actions.Contains(intent.Action)
				&& intent.Categories.All(c => c == Intent.CategoryDefault || (f.Categories ?? new string[0]).Contains(c))
				&& (f.DataScheme == null ? intent.Data == null : f.DataScheme == intent.Scheme)
				&& (f.DataMimeType == null || f.DataMimeType == intent.Type)));
		}

		public Type ResolveActivity(Intent intent) { return Resolve(intent.Component, typeof(Activity)) ?? ResolveImplicit(intent, typeof(Activity)); }

		Type ResolveService(Intent intent) { return Resolve(intent.Component, typeof(Service)) ?? ResolveImplicit(intent, typeof(Service)); }

		Record RecordOf(Activity activity) { lock (stack) return stack.FirstOrDefault(r => r.Activity == activity); }

		/// <summary>Starts the activity an intent names (on the main thread): it is created, started and resumed,
		/// and the one below is paused and stopped. An intent for another app is printed.</summary>
		public void Launch(Intent intent, Activity resultTo, Fragment resultFragment, int requestCode)
		{
			var type = ResolveActivity(intent);
			if (type == null)
			{
				PrintForeignIntent(intent);
				return;
			}
			var below = RecordOf(Top);
			if (below != null && below.Activity.GetType() == type
				&& ((intent.Flags & ActivityFlags.SingleTop) != 0 || type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop))
			{
				below.Activity.Intent = intent;
				print("* new intent " + type.Name + ExtrasText(intent));
				Step(() => below.Activity.PerformNewIntent(intent));
				return;
			}
			if (below != null)
				Pause(below);
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			var record = new Record { Activity = activity, ResultTo = resultTo, ResultFragment = resultFragment, RequestCode = requestCode };
			activity.FragmentManager.FragmentPlaced += (sender, fragment) => FragmentPlaced(record, fragment);
			activity.FragmentManager.FragmentRemoved += (sender, fragment) => FragmentRemoved(fragment);
			lock (stack)
				stack.Add(record);
			print("* start " + type.Name + ExtrasText(intent));
			Step(() => activity.PerformCreate(null));
			record.State = State.Created;
			Step(() => activity.FragmentManager.ExecutePendingTransactions());
			if (!activity.IsFinishing)
				Resume(record, true);
			if (below != null && Top != below.Activity)
				Stop(below);
			UpdateTasks();
		}

		static string ExtrasText(Intent intent)
		{
			var extras = intent.Extras;
			if (extras == null)
				return "";
			return " (" + string.Join(", ", extras.KeySet().Select(k => k + "=" + extras.Get(k))) + ")";
		}

		void PrintForeignIntent(Intent intent)
		{
			var shown = intent;
			if (intent.Action == Intent.ActionChooser && intent.Extras?.Get(Intent.ExtraIntent) is Intent target)
				shown = target;
			var extras = shown.Extras;
			string text = extras == null ? "" : string.Join(", ", extras.KeySet().Select(k => k + "=" + Show(extras.Get(k))));
			print("* intent to another app: " + shown + (text.Length > 0 ? " extras: " + text : ""));
		}

		static string Show(object value) { return value is string[] array ? "[" + string.Join(", ", array) + "]" : value?.ToString(); }

		void Resume(Record record, bool fresh)
		{
			var activity = record.Activity;
			if (!fresh)
				Step(activity.PerformRestart);
			Step(activity.PerformStart);
			record.State = State.Started;
			ForFragments(activity, f => f.OnStart());
			if (fresh)
				Step(() => activity.PerformPostCreate(null));
			Step(activity.PerformResume);
			record.State = State.Resumed;
			ForFragments(activity, f => f.OnResume());
		}

		void Pause(Record record)
		{
			ForFragments(record.Activity, f => f.OnPause());
			Step(record.Activity.PerformPause);
			record.State = State.Paused;
		}

		void Stop(Record record)
		{
			ForFragments(record.Activity, f => f.OnStop());
			Step(record.Activity.PerformStop);
			record.State = State.Stopped;
		}

		void ForFragments(Activity activity, Action<Fragment> step)
		{
			foreach (var fragment in activity.FragmentManager.Fragments.ToList())
				Step(() => step(fragment));
		}

		/// <summary>A transaction put a fragment into a container: its lifecycle catches up with its activity's.</summary>
		void FragmentPlaced(Record record, Fragment fragment)
		{
			var activity = record.Activity;
			fragment.OnCreate(null);
			var container = activity.FindViewById(fragment.ContainerId) as ViewGroup;
			var view = fragment.OnCreateView(activity.LayoutInflater, container, null);
			fragment.View = view;
			if (container != null && view != null)
			{
				container.RemoveAllViews();
				if (view.Parent == null)
					container.AddView(view);
			}
			fragment.OnActivityCreated(null);
			if (record.State == State.Started || record.State == State.Resumed || record.State == State.Paused)
				fragment.OnStart();
			if (record.State == State.Resumed)
				fragment.OnResume();
		}

		void FragmentRemoved(Fragment fragment)
		{
			fragment.OnPause();
			fragment.OnStop();
			fragment.OnDestroyView();
			if (fragment.View?.Parent is ViewGroup parent)
				parent.RemoveView(fragment.View);
			fragment.OnDestroy();
		}

		/// <summary>An activity finished: it is taken off the stack; the one below comes back (with the result, if it asked for one).</summary>
		void Finished(Activity activity)
		{
			var record = RecordOf(activity);
			if (record == null)
				return;
			bool wasTop = Top == activity;
			if (record.State == State.Resumed)
				Pause(record);
			lock (stack)
				stack.Remove(record);
			print("* finish " + activity.GetType().Name);
			var below = RecordOf(Top);
			if (record.RequestCode >= 0 && record.ResultTo != null && RecordOf(record.ResultTo) != null)
			{
				if (record.ResultFragment != null)
					Step(() => record.ResultFragment.OnActivityResult(record.RequestCode, activity.ResultCode, activity.ResultData));
				else
					Step(() => record.ResultTo.PerformActivityResult(record.RequestCode, activity.ResultCode, activity.ResultData));
			}
			if (wasTop && below != null && below.State != State.Resumed)
				Resume(below, below.State == State.Stopped);
			if (record.State != State.Stopped)
				Stop(record);
			foreach (var fragment in activity.FragmentManager.Fragments.ToList())
			{
				Step(fragment.OnDestroyView);
				Step(fragment.OnDestroy);
			}
			Step(activity.PerformDestroy);
			if (Top == null)
				print("* the app has no activity left (home screen)");
			UpdateTasks();
		}

		/// <summary>The back key: the activity on top handles it (by default it finishes).</summary>
		public void Back()
		{
			Top?.OnBackPressed();
		}

		void UpdateTasks()
		{
			var manager = (ActivityManager)Android.App.Application.Context.GetSystemService(Context.ActivityService);
			var activities = Activities;
			lock (manager.RunningTasks)
			{
				manager.RunningTasks.Clear();
				if (activities.Count > 0)
					manager.RunningTasks.Add(new ActivityManager.RunningTaskInfo
					{
						BaseActivity = new ComponentName(Application, activities[0].GetType()),
						TopActivity = new ComponentName(Application, activities[activities.Count - 1].GetType()),
						NumActivities = activities.Count,
					});
			}
		}

		void UpdateServices()
		{
			var manager = (ActivityManager)Android.App.Application.Context.GetSystemService(Context.ActivityService);
			lock (manager.RunningServices)
			{
				manager.RunningServices.Clear();
				foreach (var service in Services.Values)
					manager.RunningServices.Add(new ActivityManager.RunningServiceInfo
					{
						Service = new ComponentName(Application, service.GetType()),
						Foreground = service.ForegroundNotification != null,
						Started = true,
					});
			}
		}

		/// <summary>StartService: the service is created the first time, then each start reaches its OnStartCommand.</summary>
		public void StartService(Intent intent)
		{
			var type = ResolveService(intent);
			if (type == null)
			{
				PrintForeignIntent(intent);
				return;
			}
			Service service;
			bool created = false;
			lock (services)
			{
				if (!services.TryGetValue(type, out service))
				{
					service = (Service)Activator.CreateInstance(type);
					services[type] = service;
					created = true;
				}
			}
			if (created)
			{
				print("* service " + type.Name + " created");
				UpdateServices();
				Step(service.OnCreate);
			}
			Step(() => service.OnStartCommand(intent, 0, ++startId));
			UpdateServices();
		}

		void StopService(Type type)
		{
			Service service;
			lock (services)
			{
				if (type == null || !services.TryGetValue(type, out service))
					return;
				services.Remove(type);
			}
			print("* service " + type.Name + " destroyed");
			UpdateServices();
			Step(service.OnDestroy);
		}

		/// <summary>A GCM push message: the app's GcmListenerService gets it, on a worker thread as GCM delivers it.</summary>
		public void Push(IDictionary<string, string> data)
		{
			var type = App.GetTypes().FirstOrDefault(t => typeof(Android.Gms.Gcm.GcmListenerService).IsAssignableFrom(t) && !t.IsAbstract);
			if (type == null)
			{
				print("* push: the app has no GCM listener");
				return;
			}
			var bundle = new Bundle();
			foreach (var pair in data)
				bundle.PutString(pair.Key, pair.Value);
			string from = data.TryGetValue("from", out string sender) ? sender : "gcm";
			System.Threading.Tasks.Task.Run(() =>
			{
				var listener = (Android.Gms.Gcm.GcmListenerService)Activator.CreateInstance(type);
				Main.Run(() => listener.OnCreate());
				listener.OnMessageReceived(from, bundle);
			}).Wait();
		}

		/// <summary>Google Play services renews the app's instance id: its tokens are dropped and the app's
		/// InstanceIDListenerService hears of it, on a worker thread.</summary>
		public void RefreshToken()
		{
			var type = App.GetTypes().FirstOrDefault(t => typeof(Android.Gms.Iid.InstanceIDListenerService).IsAssignableFrom(t) && !t.IsAbstract);
			if (type == null)
			{
				print("* token: the app has no InstanceIDListenerService");
				return;
			}
			Android.Gms.Iid.InstanceID.GetInstance(Application).DeleteInstanceID();
			var listener = (Android.Gms.Iid.InstanceIDListenerService)Activator.CreateInstance(type);
			Main.Run(() => listener.OnCreate());
			System.Threading.Tasks.Task.Run(() => listener.OnTokenRefresh()).Wait();
		}

		/// <summary>A broadcast the system sends (as `am broadcast -a ACTION -d URI`): the app's registered receivers
		/// get it on the main thread.</summary>
		public void Broadcast(string action, string data)
		{
			var intent = new Intent(action);
			if (data != null)
				intent.SetData(Android.Net.Uri.Parse(data));
			print("* broadcast " + intent);
			Main.Run(() => Step(() => Application.SendBroadcast(intent)));
		}

		/// <summary>The user picks another system language: the configuration changes, then LOCALE_CHANGED is broadcast.</summary>
		public void SetLocale(string language)
		{
			var locale = new Java.Util.Locale(language);
			Android.Content.Res.Resources.System.Configuration.Locale = locale;
			Application.Resources.Configuration.Locale = locale;
			Broadcast(Intent.ActionLocaleChanged, null);
		}

		/// <summary>The user touches a notification (or a foreground service's): its content intent is sent; an auto-cancel
		/// one goes away.</summary>
		public void OpenNotification(int id)
		{
			var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
			if (!manager.Active.TryGetValue(id, out Notification notification))
				notification = Services.Values.FirstOrDefault(s => s.ForegroundId == id)?.ForegroundNotification
					?? throw new ArgumentException("no notification #" + id);
			if (notification.AutoCancel)
				manager.Cancel(id);
			if (notification.ContentIntent == null)
				print("* notification #" + id + " has no intent");
			else
				notification.ContentIntent.Send();
		}
	}
}
