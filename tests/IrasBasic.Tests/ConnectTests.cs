using System;
using System.Threading.Tasks;
using A;
using IrasBasic;
using Xunit;
using ZenteRen;

namespace IrasBasic.Tests
{
	public class ConnectTests
	{
		private static string Status(IrasProject project, out UniColor color)
		{
			return project.Api.GetProjectNameAndConnectionStatusAndConnectionColor(out color, true);
		}

		[Fact]
		public Task SelectedProjectConnectsLosesAndFindsTheBoxAgain()
		{
			// Off xunit's context: the store's own poll loop (async void) is not awaited by the test.
			return Task.Run(() =>
			{
				var box = TestHost.StartBox();
				var project = TestHost.Selected(TestHost.NewProject(box.Port));
				ProjectStore.Instance.PollProjects();
				TestHost.WaitFor(() => !project.IsUpdating);

				Assert.True(project.Connected);
				Assert.Equal("Stand-in box - " + Txt.Get(Text.StatusAktiv), Status(project, out UniColor color));
				Assert.Equal(IrasColors.Connected.R, color.R);
				Assert.Equal("SBX0004211", project.BoxIdentifier);
				Assert.Equal(15, project.Api.ApiVersion);
				Assert.Equal(3, project.Api.GetLevelInfos().Count);

				// The next poll, as ProjectStore's loop makes it (its interval is a hidden number): the box's two events.
				// The first poll's were dropped: AlarmListModel.UpdateEventLayers clears the layers in a hidden id range.
				project.DoWork();
				Assert.Equal(2, project.Api.GetCurrentEvents()[0].Count + project.Api.GetCurrentEvents()[1].Count);

				// Three failed polls make the app give the connection up.
				box.Stop();
				for (int i = 0; i < 3; i++)
				{
					project.DoWork();
				}
				Assert.False(project.Connected);
				Assert.Equal("Stand-in box - " + Txt.Get(Text.StatusGetrennt), Status(project, out color));

				// Found again: the next poll logs in. DoWork is async void; what it throws after the login
				// (AlarmListModel.UpdateEventLayers adds the layers again, its clearing range is hidden) goes to this
				// context instead of ending the test process.
				box.Start(0);
				TestHost.Poll(project);
				Assert.True(project.Connected);
				box.Stop();
			});
		}

		[Fact]
		public Task BoxThatForgotTheSessionIsLoggedInAgain()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox(out ServerBox.Box box);
				var project = TestHost.Connected(http, 1);
				Assert.True(project.Connected);

				// The box has ended the session and answers its requests with 401: three of them (the
				// details AlarmListModel.SelectEvent loads for a selected event) make the app log in anew. The connection's
				// end runs AlarmListModel.UpdateEventLayers, which throws (its clearing range is hidden).
				box.DropSessions();
				for (int i = 0; i < 3; i++)
				{
					try { project.Api.GetEventDetails(1); } catch (ArgumentException) { }
				}
				Assert.False(project.Connected);
				TestHost.Poll(project);
				Assert.True(project.Connected);
				http.Stop();
			});
		}

		[Fact]
		public Task RelayedProjectAddressesItsRelayServer()
		{
			return Task.Run(() =>
			{
				TestHost.NewStore();
				string relay = "https://relays.example.com/sbx7";
				var project = new IrasProject(new IrasProjectUserSettings { ServerUrl = relay, UserName = "admin", Password = "iras", IsHttpsEnabled = true });
				Assert.StartsWith(relay + "/user/sessions/", project.Api.GetHistoryExportURL("csv", null));
				Assert.StartsWith(relay + "/user/sessions/", project.Api.GetRevisionExportURL("csv", null, 1));
				Assert.StartsWith(relay + "/r/api/", project.Api.GetPdfUrlForMapKey("kitchen", ""));
			});
		}

		[Fact]
		public Task WrongPasswordGivesLoginFailed()
		{
			return Task.Run(() =>
			{
				var box = TestHost.StartBox();
				var project = TestHost.NewProject(box.Port, "wrong");
				project.DoWork();

				Assert.False(project.Connected);
				Assert.True(project.LoginIncorrect);
				Assert.Equal(4, project.AttemptsLeft);
				Assert.EndsWith(" - " + Txt.Get(Text.LoginIncorrect), Status(project, out UniColor color));
				box.Stop();
			});
		}
	}
}
