// Stand-in for the Android host: Android.App.Service and IntentService.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public enum StartCommandResult
	{
		StickyCompatibility = 0,
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3,
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2,
	}

	public abstract class Service : ContextWrapper
	{
		protected Service() { }

		/// <summary>Raised when a service stops itself (the device then destroys it).</summary>
		public static event EventHandler StopSelfRequested;

		/// <summary>Raised when a service goes into the foreground (the device prints its notification).</summary>
		public static event EventHandler ForegroundStarted;

		/// <summary>The notification the service runs in the foreground with, and its id; null when not in the foreground.</summary>
		public Notification ForegroundNotification { get; private set; }
		public int ForegroundId { get; private set; }

		public virtual void OnCreate() { }

		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public abstract IBinder OnBind(Intent intent);

		public virtual void OnDestroy() { }

		public void StartForeground(int id, Notification notification)
		{
			ForegroundId = id;
			ForegroundNotification = notification;
			ForegroundStarted?.Invoke(this, EventArgs.Empty);
		}

		public void StopForeground(bool removeNotification)
		{
			ForegroundId = 0;
			ForegroundNotification = null;
		}

		public void StopSelf() { StopSelfRequested?.Invoke(this, EventArgs.Empty); }
	}

	/// <summary>Handles each start's intent in turn on one worker, then stops itself when none is left.</summary>
	public abstract class IntentService : Service
	{
		readonly object gate = new object();
		Task queue = Task.CompletedTask;
		int outstanding;

		protected IntentService() { }

		protected IntentService(string name) { Name = name; }

		public string Name { get; private set; }

		protected abstract void OnHandleIntent(Intent intent);

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			lock (gate)
			{
				outstanding++;
				queue = queue.ContinueWith(_ =>
				{
					try
					{
						OnHandleIntent(intent);
					}
					finally
					{
						bool last;
						lock (gate)
							last = --outstanding == 0;
						if (last)
							StopSelf();
					}
				}, TaskScheduler.Default);
			}
			return StartCommandResult.NotSticky;
		}

		public override IBinder OnBind(Intent intent) { return null; }
	}
}
