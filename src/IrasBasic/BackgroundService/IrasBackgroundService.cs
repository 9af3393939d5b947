/*
 * Runs the app's polling loop as an Android service that stays in the foreground behind a
 * persistent notification. OnStartCommand may be called many times, but the static
 * _serviceIsRunning flag lets only the first call register the error handlers and start doPolling
 * on a background task. The loop polls all projects every pulse and stops the service after a set
 * idle time while the app is in the background and no project needs polling. Unhandled exceptions
 * and loop failures go to errorHandling, which reports them and opens an e-mail chooser.
 */
using System;
using System.Linq;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using IrasBasic.Utility;
using Plugin.TextToSpeech;
using Xamarin;
using Android.Media;
using Android.Graphics;
using Android.Support.V4.App;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using Newtonsoft.Json;
using System.Diagnostics;
using IrasBasic.Activitys;
using System.Runtime.CompilerServices;
using ZenteRen;
using A;

namespace IrasBasic.BackgroundService
{
    [Service]
    [IntentFilter(new String[] { "sylelia.iras.basic.service" })]
    public class IrasBackgroundService : Service, IIrasApiNewEventsReceivedConsumer
    {
        // Set anew on each OnBind.
        IBinder binder;

        private Task _pollingTask;
        // Static, so it outlives any single service instance; it gates the start-up block and
        // keeps the loop running. It is cleared by the idle timeout, by a loop exception and by
        // OnDestroy.
        private static Boolean _serviceIsRunning = false;
        private static Boolean _insightsInitialized = false;
        // Application context captured in OnStartCommand; errorHandling starts its chooser from
        // it, and it stays null before the first start.
        private static Android.Content.Context _serviceContext = null;

		/// <summary>
		/// Gets the application context of the running service.
		/// </summary>
		/// <value>The service context.</value>
		public static Context ServiceContext { get { return _serviceContext; } }

		#region IniStuff

		// Sets up Insights from the main activity context if there is one, else from the service
		// context. _insightsInitialized becomes true only on the activity path, so only that path stops later
		// calls from setting it up again.
		public static void InitInsights ()
		{
			if (!_insightsInitialized)
			{
				if (MainActivity.Instance != null)
				{
					Xamarin.Insights.Initialize ("YOUR_INSIGHTS_API_KEY", MainActivity.Instance.ApplicationContext, false);
					_insightsInitialized = true;
				}
				else if (IrasBackgroundService.ServiceContext != null)
				{
					Xamarin.Insights.Initialize ("YOUR_INSIGHTS_API_KEY", IrasBackgroundService.ServiceContext, false);
					_insightsInitialized = false;
				}
			}
		}
			
		#endregion

		// InitInsights runs before _serviceContext is assigned, so on the very first start without
		// a main activity neither of its branches initializes anything.
		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			Console.WriteLine ("BackgroundServiceGotCalled OnStartCommand");
			InitInsights ();
			Console.WriteLine ("OnStartCommand Notifications.DeleteOldNotifaction_S");
			IrasBasicApp.DeleteOldNotifications ();
			Console.WriteLine ("OnStartCommand Ini");
			_serviceContext = this.ApplicationContext.ApplicationContext;
			Console.WriteLine ("OnStartCommand _serviceIsRunning");

			// Start-up work, including handler registration, happens once per run of the loop;
			// later start requests skip it.
			if (!_serviceIsRunning)
			{
				Console.WriteLine ("OnStartCommand AppMainVars.TheMainApp = ...");
				Insights.Report (new System.Exception ("BackgroundSrvice Started"), Xamarin.Insights.Severity.Critical);
				AppMainVars.TheMainApp = TheMainApp.BackgroundService;
				AndroidEnvironment.UnhandledExceptionRaiser += android_UnhandledExceptionRaiser;
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

				StartForegroundNotification ();

				// The flag is set before the task starts, so doPolling does not find it false and
				// exit at once.
				_serviceIsRunning = true;

                MyRegistrationService.Register(this);

                _pollingTask = Task.Factory.StartNew(doPolling);

                ProjectStore.Instance.IsPolling=true;

				// True when any project is not the selected one; the start message is shown only
				// when every project is the selected one. Each project's forced logout is reset
				// either way.
				bool otherProjectFound = false;

				foreach (IrasProject p in ProjectStore.Instance.GetProjects()) {

					if (p != ProjectStore.Instance.SelectedProject)
						otherProjectFound = true;

					p.Api.ResetForcedLogout ();
				}

				Console.WriteLine ("OnStartCommand ShowNotification");

				if (!otherProjectFound) {
					IrasBasicApp.GetInstance().ShowNotification (this.ApplicationContext.ApplicationContext, Txt.Get (Text.AppTitle), Txt.Get (Text.ServiceStartedMessage), false, 314159, IrasBasicApp.NotificationIcon (), null, null,false,false);
				}
			}

          // Sticky asks Android to recreate the service after it kills it, calling OnStartCommand
          // again.
          return StartCommandResult.Sticky;
        }

        // Returns true only when Play Services reports Success; both error branches return false,
        // whether or not the user could resolve the error.
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    return false;
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

		// Both unhandled exception hooks pass the exception to errorHandling with the name of
		// their source.
		void CurrentDomain_UnhandledException (object sender, System.UnhandledExceptionEventArgs e)
		{
			errorHandling ((System.Exception)e.ExceptionObject, "CurrentDomain_UnhandledException");
		}

		void android_UnhandledExceptionRaiser (object sender, Android.Runtime.RaiseThrowableEventArgs e)
		{
			errorHandling (e.Exception, "android_UnhandledExceptionRaiser");
		}

		private void doPolling()
        {
            System.Threading.Thread.CurrentThread.Name = "BackgroundServiceTask";
            try
            {
	            // Measures how long the idle condition below has held without a break.
	            var sw = new Stopwatch();
	            sw.Start();
	            
                // Each pass restarts the idle stopwatch while the app is in the foreground or any
                // project polls always or needs polling. After BACKGROUND_TIMEROUT_MS with none of
                // these, it clears the flag, cancels the notifications and stops the service.
                while (_serviceIsRunning)
                {

                	if (!IrasBasic.Database.IsForeground && ProjectStore.Instance.GetProjects().Count (p =>p.UserSettings.AllwaysPolling|| p.NeedsPolling ()) == 0)
		                {
			                if (sw.ElapsedMilliseconds > EnableInsights.BACKGROUND_TIMEROUT_MS)
			                {			                
				                _serviceIsRunning = false;

				                var notificationManager = (NotificationManager) ApplicationContext.GetSystemService(Android.Content.Context.NotificationService);
				                notificationManager.Cancel(1);
				                notificationManager.CancelAll();
				                StopSelf();
			                }
		                }
		                else
			                sw.Restart();
					
                    // Projects are polled on every pass, including the pass on which the service
                    // stops itself.
                    ProjectStore.Instance.PollProjects ();
                    try
                    {
                        // Pause between passes; any exception thrown while sleeping is ignored and
                        // the loop carries on.
                        Thread.Sleep(AppMainVars.BackgroundServicePulse);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // Polling has ended: the next start request starts it again.
                _serviceIsRunning = false;
                // The failure is reported and offered as an e-mail through errorHandling.
                errorHandling(e, "BackgroundService.doPolling");
            }

        }

		// Builds an e-mail intent holding the message, the source, the stack traces, the time and
		// the app version, then opens a chooser.
		private void errorHandling(Exception e, string from)
		{
		    Intent emailIntent = new Intent(Intent.ActionSend);
		    // Reported to Insights before the e-mail intent is filled.
		    Insights.Report(e, Xamarin.Insights.Severity.Critical);
            const string emailAddress = "";

		    emailIntent.PutExtra(Intent.ExtraEmail, new string[] { emailAddress });

		    emailIntent.PutExtra(Intent.ExtraSubject, "Error in "+e.Message + ": Android IRAS BASIC");
		    
            string textStackTrace = String.Empty;
            // Message, source name and stack trace, each on its own line; only the first inner
            // exception is added.
            textStackTrace = e.Message+"   " + System.Environment.NewLine + from + "   " + System.Environment.NewLine + e.StackTrace;
		    if (e.InnerException != null)
		    {
		        textStackTrace = textStackTrace + "inner:   " + System.Environment.NewLine;
                textStackTrace = textStackTrace + e.InnerException.Message + "   " + System.Environment.NewLine + e.InnerException.StackTrace;
		    }
            
		    emailIntent.PutExtra(Intent.ExtraText,
		        (System.DateTime.Now + "  " + System.Environment.NewLine
		         + this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName + "   " + System.Environment.NewLine) + textStackTrace);

            emailIntent.SetType("plain/text");
		    // NewTask is needed because the chooser is started from a non-activity context.
		    emailIntent.AddFlags(ActivityFlags.NewTask);
            Intent d = Intent.CreateChooser(emailIntent, Txt.Get (Text.SendErrorReport));
            d.AddFlags(ActivityFlags.NewTask);
			ServiceContext.StartActivity (d);
		}
	
		private void StartForegroundNotification ()
		{
			Android.Support.V4.App.NotificationCompat.Builder builder = new Android.Support.V4.App.NotificationCompat.Builder (this);

			// Sets the global text language before any notification text is read: German for a
			// German system locale, English for every other locale.
			string language = Android.Content.Res.Resources.System.Configuration.Locale.Language.ToLower ();

			if (language == "de") {
				Txt.CurrentLanguage = "de";
			} else {
				Txt.CurrentLanguage = "en";
			}

			// UpdateCurrent replaces the extras of an existing pending intent with those of the
			// new open intent.
			PendingIntent pendingIntentNewIras = PendingIntent.GetActivity(this.ApplicationContext.ApplicationContext, 0, IrasBasicApp.GetInstance().CreateOpenIntent (this.ApplicationContext.ApplicationContext, null), PendingIntentFlags.UpdateCurrent);

			// SetOngoing keeps the notification from being swiped away while the service runs.
			builder
				.SetOngoing(true)
					.SetSmallIcon(IrasBasicApp.NotificationIcon ())
					.SetTicker(Txt.Get(Text.ServiceTicker))
					.SetContentTitle(Txt.Get(Text.ServiceTitle))
					.SetContentText(Txt.Get(Text.ServiceText))
					.SetContentIntent(pendingIntentNewIras);
			
			Notification notification = builder.Build();

			// Puts the service in the foreground under the persistent notification id.
			StartForeground((int)NotificationTypes.NotificationIdPersistent, notification);
		}

        // Clearing the flag ends the loop after its current pass and lets the next start request
        // run the start-up block again.
        public override void OnDestroy()
        {
            base.OnDestroy();
            _serviceIsRunning = false;
            Console.WriteLine("{0}", "Service stopping");
        }

        // Each bind gets a new binder holding this service.
        public override IBinder OnBind(Intent intent)
        {
            binder = new StubIrasBackgroundBinder(this);
            return binder;
        }

        // Calls made through the interface reach this empty explicit implementation, not the
        // public method below.
        void IIrasApiNewEventsReceivedConsumer.NewEventsReceived(EventUpdateEventArgs e)
        {
        }

        // Reached only when called on the class type; it always throws.
        public void NewEventsReceived(EventUpdateEventArgs e)
        {
            throw new Java.Lang.AbstractMethodError();
        }
    }

    /// <summary>
    /// Gives bound clients direct access to the service instance through GetService.
    /// </summary>
    internal sealed class StubIrasBackgroundBinder : Binder
    {
        private IrasBackgroundService service;

        public StubIrasBackgroundBinder(IrasBackgroundService service)
        {
            this.service = service;
        }

        public IrasBackgroundService GetService()
        {
            return service;
        }
    }
}
