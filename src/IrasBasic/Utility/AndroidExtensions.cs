/*
 * Extension helpers for Android text views and text-to-speech: text sizes derived from screen
 * height or from a given width, and wrappers that pick the call that matches the running SDK
 * level.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using IrasBasic.Activitys;
using Android.Graphics;
using IrasBasic.BackgroundService;
using System.Runtime.CompilerServices;
using Android.Graphics.Drawables;
using static Android.Views.View;
using Color = Android.Graphics.Color;
using Plugin.TextToSpeech;
using TTS = Android.Speech.Tts.TextToSpeech;
using Android.Speech.Tts;
using IrasBasic.Api;
using Android.Preferences;
using IrasBasic.Utility;
using Android.Content.Res;
using System.Drawing;
using System.Net.Http;
using Android.Support.V4.App;

namespace IrasBasic.Utility {
	public static class AndroidExtensions {
		public static void SetTextSizeDirect (this TextView view, float newTextSize) {
			// Size scales with screen height in pixels. Example: height 1368 and size 12 give 1368
			// / 13.68 * 12 / 12 * 1.5 = 150, which is applied in sp.
			double sizeInDp = view.Resources.DisplayMetrics.HeightPixels / 13.68 * newTextSize / 12.0 * 1.5;
			view.SetTextSize (ComplexUnitType.Sp, (float)sizeInDp);
		}

		public enum FBFTextSize_e {
			small = 0,
			medium,
			large,
			/// <summary>
			/// The capitalised members are aliases with the same values as the lowercase ones.
			/// </summary>
			Small = small,
			MEDIUM = medium,
			Big = large,
		}

		public static void SetFBFTextSize (this TextView _view, FBFTextSize_e _size, int _fbfwidth) {
			// This value stays in use only when _size is none of the three cases.
			double newTextSize = 200d;
			switch (_size) {
			case FBFTextSize_e.small:
				// Example: a width of 1420 gives 1420 / 142 * 12 = 120 sp; medium and large use
				// smaller divisors, so they give bigger text.
				newTextSize = _fbfwidth / 142d * 12d;
				break;
			case FBFTextSize_e.medium:
				newTextSize = _fbfwidth / 95d * 12d;
				break;
			case FBFTextSize_e.large:
				newTextSize = _fbfwidth / 71d * 12d;
				break;
			}

			_view.SetTextSize (ComplexUnitType.Sp, (float)(newTextSize));
		}


		public static void SetBackgroundForApi (this View _view, Drawable _drawable) {
			if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Jellybean) {
				_view.Background = _drawable;
			} else {
				_view.SetBackgroundDrawable (_drawable);
			}
		}

		/// <summary>
		/// Gives an activity the app's skin, the theme the main screens use.
		/// </summary>
		public static void ApplySkin (this MainActivity _main, Activity _activity) {
			_activity.SetTheme (IrasBasic.Resource.Style.CustomTheme_IFAMIOS);
		}

		public static void SpeakForApi (this TTS _tts, string _text) {
			if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop) {
				// Flush drops any queued speech; on Lollipop and later the utterance id is the
				// hash of the text.
				_tts.Speak (_text, QueueMode.Flush, null, _text.GetHashCode ().ToString ());
			} else {
				_tts.Speak (_text, QueueMode.Flush, null, null);
			}
		}

		public static void PlaySilentForApi (this TTS _tts, int _time) {
			if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop) {
				// Add queues the pause after current speech instead of cutting it off; _time is in
				// milliseconds.
				_tts.PlaySilentUtterance (_time, QueueMode.Add, null);
			} else {
				_tts.PlaySilence (_time, QueueMode.Add, null);
			}
		}
	}
}
