namespace IrasBasic.Api
{
	/// <summary>
	/// Formats shared by the box requests.
	/// </summary>
	internal static class IrasHelper
	{
		/// <summary>
		/// Time stamps of an export filter: the RFC 1123 ("GMT") pattern, culture-invariant,
		/// e.g. "Thu, 01 Jan 2009 00:00:00 GMT".
		/// </summary>
		internal const string GmtTimeFormat = "r";
	}
}
