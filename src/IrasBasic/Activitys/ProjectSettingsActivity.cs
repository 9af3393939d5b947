/*
 * Android activity for one project's settings. It finds the project by the box identifier in the
 * intent extras and hosts an A.ProjectSettingsPage inside a NavigationPage. As the page's
 * ISettingsLauncher, it opens the project's server in a browser and finishes itself when the page
 * closes the settings.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using NoRA.View;
using NoRA.Controller;
using NoRA.Model;
using IrasBasic.IrasBasicCommon.ServerBox;
using System;
using System.Diagnostics;
using Android.Content;
using IrasBasic.Forms;
using Xamarin.Forms;
using AppLauncherLib;
using Android.Net;
using Application = Android.App.Application;

namespace IrasBasic.Activitys
{
	[Activity (Label = "Projecteinstellungen")]			
	public class ProjectSettingsActivity : FormsApplicationActivity, ISettingsLauncher
	{				

		public ProjectSettingsActivity()
		{
				
		}		

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Bundle extras = Intent.Extras;
			IrasProject irasProject = A.ProjectStore.Instance.ProjectByBoxIdentifier (extras.GetString (Application.Context.Resources.GetString(Resource.String.general_key_irasproject)));				

			Page page = new NavigationPage(new A.ProjectSettingsPage(this, irasProject));				
			LoadApplication (new XamarinFormsApp(page));		
		}		

		public void OpenProjectInBrowser (IrasProjectUserSettings _settings)
		{
			Intent serverWeb;
			// The scheme is chosen from IsHttpsEnabled and put in front of ServerUrl, so ServerUrl
			// has to hold the host and optional port without a scheme.
			if (_settings.IsHttpsEnabled) {
				serverWeb = new Intent (Intent.ActionView, Android.Net.Uri.Parse("https://" + _settings.ServerUrl));
			} else {
				serverWeb = new Intent (Intent.ActionView, Android.Net.Uri.Parse("http://" + _settings.ServerUrl));
			}
			StartActivity (serverWeb);
		}

		public void CloseProjectSettings()
		{
			Finish();
		}
	}
}
