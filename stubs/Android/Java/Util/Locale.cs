// Stand-in for the Android host: Java.Util.Locale.
using System.Globalization;

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		public Locale(string language) : this(language, "") { }

		public Locale(string language, string country)
		{
			Language = language ?? "";
			Country = country ?? "";
		}

		public string Language { get; private set; }
		public string Country { get; private set; }

		/// <summary>The device's locale: the current culture of the process (en_US for the invariant culture).</summary>
		public static Locale Default
		{
			get
			{
				var culture = CultureInfo.CurrentCulture;
				if (culture.Name.Length == 0)
					return new Locale("en", "US");
				string name = culture.Name;
				int dash = name.IndexOf('-');
				return new Locale(culture.TwoLetterISOLanguageName, dash < 0 ? "" : name.Substring(dash + 1));
			}
		}

		public override string ToString() { return Country.Length == 0 ? Language : Language + "_" + Country; }
	}
}
