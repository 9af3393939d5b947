namespace IrasBasic.BackgroundService
{
	/// <summary>
	/// Which part of the app started the process.
	/// </summary>
	public enum TheMainApp
	{
		BackgroundService
	}

	/// <summary>
	/// Process-wide state of the background service.
	/// </summary>
	public static class AppMainVars
	{
		/// <summary>
		/// Set by the background service when it starts.
		/// </summary>
		public static TheMainApp TheMainApp { get; set; }

		/// <summary>
		/// Pause in ms between two passes of the polling loop. Each pass lets the project manager
		/// poll the projects whose interval (counted in seconds) has run out.
		/// </summary>
		public static int BackgroundServicePulse = 1000;
	}

	/// <summary>
	/// Limits of the background service.
	/// </summary>
	public static class EnableInsights
	{
		/// <summary>
		/// Idle time in ms (no project needs polling, app not in the foreground) after which the
		/// background service stops itself.
		/// </summary>
		public const long BACKGROUND_TIMEROUT_MS = 300000;
	}
}
