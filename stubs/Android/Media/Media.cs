// Stand-in for the Android host: Android.Media (sounds are not played: the device prints them).
using System;
using Android.Content;

namespace Android.Media
{
	public enum RingtoneType
	{
		Ringtone = 1,
		Notification = 2,
		Alarm = 4,
		All = 7,
	}

	public static class RingtoneManager
	{
		public static Android.Net.Uri GetDefaultUri(RingtoneType type)
		{
			return Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));
		}
	}

	public class MediaPlayer : Java.Lang.Object
	{
		MediaPlayer(Android.Net.Uri uri, int resourceId)
		{
			Uri = uri;
			ResourceId = resourceId;
		}

		/// <summary>Raised whenever any player starts (the device prints the sound).</summary>
		public static event EventHandler Started;

		/// <summary>What the player plays: a uri, or a raw resource id.</summary>
		public Android.Net.Uri Uri { get; private set; }
		public int ResourceId { get; private set; }

		public bool IsPlaying { get; private set; }

		public event EventHandler Completion;

		public static MediaPlayer Create(Context context, Android.Net.Uri uri) { return new MediaPlayer(uri, 0); }

		public static MediaPlayer Create(Context context, int resid) { return new MediaPlayer(null, resid); }

		public void Start()
		{
			IsPlaying = true;
			Started?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>The device calls it when the sound has played.</summary>
		public void Complete()
		{
			IsPlaying = false;
			Completion?.Invoke(this, EventArgs.Empty);
		}

		public void Stop() { IsPlaying = false; }

		public void Release() { IsPlaying = false; }
	}
}
