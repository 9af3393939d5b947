/*
 * On a system locale change, selects English text when the system language equals Txt.CultureEN
 * and German for any other language. It then forces every stored project's Api to reconnect.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using A;
using ZenteRen;

namespace IrasBasic.Utility {
	[IntentFilter(new[] { Intent.ActionLocaleChanged}, Categories = new[] {Intent.CategoryDefault})]
	[BroadcastReceiver]
	public class LanguageChangedReceiver : BroadcastReceiver {
		#region Constructor
		public LanguageChangedReceiver () {
		}
		#endregion
		public override void OnReceive (Context context, Intent intent) {
			if (intent.Action == "android.intent.action.LOCALE_CHANGED") {
				// The language is lowercased before the comparison, so it matches only a lowercase
				// Txt.CultureEN.
				string language = Resources.System.Configuration.Locale.Language.ToLower ();
				if (language == Txt.CultureEN) {
					Txt.CurrentLanguage = Txt.CurrentLanguageEN;
				} else {
					Txt.CurrentLanguage = Txt.CurrentLanguageDE;
				}
                foreach (var _proj in ProjectStore.Instance.GetProjects())
                {
				    _proj.Api.ForceReconnect ();
                }
			}
		}
	}
}
