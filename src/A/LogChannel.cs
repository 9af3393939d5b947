namespace A
{
	/// <summary>
	/// Channel of a log line for Logger.Write; most callers cast the channel from a number.
	/// </summary>
	internal enum LogChannel
	{
		Debug,
		Error,
		Info,
		j,
		MB
	}
}
