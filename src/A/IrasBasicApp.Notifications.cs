using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Support.V4.App;
using IrasBasic;
using IrasBasic.BackgroundService;

namespace A
{
	/// <summary>
	/// The notification part of IrasBasicApp and the names it builds its paths, intents and
	/// notifications from.
	/// </summary>
	internal sealed partial class IrasBasicApp
	{
		private const string Directory_Sep_Char = "/";
		private const string Applications_Dir_Name = "IrasBasic";
		private const string Projects_Dir_Name = "IrasBasic/Projects";
		private const string Sounds_Dir_Name = "IrasBasic/Sounds";

		/// <summary>
		/// Extra that MainActivity reads (OnNewIntent) to select the project with that box identifier.
		/// </summary>
		private const string Iras_Task_Open_Url = "pushurl";
		private const string Iras_Notification_Intent_Open_Activity = "IrasBasic.OpenActivity";
		private static readonly string Android_Intent_Category_Launcher = Intent.CategoryLauncher;
		private static readonly string Android_Intent_Action_VIEW = Intent.ActionView;
		private static readonly string Context_Service_Notification = Context.NotificationService;

		/// <summary>
		/// Same id as the service's foreground notification, so the two replace each other.
		/// </summary>
		private const int Constant_Iras_Foreground_Notification = (int)NotificationTypes.NotificationIdPersistent;

		/// <summary>
		/// Only box addresses (http and https) are opened as project files.
		/// </summary>
		private const string File_System_Project_URL = "http";
		internal const string IrasX_Downloaded_FileName = "IrasDownload";
		private const string Android_FileProvider_Content_Scheme = "file://";
		private const string Android_FileProvider_Authority_Name = "";
		private const string Iras_Variable_MimeType_GenericType = "*/*";
		private const string Error_Missing_Document_UI = "Document could not be opened: ";
		private const string Int_Crlf_Preceeding = "\r\n";

		/// <summary>
		/// Small icon of every notification of the app.
		/// </summary>
		internal static int NotificationIcon()
		{
			return Resource.Drawable.Notification;
		}

		/// <summary>
		/// Removes the notifications a previous run of the app left behind.
		/// </summary>
		internal static void DeleteOldNotifications()
		{
			var manager = (NotificationManager)Application.Context.GetSystemService(Context_Service_Notification);
			manager.CancelAll();
		}

		/// <summary>
		/// Starts IrasBackgroundService once.
		/// </summary>
		internal void StartNotificationService(Activity activity)
		{
			if (!ServiceIsStarted)
			{
				activity.StartService(CreateServiceIntent(activity));
				ServiceIsStarted = true;
			}
		}

		/// <summary>
		/// Builds a notification, shows it under the id number and returns its builder for later
		/// updates (UpdateNotification). When enabled, touching it opens pendingIntent, or MainActivity with the
		/// project selected, and removes it. firstOption sounds the project's notification sound
		/// (an empty name is the built-in sound, "silent" none), secondOption vibrates.
		/// </summary>
		internal NotificationCompat.Builder ShowNotification(Context context, string title, string text, bool enabled, int number, int icon, PendingIntent pendingIntent, Bitmap bitmap, IrasProject project, bool firstOption, bool secondOption = false)
		{
			var builder = new NotificationCompat.Builder(context).SetContentTitle(title).SetContentText(text).SetSmallIcon(icon);
			if (bitmap != null)
			{
				builder.SetLargeIcon(bitmap);
			}
			if (enabled)
			{
				if (pendingIntent == null)
				{
					pendingIntent = PendingIntent.GetActivity(context, number, CreateOpenIntent(context, project != null ? project.BoxIdentifier : null), PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
				}
				builder.SetContentIntent(pendingIntent).SetAutoCancel(true);
			}
			if (firstOption && project != null && project.UserSettings.NotificationSound != "silent")
			{
				string sound = project.UserSettings.NotificationSound;
				builder.SetSound(string.IsNullOrEmpty(sound) ? RingtoneManager.GetDefaultUri(RingtoneType.Notification) : Android.Net.Uri.Parse(GetSoundsPath() + sound));
			}
			if (secondOption)
			{
				builder.SetDefaults((int)NotificationDefaults.Vibrate);
			}
			var manager = (NotificationManager)context.GetSystemService(Context_Service_Notification);
			manager.Notify(number, builder.Build());
			return builder;
		}
	}
}
