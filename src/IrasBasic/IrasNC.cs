namespace IrasBasic
{
	/// <summary>
	/// Shared operations of the network layer.
	/// </summary>
	internal static class IrasNC
	{
		internal static class CommonOps
		{
			/// <summary>
			/// Writes a debug message to the app log.
			/// </summary>
			internal static void ShowDebug(string message)
			{
				Logger.Write(A.LogChannel.Debug, message);
			}
		}
	}
}
