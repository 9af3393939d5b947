// Stand-in for the Android host: Android.OS.Environment; every folder lies inside the device's data folder.
using System.IO;

namespace Android.OS
{
	public static class Environment
	{
		public const string MediaMounted = "mounted";

		static string deviceFolder = Path.Combine(Path.GetTempPath(), "android-device");

		/// <summary>The device's data folder (the device sets it from --data); internal storage and the
		/// external storage are folders inside it.</summary>
		public static string DeviceFolder
		{
			get { return deviceFolder; }
			set { deviceFolder = value; }
		}

		static Java.IO.File Folder(string name)
		{
			var file = new Java.IO.File(Path.Combine(deviceFolder, name));
			file.Mkdirs();
			return file;
		}

		public static Java.IO.File DataDirectory { get { return Folder("data"); } }

		/// <summary>The external storage, with its standard Download folder, as a phone has it.</summary>
		public static Java.IO.File ExternalStorageDirectory { get { Folder(Path.Combine("sdcard", DirectoryDownloads)); return Folder("sdcard"); } }

		public static string ExternalStorageState { get { return MediaMounted; } }

		public static string DirectoryDownloads { get { return "Download"; } }
		public static string DirectoryDocuments { get { return "Documents"; } }

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return Folder(Path.Combine("sdcard", type));
		}
	}
}
