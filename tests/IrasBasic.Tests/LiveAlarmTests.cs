using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using A;
using Android.Content;
using IrasBasic;
using ServerBox;
using Xunit;

namespace IrasBasic.Tests
{
	public class LiveAlarmTests
	{
		/// <summary>A fresh store's selected project, logged in to the box with its layers set up by the first poll.</summary>
		private static IrasProject Connect(BoxHttp http)
		{
			var project = TestHost.Selected(TestHost.NewProject(http.Port));
			project.DoWork();
			return project;
		}

		[Fact]
		public Task NewBoxEventLandsInTheSelectedProjectsAlarmLayer()
		{
			// Off xunit's context, as in ConnectTests: the app's poll runs async void.
			return Task.Run(() =>
			{
				var http = TestHost.StartBox(out Box box);
				var project = Connect(http);

				// ProjectStore's next poll (its interval is a hidden number) is the program's own call, DoWork.
				int id = box.NewEvent(0, 2, 7, 1, "Lobby smoke");
				project.DoWork();

				AlarmListModel alarms = ProjectStore.Instance.SelectedProject.AlarmModel;
				MonitorGroup fire = alarms.EventLists[0];
				Assert.Equal("Fire", fire.Name);
				EventInfo ev = fire.eventList.Single(e => e.EventId == id);
				Assert.Equal(2, ev.BMZ);
				Assert.Equal(7, ev.Gruppe);
				Assert.DoesNotContain(alarms.EventLists[1].eventList, e => e.EventId == id);
				// The details AlarmListModel.SelectEvent loads for a selected event (object/<id>).
				Assert.Contains("Lobby smoke", project.Api.GetEventInfoDetail(ev).ToString());

				// Cleared on the box: it leaves the layer with the next poll.
				box.Clear(id);
				project.DoWork();
				Assert.DoesNotContain(alarms.EventLists[0].eventList, e => e.EventId == id);
				Assert.Single(alarms.EventLists[0].eventList);
				http.Stop();
			});
		}

		[Fact]
		public Task OpeningAnEventsPdfDownloadsItForAViewer()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox();
				var project = Connect(http);
				project.DoWork();
				EventInfoDetail selected = project.Api.GetEventInfoDetail(project.AlarmModel.EventLists[0].eventList.Single(e => e.EventId == 1));

				// What AlarmFragment.OnMapPreviewClick does with the selected event.
				Intent viewer = null;
				EventHandler<Intent> started = (sender, intent) => viewer = intent;
				Context.ActivityStartRequested += started;
				IrasBasicApp.GetInstance().CreateFolders();
				IrasBasicApp.GetInstance().OpenDocument(project.Api.GetPdfUrlForEvent((EventInfo)selected), selected.MediaKey, Android.App.Application.Context, project);
				TestHost.WaitFor(() => viewer != null, 20);
				Context.ActivityStartRequested -= started;

				Assert.Equal(Intent.ActionView, viewer.Action);
				Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(IrasBasicApp.GetProjectsPath(), IrasBasicApp.IrasX_Downloaded_FileName)));
				http.Stop();
			});
		}

		[Fact]
		public Task PdfStoredWithoutDataIsStoredAgainWhenOpened()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox();
				var project = Connect(http);
				project.DoWork();
				EventInfoDetail selected = project.Api.GetEventInfoDetail(project.AlarmModel.EventLists[0].eventList.Single(e => e.EventId == 1));
				string url = project.Api.GetPdfUrlForEvent((EventInfo)selected);
				// The cache keeps a row without data when it is handed none (LocalStorage.StoreFile then fails at its size).
				LocalStorage.StoreFile(new Db.FileDBEntry(selected.MediaKey, project.BoxIdentifier, null), project);

				IrasBasicApp.GetInstance().CreateFolders();
				IrasBasicApp.GetInstance().OpenDocument(url, selected.MediaKey, Android.App.Application.Context, project);
				TestHost.WaitFor(() => LocalStorage.GetFileIfNeeded(project, selected.MediaKey, false, url).Data != null, 20);

				Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(LocalStorage.GetFileIfNeeded(project, selected.MediaKey, false, url).Data));
				http.Stop();
			});
		}
	}
}
