// Stand-in for the Android host: Java.IO.File, a path on the device's file system.
using System.IO;
using System.Linq;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string path;

		public File(string path) { this.path = path; }
		public File(string parent, string child) { path = System.IO.Path.Combine(parent, child); }
		public File(File parent, string child) { path = System.IO.Path.Combine(parent.Path, child); }

		public string Path { get { return path; } }
		/// <summary>
		/// GetFullPath also resolves "." and ".." segments, which Java's getAbsolutePath keeps.
		/// </summary>
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(path); } }
		public string Name { get { return System.IO.Path.GetFileName(path); } }
		public string Parent { get { return System.IO.Path.GetDirectoryName(path); } }
		public bool IsDirectory { get { return Directory.Exists(path); } }
		public bool IsFile { get { return System.IO.File.Exists(path); } }

		public bool Exists() { return Directory.Exists(path) || System.IO.File.Exists(path); }

		public long Length() { return System.IO.File.Exists(path) ? new FileInfo(path).Length : 0; }

		public bool Mkdirs()
		{
			if (Directory.Exists(path))
				return false;
			Directory.CreateDirectory(path);
			return true;
		}

		public bool Delete()
		{
			if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); return true; }
			if (Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any()) { Directory.Delete(path); return true; }
			return false;
		}

		public File[] ListFiles()
		{
			if (!Directory.Exists(path))
				return null;
			return Directory.EnumerateFileSystemEntries(path).Select(p => new File(p)).ToArray();
		}

		public override string ToString() { return path; }
	}
}
