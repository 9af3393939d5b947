// Stand-in for the Android host: Java.Nio.Channels (the app only imports the namespace).
namespace Java.Nio.Channels
{
	public abstract class FileChannel : Java.Lang.Object
	{
	}
}
