namespace IrasBasic
{
	/// <summary>
	/// Timeouts of the ServerBox requests, in milliseconds.
	/// </summary>
	public static class AppTimeouts
	{
		/// <summary>Plain requests: login, logout, overview, history, key presses.</summary>
		public const int REQUEST_TIMEOUT = 10000;
		/// <summary>Requests whose answer the box has to collect first: details, revision data, commands.</summary>
		public const int INLETRESPONSE_TIMEOUT = 15000;
		/// <summary>Revision start, stop and continue.</summary>
		public const int REVISION_TIMEOUT = 20000;
		/// <summary>Revision overview and object notes.</summary>
		public const int REV_REQUESTTIMEOUT = 20000;
	}
}
