// Stand-in for the Android host: Android.App notifications and pending intents.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 0x40000000,
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x08000000,
		Immutable = 0x04000000,
	}

	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1,
		Vibrate = 2,
		Lights = 4,
		All = -1,
	}

	/// <summary>An intent the system sends later on the app's behalf: start an activity or service, or broadcast.</summary>
	public sealed class PendingIntent : Java.Lang.Object
	{
		public enum TargetKind
		{
			Activity,
			Service,
			Broadcast,
		}

		PendingIntent(Context context, TargetKind kind, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			Context = context;
			Kind = kind;
			RequestCode = requestCode;
			Intent = intent;
			Flags = flags;
		}

		public Context Context { get; private set; }
		public TargetKind Kind { get; private set; }
		public int RequestCode { get; private set; }
		public Intent Intent { get; private set; }
		public PendingIntentFlags Flags { get; private set; }

		/// <summary>
		/// Each call builds a new pending intent and only stores the flags, so NoCreate never
		/// yields null and equal requests never share one, unlike Android.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(context, TargetKind.Activity, requestCode, intent, flags);
		}

		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(context, TargetKind.Service, requestCode, intent, flags);
		}

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(context, TargetKind.Broadcast, requestCode, intent, flags);
		}

		/// <summary>Does what the system does when the pending intent fires.</summary>
		public void Send()
		{
			switch (Kind)
			{
				case TargetKind.Activity: Context.StartActivity(Intent); break;
				case TargetKind.Service: Context.StartService(Intent); break;
				case TargetKind.Broadcast: Context.SendBroadcast(Intent); break;
			}
		}
	}

	public class Notification : Java.Lang.Object
	{
		public string Title;
		public string Text;
		public string Ticker;
		public int Icon;
		public Bitmap LargeIcon;
		public PendingIntent ContentIntent;
		public bool Ongoing;
		public bool AutoCancel;
		public Android.Net.Uri Sound;
		public NotificationDefaults Defaults;
		public long When;
	}

	/// <summary>Keeps the notifications that are up, by id.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		readonly Dictionary<int, Notification> active = new Dictionary<int, Notification>();

		/// <summary>Raised when a notification is posted (the device prints it).</summary>
		public event EventHandler<KeyValuePair<int, Notification>> Notified;

		public IDictionary<int, Notification> Active
		{
			get { lock (active) return new Dictionary<int, Notification>(active); }
		}

		public void Notify(int id, Notification notification)
		{
			lock (active)
				active[id] = notification;
			Notified?.Invoke(this, new KeyValuePair<int, Notification>(id, notification));
		}

		public void Cancel(int id)
		{
			lock (active)
				active.Remove(id);
		}

		public void CancelAll()
		{
			lock (active)
				active.Clear();
		}
	}
}
