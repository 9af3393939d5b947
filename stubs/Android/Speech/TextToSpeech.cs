// Stand-in for the Android host: Android.Speech.Tts.TextToSpeech (nothing is spoken: the device prints it).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Speech.Tts
{
	public enum QueueMode
	{
		Flush = 0,
		Add = 1,
	}

	public enum OperationResult
	{
		Error = -1,
		Success = 0,
	}

	public class TextToSpeech : Java.Lang.Object
	{
		public interface IOnInitListener
		{
			void OnInit(OperationResult status);
		}

		public TextToSpeech(Context context, IOnInitListener listener)
		{
			Context = context;
			// This stub always reports success, posted to the main thread, whether or not any
			// engine exists.
			if (listener != null)
				Android.App.Application.PostToMainThread(() => listener.OnInit(OperationResult.Success));
		}

		/// <summary>Raised for every utterance, with its text (an empty text is a pause).</summary>
		public static event EventHandler<string> Spoken;

		public Context Context { get; private set; }

		public Java.Util.Locale Language { get; private set; } = Java.Util.Locale.Default;

		/// <summary>
		/// Returns nothing and accepts any locale; Android's SetLanguage returns whether the
		/// language is available.
		/// </summary>
		public void SetLanguage(Java.Util.Locale locale) { Language = locale; }

		public OperationResult Speak(string text, QueueMode queueMode, Bundle parameters, string utteranceId)
		{
			Spoken?.Invoke(this, text);
			return OperationResult.Success;
		}

		[Obsolete("deprecated")]
		public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> parameters)
		{
			Spoken?.Invoke(this, text);
			return OperationResult.Success;
		}

		public OperationResult PlaySilentUtterance(long durationInMs, QueueMode queueMode, string utteranceId)
		{
			Spoken?.Invoke(this, "");
			return OperationResult.Success;
		}

		[Obsolete("deprecated")]
		public OperationResult PlaySilence(long durationInMs, QueueMode queueMode, IDictionary<string, string> parameters)
		{
			Spoken?.Invoke(this, "");
			return OperationResult.Success;
		}

		public OperationResult Stop() { return OperationResult.Success; }

		public void Shutdown() { }
	}
}
