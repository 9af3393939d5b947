// Stand-in for the Android host: Android.Provider.Settings.
using System.Collections.Generic;
using Android.Content;

namespace Android.Provider
{
	public static class Settings
	{
		/// <summary>The device's settings by name (the device sets them).</summary>
		public static class System
		{
			public static readonly Dictionary<string, string> Values = new Dictionary<string, string>
			{
				{ Secure.AndroidId, "0123456789abcdef" },
			};

			public static string GetString(ContentResolver resolver, string name)
			{
				lock (Values)
					return Values.TryGetValue(name, out string value) ? value : null;
			}
		}

		public static class Secure
		{
			public const string AndroidId = "android_id";

			public static string GetString(ContentResolver resolver, string name) { return System.GetString(resolver, name); }
		}
	}
}
