namespace IrasBasic
{
	/// <summary>
	/// Tags of the requests sent to the box with ExecuteCommand (as "modify:&lt;tag&gt;").
	/// </summary>
	internal enum RequestTag
	{
		RequestRestartBMZ
	}
}
