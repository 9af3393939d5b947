// Stand-in for the Android host: Android.Content.PM (package manager, manifest enums).
using System;

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
		User = 2,
		Behind = 3,
		Sensor = 4,
		Nosensor = 5,
		SensorLandscape = 6,
		SensorPortrait = 7,
	}

	[Flags]
	public enum ConfigChanges
	{
		Mcc = 1,
		Mnc = 2,
		Locale = 4,
		Touchscreen = 8,
		Keyboard = 16,
		KeyboardHidden = 32,
		Navigation = 64,
		Orientation = 128,
		ScreenLayout = 256,
		UiMode = 512,
		ScreenSize = 1024,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
		MetaData = 128,
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName;
		public string VersionName;
		public int VersionCode;
	}

	public class PackageManager : Java.Lang.Object
	{
		/// <summary>The app's version as the manifest gives it (the device sets it).</summary>
		public static string AppVersionName { get; set; } = "1.0";
		public static int AppVersionCode { get; set; } = 1;

		/// <summary>
		/// Ignores flags and knows only the app's own package, so no activities or metadata come
		/// back and every other package throws.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != Context.AppPackageName)
				throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = packageName, VersionName = AppVersionName, VersionCode = AppVersionCode };
		}

		public class NameNotFoundException : Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}
	}
}
