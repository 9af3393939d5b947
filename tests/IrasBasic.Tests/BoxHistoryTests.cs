using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using A;
using IrasBasic.Activitys;
using IrasBasic.Api;
using IrasBasic.Utility;
using ServerBox;
using Xamarin.Forms;
using Xunit;

namespace IrasBasic.Tests
{
	public class BoxHistoryTests
	{
		/// <summary>The box (history: 1 "Kitchen smoke" level 0 at 08:00, 2 "Loop fault" level 1 at 08:05) and a connected project.</summary>
		private static IrasProject Connect(out BoxHttp box, out string folder)
		{
			box = TestHost.StartBox();
			folder = TestHost.NewStore(true);
			var project = TestHost.Selected(TestHost.Project(box.Port));
			ProjectStore.Instance.PollProjects();
			TestHost.WaitFor(() => !project.IsUpdating && project.Connected);
			Assert.True(project.Connected);
			return project;
		}

		/// <summary>What AlarmFragment does after the filter form closed with OK: reset, then load every page.</summary>
		private static List<ServerBoxHistoryEvent> LoadHistory(IrasProject project)
		{
			List<ServerBoxHistoryEvent> shown = null;
			var done = new ManualResetEventSlim();
			project.Api.ResetHistory();
			project.Api.GetAllHistoryEvents(history => { shown = history; done.Set(); }, CancellationToken.None);
			Assert.True(done.Wait(5000));
			Thread.Sleep(300);
			return shown;
		}

		[Fact]
		public Task HistoryIsReadThroughTheFilter()
		{
			return Task.Run(() =>
			{
				var project = Connect(out BoxHttp box, out string folder);
				// The filter form as FilterSettingsActivity shows it: its buttons below the form, side
				// by side within the screen's width (in the units Forms lays out in).
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				var form = (StackLayout)new FilterLayoutPage(new FilterSettingsActivity(), project.HistorySettings).Content;
				var screen = Android.App.Application.Context.Resources.DisplayMetrics;
				Assert.Equal(StackOrientation.Vertical, form.Orientation);
				Assert.True(((Grid)form.Children.Last()).Children.Sum(button => button.WidthRequest) + 40 <= screen.WidthPixels / screen.Density);

				// As FilterLayoutPage.Apply writes it: the level switch on, level 1 incoming only.
				project.HistorySettings.Layerused = true;
				project.HistorySettings.Layerfilter = new List<LevelFilter> { new LevelFilter { Id = 1, InComing = LayerFilter.InComingOnly, OutGoing = LayerFilter.Neutral } };
				Assert.Equal(new[] { "Loop fault" }, LoadHistory(project).Select(h => h.text));

				// The time filter instead: 07:59 to 08:01 of that day.
				project.HistorySettings.Layerused = false;
				project.HistorySettings.Dateused = true;
				project.HistorySettings.From = new DateTime(2026, 12, 14, 7, 59, 0);
				project.HistorySettings.To = new DateTime(2026, 12, 14, 8, 1, 0);
				Assert.Equal(new[] { "Kitchen smoke" }, LoadHistory(project).Select(h => h.text));
				box.Stop();
			});
		}

		private sealed class Finished : IDownloadFinished
		{
			public readonly TaskCompletionSource<Download> Done = new TaskCompletionSource<Download>();

			public void DownloadFinished(Download download) { Done.TrySetResult(download); }
		}

		[Fact]
		public Task ExportDownloadsTheFilteredHistory()
		{
			return Task.Run(() =>
			{
				var project = Connect(out BoxHttp box, out string folder);
				project.HistorySettings.Layerused = true;
				project.HistorySettings.Layerfilter = new List<LevelFilter> { new LevelFilter { Id = 0, InComing = LayerFilter.InComingOnly, OutGoing = LayerFilter.Neutral } };
				// MainActivity.ExportHistory_Clicked for the login's first format, then what DoDownload starts
				// (DoDownload itself starts it only for https addresses; the box speaks http).
				ExportOption format = project.Api.ExportoptionsHistory[0];
				string url = project.Api.GetHistoryExportURL(format.type, project.HistorySettings.GetExportFilter());
				// The download notifies through the running background service's context (set in its OnStartCommand).
				typeof(IrasBasic.BackgroundService.IrasBackgroundService).GetField("_serviceContext", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Android.App.Application.Context);
				var finished = new Finished();
				DownloadHelper.Register(finished);
				DownloadHelper.StartDownload(UriHelper.Create(url), "DeviceEvents." + format.extension, "export", format.mime, folder);
				Assert.True(finished.Done.Task.Wait(5000));

				string[] lines = File.ReadAllLines(Path.Combine(folder, "DeviceEvents.csv"));
				Assert.Equal(2, lines.Length);
				Assert.StartsWith("1;2026-12-14 08:00:00;0;1;12;3;Alarm;Kitchen smoke", lines[1]);
				Assert.Equal("text/csv", finished.Done.Task.Result.MimeType);

				// Restarted, the box answers the old session's export with 401: no file, nothing done.
				box.Stop();
				box.Start(0);
				File.Delete(Path.Combine(folder, "DeviceEvents.csv"));
				finished = new Finished();
				DownloadHelper.Register(finished);
				DownloadHelper.StartDownload(UriHelper.Create(url), "DeviceEvents." + format.extension, "export", format.mime, folder);
				Assert.False(finished.Done.Task.Wait(2000));
				Assert.False(File.Exists(Path.Combine(folder, "DeviceEvents.csv")));
				box.Stop();
			});
		}
	}
}
