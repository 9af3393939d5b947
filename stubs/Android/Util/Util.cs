// Stand-in for the Android host: Android.Util (logcat, display metrics).
using System;

namespace Android.Util
{
	public enum LogPriority
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
		Assert = 7,
	}

	/// <summary>Logcat: each line goes to standard error as "D/tag: message".</summary>
	public static class Log
	{
		static int Write(LogPriority priority, string tag, string message)
		{
			Console.Error.WriteLine(priority.ToString().Substring(0, 1) + "/" + tag + ": " + message);
			// Always returns 0 in this stub, while Android returns the number of bytes written.
			return 0;
		}

		static string Format(string format, object[] args) { return args == null || args.Length == 0 ? format : string.Format(format, args); }

		public static int Debug(string tag, string msg) { return Write(LogPriority.Debug, tag, msg); }
		public static int Debug(string tag, string format, params object[] args) { return Write(LogPriority.Debug, tag, Format(format, args)); }
		public static int Info(string tag, string msg) { return Write(LogPriority.Info, tag, msg); }
		public static int Info(string tag, string format, params object[] args) { return Write(LogPriority.Info, tag, Format(format, args)); }
		public static int Warn(string tag, string msg) { return Write(LogPriority.Warn, tag, msg); }
		public static int Warn(string tag, string format, params object[] args) { return Write(LogPriority.Warn, tag, Format(format, args)); }
		public static int Error(string tag, string msg) { return Write(LogPriority.Error, tag, msg); }
		public static int Error(string tag, string format, params object[] args) { return Write(LogPriority.Error, tag, Format(format, args)); }
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// Fixed values in this stub; a new Android DisplayMetrics holds zeros until it is filled
		/// from a display.
		/// </summary>
		public int WidthPixels = 1280;
		public int HeightPixels = 800;
		public float Density = 1.5f;
		public float ScaledDensity = 1.5f;
		public int DensityDpi = 240;
	}
}

namespace Android.Util
{
	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5,
	}
}
