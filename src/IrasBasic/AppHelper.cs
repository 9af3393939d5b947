namespace IrasBasic
{
	/// <summary>
	/// Values the screens pass to the project's Api.
	/// </summary>
	internal static class AppHelper
	{
		/// <summary>
		/// Revision id that names no single revision: poll id 0 is the current revision table
		/// (AlarmFragment switches back to it with 0 when it leaves the history).
		/// </summary>
		internal const int NoRevision = 0;
	}
}
