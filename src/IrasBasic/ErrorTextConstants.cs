namespace IrasBasic
{
	/// <summary>
	/// Error texts passed with ServerBoxErrorArgs.
	/// </summary>
	public static class ErrorTextConstants
	{
		public const string NONE = "";
		public const string UNKNOWN = "unknown error";
	}
}
