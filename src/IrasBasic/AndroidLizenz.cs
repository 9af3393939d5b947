namespace IrasBasic
{
	/// <summary>
	/// Identity of the installed app variant.
	/// </summary>
	public sealed class AndroidLizenz
	{
		private static readonly AndroidLizenz defaultLizenz = new AndroidLizenz();

		public static AndroidLizenz Default
		{
			get { return defaultLizenz; }
		}

		/// <summary>
		/// The app's package name.
		/// </summary>
		public string AppName
		{
			get { return Android.App.Application.Context.PackageName; }
		}
	}
}
