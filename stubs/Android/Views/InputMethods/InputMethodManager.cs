// Stand-in for the Android host: Android.Views.InputMethods (the soft keyboard, which the device does not show).
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2,
	}

	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>Whether the soft keyboard is up.</summary>
		public bool IsActive { get; private set; }

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			IsActive = true;
			return true;
		}

		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			bool wasShown = IsActive;
			IsActive = false;
			return wasShown;
		}
	}
}
