// Stand-in for the Android host: Android.OS (build info, binders, storage statistics, power state).
using System;
using System.IO;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Base = 1,
		IceCreamSandwich = 14,
		Jellybean = 16,
		JellyBeanMr1 = 17,
		JellyBeanMr2 = 18,
		Kitkat = 19,
		Lollipop = 21,
		M = 23,
		N = 24,
		O = 26,
		P = 28,
		Q = 29,
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>The API level the stand-in reports.</summary>
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
			public static string Release { get; set; } = "9";
		}

		public static string Manufacturer { get; set; } = "stand-in";
		public static string Model { get; set; } = "stand-in";
	}

	public interface IBinder { }

	public class Binder : Java.Lang.Object, IBinder
	{
		public Binder() { }
	}

	/// <summary>File-system statistics of the folder holding the given path.</summary>
	public class StatFs : Java.Lang.Object
	{
		/// <summary>
		/// This block size is fixed, unlike Android's StatFs, which reports the file system's own;
		/// counts are bytes divided by it, so 10,000 bytes gives 2 blocks.
		/// </summary>
		const int Block = 4096;
		readonly DriveInfo drive;

		public StatFs(string path)
		{
			drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
		}

		public int BlockSize { get { return Block; } }
		public long BlockSizeLong { get { return Block; } }
		public int BlockCount { get { return (int)Math.Min(int.MaxValue, drive.TotalSize / Block); } }
		public long BlockCountLong { get { return drive.TotalSize / Block; } }
		public int AvailableBlocks { get { return (int)Math.Min(int.MaxValue, drive.AvailableFreeSpace / Block); } }
		public long AvailableBlocksLong { get { return drive.AvailableFreeSpace / Block; } }
	}

	public class PowerManager : Java.Lang.Object
	{
		public bool IsScreenOn { get; set; } = true;
		public bool IsInteractive { get { return IsScreenOn; } }
	}
}
