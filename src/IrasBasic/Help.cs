using System.Collections.Generic;

namespace IrasBasic
{
	/// <summary>
	/// Small shared state and helpers of the ServerBox connection.
	/// </summary>
	public static class Help
	{
		/// <summary>
		/// Server URLs whose box answered a push registration without confirming that its push
		/// notifications are disabled.
		/// </summary>
		public static readonly List<string> ServerUrlsWithoutPushDisabled = new List<string>();

		private static int netErrorCounter;

		/// <summary>
		/// Name and version of the phone's operating system, e.g. "Android 9".
		/// </summary>
		public static string GetPlattformOs()
		{
			return "Android " + Android.OS.Build.VERSION.Release;
		}

		public static void SetNetErrorCounter(int value)
		{
			netErrorCounter = value;
		}
	}
}
