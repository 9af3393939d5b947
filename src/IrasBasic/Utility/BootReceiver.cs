/*
 * Starts IrasBackgroundService once the device has booted, but only when the default shared
 * preference pref_autostart is true; a missing key counts as false.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Preferences;
using IrasBasic.BackgroundService;

namespace IrasBasic.Utility {

	[BroadcastReceiver]
	[IntentFilter(new[] {Intent.ActionBootCompleted}, Categories = new[] {Intent.CategoryDefault})]
	public class BootReceiver : BroadcastReceiver {

		#region Constructor
		public BootReceiver () {
		}
		#endregion

		public override void OnReceive (Context context, Intent intent) {
			if (intent.Action == "android.intent.action.BOOT_COMPLETED") {
				ISharedPreferences _prefs = PreferenceManager.GetDefaultSharedPreferences (context);
                bool _autostart = _prefs.GetBoolean("pref_autostart", false);
				if (_autostart) {
					context.StartService (new Intent(context, typeof (IrasBackgroundService)));
				}
			}
		}
	}
}
