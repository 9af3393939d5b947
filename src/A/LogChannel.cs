namespace A
{
	/// <summary>
	/// Channel of a log line for Logger.W; most callers cast the channel from a number.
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
