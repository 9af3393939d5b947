// Stand-in for the Android host: Android.Content.Context and ContextWrapper.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		Append = 32768,
		MultiProcess = 4,
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string KeyguardService = "keyguard";
		public const string LayoutInflaterService = "layout_inflater";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string TelephonyService = "phone";
		public const string VibratorService = "vibrator";

		/// <summary>The app's package name (the device sets it from the manifest).</summary>
		public static string AppPackageName { get; set; } = "sylelia.iras.basic";

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();
		static readonly Dictionary<string, ISharedPreferences> sharedPreferences = new Dictionary<string, ISharedPreferences>();
		static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
		static readonly Android.Content.Res.Resources resources = new Android.Content.Res.Resources();
		static readonly Android.Content.PM.PackageManager packageManager = new Android.Content.PM.PackageManager();
		static readonly ContentResolver contentResolver = new ContentResolver();

		/// <summary>Raised for every StartActivity, with the sender and the intent (the device carries it out).</summary>
		public static event EventHandler<Intent> ActivityStartRequested;
		/// <summary>Raised for every StartService.</summary>
		public static event EventHandler<Intent> ServiceStartRequested;
		/// <summary>Raised for every StopService.</summary>
		public static event EventHandler<Intent> ServiceStopRequested;

		public virtual Context ApplicationContext { get { return Android.App.Application.Context; } }

		public virtual string PackageName { get { return AppPackageName; } }

		public virtual Android.Content.Res.Resources Resources { get { return resources; } }

		public virtual Android.Content.PM.PackageManager PackageManager { get { return packageManager; } }

		public virtual ContentResolver ContentResolver { get { return contentResolver; } }

		public virtual Java.IO.File FilesDir { get { return Folder("files"); } }

		public virtual Java.IO.File CacheDir { get { return Folder("cache"); } }

		public virtual Java.IO.File GetExternalFilesDir(string type)
		{
			var file = new Java.IO.File(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Android", "data", PackageName, "files", type ?? ""));
			file.Mkdirs();
			return file;
		}

		Java.IO.File Folder(string name)
		{
			var file = new Java.IO.File(Path.Combine(Android.OS.Environment.DataDirectory.Path, "data", PackageName, name));
			file.Mkdirs();
			return file;
		}

		public virtual string GetString(int resId) { return Resources.GetString(resId); }

		public virtual string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }

		/// <summary>The system service of that name (one instance per name in the process; an inflater for
		/// this context), or null for an unknown name.</summary>
		public virtual Java.Lang.Object GetSystemService(string name)
		{
			if (name == LayoutInflaterService)
				return new Android.Views.LayoutInflater(this);
			lock (systemServices)
			{
				if (!systemServices.TryGetValue(name, out Java.Lang.Object service))
				{
					service = CreateSystemService(name);
					if (service != null)
						systemServices[name] = service;
				}
				return service;
			}
		}

		Java.Lang.Object CreateSystemService(string name)
		{
			switch (name)
			{
				case ActivityService: return new Android.App.ActivityManager();
				case ConnectivityService: return new Android.Net.ConnectivityManager();
				case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
				case KeyguardService: return new Android.App.KeyguardManager();
				case NotificationService: return new Android.App.NotificationManager();
				case PowerService: return new Android.OS.PowerManager();
				default: return null;
			}
		}

		/// <summary>Preferences of that name, one store per name in the process.</summary>
		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			lock (sharedPreferences)
			{
				if (!sharedPreferences.TryGetValue(name, out ISharedPreferences prefs))
				{
					prefs = new SharedPreferences(name);
					sharedPreferences[name] = prefs;
				}
				return prefs;
			}
		}

		public virtual void StartActivity(Intent intent)
		{
			// Only raises the event and checks nothing, so no ActivityNotFoundException comes when
			// nothing matches, as it does on Android.
			ActivityStartRequested?.Invoke(this, intent);
		}

		public virtual void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		public virtual ComponentName StartService(Intent service)
		{
			ServiceStartRequested?.Invoke(this, service);
			return service.Component;
		}

		public virtual bool StopService(Intent service)
		{
			ServiceStopRequested?.Invoke(this, service);
			// Always true, where Android returns false when no such service was running.
			return true;
		}

		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
				receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
			// Always null, where Android returns the current sticky broadcast that matches the
			// filter.
			return null;
		}

		public virtual void UnregisterReceiver(BroadcastReceiver receiver)
		{
			// A receiver that was never registered is ignored, where Android throws
			// IllegalArgumentException.
			lock (receivers)
				receivers.RemoveAll(r => r.Key == receiver);
		}

		/// <summary>Hands the intent to every registered receiver whose filter names its action.</summary>
		public virtual void SendBroadcast(Intent intent)
		{
			// Delivery runs at once on the calling thread and matches on the action alone, while
			// Android delivers later on the main thread.
			List<BroadcastReceiver> matching = new List<BroadcastReceiver>();
			lock (receivers)
				foreach (var r in receivers)
					if (r.Value.HasAction(intent.Action))
						matching.Add(r.Key);
			foreach (var receiver in matching)
				receiver.OnReceive(this, intent);
		}
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }

		/// <summary>
		/// The base context is only kept: calls still go to this class's process-wide state, where
		/// Android's ContextWrapper hands each one to the base.
		/// </summary>
		public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

		public Context BaseContext { get; protected set; }
	}
}
