// Stand-in for the Plugin.TextToSpeech library (no registry serves it): speaks through Android's TextToSpeech.
using System;
using System.Collections.Generic;
using Plugin.TextToSpeech.Abstractions;

namespace Plugin.TextToSpeech.Abstractions
{
	public struct CrossLocale
	{
		public string Language { get; set; }
		public string Country { get; set; }
		public string DisplayName { get; set; }
	}
}

namespace Plugin.TextToSpeech
{
	public static class CrossTextToSpeech
	{
		static readonly Lazy<TextToSpeechImplementation> implementation = new Lazy<TextToSpeechImplementation>(() => new TextToSpeechImplementation());

		public static TextToSpeechImplementation Current { get { return implementation.Value; } }
	}

	public class TextToSpeechImplementation : IDisposable
	{
		global::Android.Speech.Tts.TextToSpeech engine;

		public void Init()
		{
			if (engine == null)
				engine = new global::Android.Speech.Tts.TextToSpeech(global::Android.App.Application.Context, null);
		}

		/// <summary>
		/// Pitch, rate and volume are ignored here, while the plugin applies them to the engine.
		/// </summary>
		public void Speak(string text, bool queue = false, CrossLocale? crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null)
		{
			Init();
			if (crossLocale.HasValue)
				engine.SetLanguage(new Java.Util.Locale(crossLocale.Value.Language, crossLocale.Value.Country));
			engine.Speak(text, queue ? global::Android.Speech.Tts.QueueMode.Add : global::Android.Speech.Tts.QueueMode.Flush, null, null);
		}

		public IEnumerable<CrossLocale> GetInstalledLanguages()
		{
			var locale = Java.Util.Locale.Default;
			// Lists only the process's default locale; the plugin lists the engine's available
			// locales.
			return new[] { new CrossLocale { Language = locale.Language, Country = locale.Country, DisplayName = locale.ToString() } };
		}

		public void Dispose()
		{
			engine?.Shutdown();
			engine = null;
		}
	}
}
