namespace IrasBasic
{
	/// <summary>
	/// App-wide names the push (GCM) services import statically.
	/// </summary>
	internal static class EFlowApp
	{
		/// <summary>
		/// Kind of a log entry; passed to Logger.Write as its channel.
		/// </summary>
		internal enum EType
		{
			Information
		}
	}

	/// <summary>
	/// Keys shared by the push services.
	/// </summary>
	internal static class PushMessageKeys
	{
		/// <summary>
		/// Key of the push message entry that names the project (its box identifier).
		/// </summary>
		internal const string TKMNachricht = "nachricht";
	}
}
