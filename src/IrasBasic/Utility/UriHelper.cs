using System;

namespace IrasBasic.Utility
{
	/// <summary>
	/// Checks and normalises addresses before they are handed to a download.
	/// </summary>
	internal static class UriHelper
	{
		/// <summary>
		/// Returns the address as an absolute, escaped URI string; throws UriFormatException for
		/// an address that is not absolute.
		/// </summary>
		internal static string Create(string url)
		{
			return new Uri(url, UriKind.Absolute).AbsoluteUri;
		}
	}
}
