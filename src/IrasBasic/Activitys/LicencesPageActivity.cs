/*
 * Android activity that hosts the Xamarin.Forms licenses page. It wraps a LicensesPage in a
 * NavigationPage and loads that as the root of a forms application.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IrasBasic.Forms;
using IrasBasic.Utility;

namespace IrasBasic.Activitys
{
	[Activity (Label = "Lizenzen")]			
	public class LicencesPageActivity : FormsApplicationActivity {

		public LicencesPageActivity()
		{

		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Page page = new NavigationPage(new LicensesPage ());
			LoadApplication (new XamarinFormsApp(page));
		}
	}
}
