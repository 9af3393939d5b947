namespace IrasBasic
{
	/// <summary>
	/// Fixed parts of the addresses the app builds or checks.
	/// </summary>
	internal static class IrasParams
	{
		/// <summary>
		/// Scheme prefix of a secure address; exports are downloaded only from such addresses.
		/// </summary>
		internal const string PROTOCOL_HTTPS = "https://";
	}
}
