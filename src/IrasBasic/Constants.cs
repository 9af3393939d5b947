namespace IrasBasic
{
	/// <summary>
	/// Fixed keys and values of the ServerBox protocol: licence object keys and values, media
	/// suffixes, the platform suffixes of the push registration and the default FBF board.
	/// </summary>
	public static class Constants
	{
		#region licences (ObjektLizenzen keys and values)
		/// <summary>Licence object of the login answer; the same key the NoRA tab reads.</summary>
		public const string LIZENZOBJEKT = "license";
		public const string XREVISION = "revision";
		public const string XRIGHTS = "rights";
		public const string XOBJECTNOTE = "objectnote";
		public const string STATUS = "status";
		public const string XALLOWED = "allowed";
		public const string XERROR = "error";
		#endregion

		#region general
		public const string XEMPTY = "";
		/// <summary>Description of the export option every export list starts with.</summary>
		public const string XDEFAULT = "default";
		/// <summary>Highest API version the app speaks; a higher version of the box is capped.</summary>
		public const string XAPI_VERSIONMAX = "15";
		/// <summary>App name of the BMZ variant (compared with AndroidLizenz.Default.AppName).</summary>
		public const string XBMZAPP = "bmzapp";
		#endregion

		#region media
		public const string XJPG = ".jpg";
		public const string XPDF = ".pdf";
		/// <summary>
		/// Returned instead of a media URL when an event has no media; the media consumers
		/// (AlarmListModel) compare the URL with this same hidden string.
		/// </summary>
		public static readonly string XNOIMG = A.HI.C(14613);
		#endregion

		#region push registration: suffix after the platform number
		// One digit: 0 = all events, 1 = fire only, 2 = coming only, 3 = fire and coming only.
		public const string XXANDORDOES = "0";
		public const string XIOS = "1";
		public const string XANDROID = "2";
		public const string XANDORDOF = "3";
		#endregion

		/// <summary>
		/// Board configuration used when the login answer has no "board-cfg": no buttons of its
		/// own, so every cell shows the built-in layout of the FBF screen.
		/// </summary>
		public const string XBMZDEFBOARDCFG = "{\"active\":1,\"name\":\"\",\"FBFFunctionComServer\":1,\"buttons\":[]}";
	}
}
