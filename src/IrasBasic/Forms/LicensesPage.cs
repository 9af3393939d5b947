using Xamarin.Forms;

namespace IrasBasic.Forms
{
	/// <summary>
	/// Lists the open source libraries built into the app and the licence each is used under.
	/// </summary>
	public class LicensesPage : ContentPage
	{
		static readonly string[][] Libraries =
		{
			new[] { "Xamarin.Forms", "MIT License" },
			new[] { "Json.NET (Newtonsoft.Json)", "MIT License" },
			new[] { "SQLite-net (sqlite-net-pcl)", "MIT License" },
			new[] { "ModernHttpClient", "MIT License" },
			new[] { "TextToSpeech Plugin (Xam.Plugins.TextToSpeech)", "MIT License" },
		};

		public LicensesPage()
		{
			Title = "Lizenzen";

			var list = new StackLayout { Padding = new Thickness(10) };
			foreach (var library in Libraries)
			{
				list.Children.Add(new Label { Text = library[0], FontAttributes = FontAttributes.Bold });
				list.Children.Add(new Label { Text = library[1] });
			}
			Content = new ScrollView { Content = list };
		}
	}
}
