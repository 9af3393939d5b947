// Stand-in for the Android host: Android.Resource, the framework's own resource ids.
namespace Android
{
	public static class Resource
	{
		public static class Attribute
		{
			public const int AlertDialogIcon = 16843605;
		}

		public static class Style
		{
			public const int ThemeDeviceDefaultLightDarkActionBar = 16974143;
		}
	}
}
