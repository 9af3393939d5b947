/*
 * Android activity that shows the note editor for one event of a project. It reads the project's
 * box identifier, display number, event time and event address from the intent extras, and uses an
 * empty project when the identifier matches none. It then hosts an A.NoteEditPage inside a
 * NavigationPage. The page receives this activity as its INotificationEditLauncher, so a call to
 * CloseNotificationEdit finishes the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Preferences;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.OS;
using Android.Util;
using IrasBasic.Api;
using IrasBasic.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace IrasBasic.Activitys
{

    
	[Activity (Label = "Projecteinstellungen")]			
	public class NoteEditActivity : FormsApplicationActivity, INotificationEditLauncher
	{				

		public NoteEditActivity()
		{

		}	

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Bundle extras = Intent.Extras;

			/** Hinweistext **/
			IrasProject irasProject = null;
			string sProjectName = extras.GetString(Application.Context.Resources.GetString(Resource.String.general_key_irasproject));
			irasProject = A.ProjectStore.Instance.ProjectByBoxIdentifier (sProjectName);
			if (irasProject == null)
			{
				irasProject = IrasProject.EmptyProject;
			}			

			// Every extra key is read from a string resource, so the sender must store its values
			// under the same resource keys. GetInt and GetLong return 0 when a key is absent.
			int display_nr = extras.GetInt(Application.Context.Resources.GetString(Resource.String.notifier_event_key_diplay_nr));
			long event_time = extras.GetLong (Application.Context.Resources.GetString(Resource.String.notifier_event_key_event_time));
			int event_addr = extras.GetInt (Application.Context.Resources.GetString(Resource.String.notifier_event_key_event_addr));
			string event_text = extras.GetString (Application.Context.Resources.GetString(Resource.String.notifier_event_key_event_text));

			Page page = new NavigationPage(new A.NoteEditPage(this, display_nr, event_time, event_addr, irasProject));					

			LoadApplication (new XamarinFormsApp(page));				
		}		
				
		public void CloseNotificationEdit()
		{
			Finish();
		}
	}
}
