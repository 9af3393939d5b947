// Stand-in for Xamarin.Insights (no registry serves it): reports go to standard error instead of the Insights service.
using System;

namespace Xamarin
{
	public static class Insights
	{
		public enum Severity
		{
			Warning,
			Error,
			Critical,
		}

		public static string ApiKey { get; private set; }

		public static bool IsInitialized { get; private set; }

		public static void Initialize(string apiKey, global::Android.Content.Context appContext, bool blockOnStartupCrashes = true)
		{
			ApiKey = apiKey;
			IsInitialized = true;
		}

		public static void Report(Exception exception, Severity warningLevel = Severity.Warning)
		{
			Console.Error.WriteLine("Insights " + warningLevel + ": " + exception);
		}
	}
}
