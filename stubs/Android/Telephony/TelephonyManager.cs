// Stand-in for the Android host: Android.Telephony (the app only imports the namespace).
namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
	}
}
