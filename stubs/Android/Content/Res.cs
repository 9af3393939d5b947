// Stand-in for the Android host: Android.Content.Res (resources, configuration).
using System;
using System.Collections.Generic;

namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
	}

	[Flags]
	public enum ScreenLayout
	{
		SizeUndefined = 0,
		SizeSmall = 1,
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
		SizeMask = 15,
	}

	public class Configuration : Java.Lang.Object
	{
		public Java.Util.Locale Locale = Java.Util.Locale.Default;
		public ScreenLayout ScreenLayout = ScreenLayout.SizeNormal;
		public Orientation Orientation = Orientation.Landscape;
	}

	public class Resources : Java.Lang.Object
	{
		static readonly Resources system = new Resources();

		/// <summary>The app's string resources by id (the device loads them from values/strings.xml).</summary>
		public static readonly Dictionary<int, string> Strings = new Dictionary<int, string>();

		public static Resources System { get { return system; } }

		public Configuration Configuration { get; set; } = new Configuration();

		public Android.Util.DisplayMetrics DisplayMetrics { get; set; } = new Android.Util.DisplayMetrics();

		public string GetString(int id)
		{
			lock (Strings)
				if (Strings.TryGetValue(id, out string value))
					return value;
			throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
		}

		public string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			return Format(GetString(id), formatArgs);
		}

		/// <summary>Fills a Java format string's %s / %d / %1$s places with the arguments.</summary>
		static string Format(string format, Java.Lang.Object[] args)
		{
			int next = 0;
			// Only %s, %d, %f and %% are replaced, with an optional n$, each by ToString, so width
			// and precision stay as text. A missing argument leaves its place as written, where
			// Java throws.
			return global::System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?([sdf%])", m =>
			{
				if (m.Groups[2].Value == "%")
					return "%";
				int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				return index < args.Length ? args[index]?.ToString() ?? "null" : m.Value;
			});
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}
	}
}
