using System;
using System.Linq;
using System.Threading.Tasks;
using A;
using Android.App;
using Android.Content;
using Android.OS;
using IrasBasic.Activitys;
using IrasBasic.BackgroundService;
using Newtonsoft.Json.Linq;
using ServerBox;
using Xunit;
using ZenteRen;

namespace IrasBasic.Tests
{
	/// <summary>Push: the token GCM gives the app reaches the box; a push message becomes a notification that opens the project.</summary>
	public class PushTests
	{
		/// <summary>The system's part for the one service the app starts itself: MyRegistrationService gets the token.</summary>
		private static void NewToken(Action start)
		{
			string old = ProjectStore.Instance.PushToken;
			EventHandler<Intent> system = (sender, intent) =>
			{
				if (intent.Component?.Type == typeof(MyRegistrationService))
					new MyRegistrationService().OnStartCommand(intent, 0, 1);
			};
			Context.ServiceStartRequested += system;
			start();
			TestHost.WaitFor(() => ProjectStore.Instance.PushToken.Length > 0 && ProjectStore.Instance.PushToken != old);
			Context.ServiceStartRequested -= system;
		}

		/// <summary>The background service started as the phone starts it: it asks for the token.</summary>
		private static void StartService()
		{
			var service = new IrasBackgroundService();
			NewToken(() =>
			{
				service.OnCreate();
				service.OnStartCommand(new Intent(Application.Context, typeof(IrasBackgroundService)), 0, 1);
			});
			// Its poll loop ends after the first pass: the test polls the project itself.
			service.OnDestroy();

			// The service sets the phone's language.
			Txt.CurrentLanguage = Txt.CurrentLanguageEN;
		}

		/// <summary>The background service started as the phone starts it, then a project of a fresh store, logged in at the box.</summary>
		private static IrasProject StartAndConnect(Box box, int port)
		{
			TestHost.NewStore(true);
			StartService();
			var project = TestHost.Project(port);
			ProjectStore.Instance.AddProject(project);
			TestHost.Poll(project);
			TestHost.WaitFor(() => Tokens(box).Count > 0);
			return project;
		}

		private static JArray Tokens(Box box)
		{
			return (JArray)JObject.Parse(box.State())["pushTokens"];
		}

		[Fact]
		public Task TokenReachesTheBoxAgainWhenRenewedAndIsUnregisteredOnLogout()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox(out Box box);
				try
				{
					var project = StartAndConnect(box, http.Port);

					Assert.True(project.Connected);
					var token = Assert.Single(Tokens(box));
					Assert.Equal(ProjectStore.Instance.PushToken, (string)token["key"]);
					Assert.Equal(project.Api.PushToken, (string)token["key"]);

					// GCM renews the token: MyInstanceIDListenerService registers again, the next poll sends the new one.
					Android.Gms.Iid.InstanceID.GetInstance(Application.Context).DeleteInstanceID();
					NewToken(() => new MyInstanceIDListenerService().OnTokenRefresh());
					Assert.NotEqual((string)token["key"], ProjectStore.Instance.PushToken);
					TestHost.Poll(project);
					TestHost.WaitFor(() => Tokens(box).Any(t => (string)t["key"] == ProjectStore.Instance.PushToken));
					Assert.Contains(Tokens(box), t => (string)t["key"] == ProjectStore.Instance.PushToken);

					// Deactivated, the project logs out (LoggedAsync): its token is unregistered first. What the
					// disconnection then runs fails in AlarmListModel.UpdateEventLayers (hidden layer ids), and LoggedAsync logs it.
					ProjectStore.Instance.RemoveProject(project);
					TestHost.WaitFor(() => Tokens(box).All(t => (string)t["key"] != ProjectStore.Instance.PushToken));
					Assert.DoesNotContain(Tokens(box), t => (string)t["key"] == ProjectStore.Instance.PushToken);
				}
				finally
				{
					ProjectStore.Instance.PushToken = "";
					http.Stop();
				}
			});
		}

		[Fact]
		public Task TokenThatCameBeforeTheProjectsWereReadReachesTheBox()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox(out Box box);
				try
				{
					TestHost.NewStore(true);
					ProjectStore.Instance.AddProject(TestHost.Project(http.Port));
					StartService();

					// The projects read again from the store (as NoRA's start does), the next poll registers the token.
					TestHost.Poll(ProjectStore.Instance.ReloadProjects().Single(p => p.UserSettings.ServerUrl == "127.0.0.1:" + http.Port));
					TestHost.WaitFor(() => Tokens(box).Count > 0);
					Assert.Equal(ProjectStore.Instance.PushToken, (string)Assert.Single(Tokens(box))["key"]);
				}
				finally
				{
					ProjectStore.Instance.PushToken = "";
					http.Stop();
				}
			});
		}

		[Fact]
		public Task PushMessageBecomesNotificationThatOpensTheProject()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox(out Box box);
				var notifications = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
				Notification shown = null;
				EventHandler<System.Collections.Generic.KeyValuePair<int, Notification>> seen = (s, n) =>
				{
					if (n.Value.Text == "Kitchen smoke")
						shown = n.Value;
				};
				notifications.Notified += seen;
				try
				{
					var project = StartAndConnect(box, http.Port);
					// Logged out, the app polls the box no more: the box's push message is what tells it.
					LoggedAsync.Do(project.Api.Logout);
					TestHost.WaitFor(() => !project.Connected);

					var data = new Bundle();
					data.PutString("nachricht", "SBX0004211");
					data.PutString("gcm.notification.title", "Fire");
					data.PutString("gcm.notification.body", "Kitchen smoke");
					new MyGcmListenerService().OnMessageReceived("gcm", data);
					TestHost.WaitFor(() => shown != null);

					Assert.NotNull(shown);
					Assert.Equal("Stand-in box", shown.Title);
					Assert.True(shown.AutoCancel);
					Intent open = shown.ContentIntent.Intent;
					Assert.Equal(typeof(MainActivity), open.Component.Type);
					Assert.Equal("SBX0004211", open.Extras.GetString("pushurl"));
				}
				finally
				{
					notifications.Notified -= seen;
					ProjectStore.Instance.PushToken = "";
					http.Stop();
				}
			});
		}
	}
}
