// Stand-in for the Android host: Android.App system managers (activities, keyguard) and Android.App.Job.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.App
{
	/// <summary>What runs: the device keeps these lists (top task first).</summary>
	public class ActivityManager : Java.Lang.Object
	{
		public List<RunningTaskInfo> RunningTasks { get; } = new List<RunningTaskInfo>();

		public List<RunningServiceInfo> RunningServices { get; } = new List<RunningServiceInfo>();

		public IList<RunningTaskInfo> GetRunningTasks(int maxNum)
		{
			lock (RunningTasks)
				return RunningTasks.Take(maxNum).ToList();
		}

		public IList<RunningServiceInfo> GetRunningServices(int maxNum)
		{
			lock (RunningServices)
				return RunningServices.Take(maxNum).ToList();
		}

		public class RunningTaskInfo : Java.Lang.Object
		{
			public ComponentName BaseActivity;
			public ComponentName TopActivity;
			public int NumActivities;
		}

		public class RunningServiceInfo : Java.Lang.Object
		{
			public ComponentName Service;
			public bool Foreground;
			public bool Started;
		}
	}

	public class KeyguardManager : Java.Lang.Object
	{
		/// <summary>Whether the lock screen is showing.</summary>
		public bool IsKeyguardLocked { get; set; }

		public bool InKeyguardRestrictedInputMode() { return IsKeyguardLocked; }
	}
}

namespace Android.App.Job
{
	public class JobInfo : Java.Lang.Object
	{
		public int Id { get; private set; }
	}
}
