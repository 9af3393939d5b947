/*
 * Declares a disposable text-to-speech service: Init, a Speak call with optional queuing, locale,
 * pitch, rate and volume, and a list of the installed locales.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;



using Plugin.TextToSpeech;
using Plugin.TextToSpeech.Abstractions;

namespace Refractored.Xam.TTS.Abstractions
{ 
    public interface ITextToSpeech : IDisposable
    {
        void Init();
        void Speak(string text, bool queue = false, CrossLocale? crossLocale = default(CrossLocale?), float? pitch = default(float?), float? speakRate = default(float?), float? volume = default(float?));
        IEnumerable<CrossLocale> GetInstalledLanguages();
    }
}
