using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using A;

namespace IrasBasic.Activitys
{
	/// <summary>
	/// Hosts the filter form for the selected project's box history. The alarm screen starts it
	/// for a result (request code 100) and reloads the history when the form is closed with OK.
	/// </summary>
	[Activity (Label = "FilterSettingsActivity")]
	public class FilterSettingsActivity : FormsApplicationActivity, IFilterLauncher
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			LoadApplication (new XamarinFormsApp (new FilterLayoutPage (this, ProjectStore.Instance.SelectedProject.HistorySettings)));
		}

		/// <summary>
		/// The form has already written the values into the filter when OK was pressed.
		/// </summary>
		public void CloseForm (bool _OKClicked)
		{
			SetResult (_OKClicked ? Result.Ok : Result.Canceled);
			Finish ();
		}
	}
}
