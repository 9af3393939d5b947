// Stand-in for the Android host: Android.Database (the app only imports the namespace).
namespace Android.Database
{
	public interface ICursor
	{
	}
}
