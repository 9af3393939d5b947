/*
 * Android activity that runs the NoRA display screen for one project. OnCreate looks up the
 * project by the box identifier passed in the intent extras and falls back to an empty project if
 * none is found. It then loads the page that CreateMainPage builds from that project's server box
 * API. The activity passes itself in as the INoraIras callback, so a call to CloseNora ends it.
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
using IrasBasic.Api;
using IrasBasic.Utility;
using Xamarin.Forms;
using NoRA;
using Application = Android.App.Application;

namespace IrasBasic.Activitys
{
	[Activity (Label = "NoraActivity")]			
	public class NoraActivity : FormsApplicationActivity, INoraIras	
	{
		private static Page page;
		private static IrasProject irasProject;

		public NoraActivity()
		{
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

            Bundle extras = Intent.Extras;	
			IrasProject irasProject = A.ProjectStore.Instance.ProjectByBoxIdentifier (extras.GetString (Application.Context.Resources.GetString(Resource.String.general_key_irasproject)));				
			if (irasProject == null)
			{
                irasProject = IrasProject.EmptyProject;
			}

			LoadApplication (new XamarinFormsApp(CreateMainPage(irasProject.Api, this)));								
		}

		public static Page CreateMainPage(ServerBoxApi serverBoxApi, INoraIras irasInterface) 
		{
            var bedienungSender = new BedienungSender(serverBoxApi);

            var noraModel = new PelneLiaModel(serverBoxApi);
            var noraController = new DisplayController(
                noraModel, bedienungSender, irasInterface);
            var noraViewModel = new MainViewModel(noraController, serverBoxApi);
            // The view model needs the controller when it is constructed, so the controller only
            // gets its view afterwards; this two-step wiring closes the loop between them.
            noraController.SetView(noraViewModel);
            // The model gets a NewEventsReceived call with no event arguments before the page is
            // created.
            noraModel.NewEventsReceived(null);
            Page mainPage = new MainPage(noraViewModel);

			return mainPage;
		}		

					
		public void CloseNora()
		{
			Finish();
		}
	}
}
