/*
 * Restarts IrasBackgroundService after this app has been updated. The receiver reacts to
 * PACKAGE_REPLACED broadcasts and ignores updates to other packages.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using IrasBasic.BackgroundService;
using Android.Support.V4.App;
using JobInfo = Android.App.Job.JobInfo;
using Android.Widget;
using Plugin.TextToSpeech;
using Plugin.TextToSpeech.Abstractions;
using TTS = Android.Speech.Tts.TextToSpeech;
using Java.Util;
using Android.Graphics;
using IrasBasic.Activitys;
using Android.Support.V4.Widget;
using Android.Telephony;
using Android.Provider;
using Android.Preferences;
using Android.Content.Res;
using Java.Lang;
using IrasBasic.Api;
using Android.Views;
using Java.Nio.Channels;

namespace IrasBasic.Utility {
	#region IntentFilter
	// The lowest priority places this receiver last among receivers of the ordered broadcast.
	[IntentFilter (new[] { "android.intent.action.PACKAGE_REPLACED" }, DataScheme = "package", Priority = -1000)]
	#endregion
	[BroadcastReceiver]
	public class MyEventReceiver : BroadcastReceiver {
		#region Constructor
		public MyEventReceiver () {
		}
		#endregion

		public override void OnReceive (Context context, Intent intent) {
			if ("android.intent.action.PACKAGE_REPLACED".Equals (intent.Action)) {
				// For data of the form "package:<name>", SchemeSpecificPart is the bare package
				// name, so only this app's own replacement starts the service.
				if (intent.Data.SchemeSpecificPart.Equals (context.PackageName)) {
					context.StartService (new Intent (context, typeof (IrasBackgroundService)));
				}
			}
		}
	}
}
