using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using A;
using IrasBasic.Activitys;
using NoRA.Helper;
using NoRA.View;
using ServerBox;
using Xunit;
using ZenteRen;

namespace IrasBasic.Tests
{
	/// <summary>The NoRA display as NoraActivity builds it, fed by the project's polls of the box stand-in.</summary>
	public class NoraDisplayTests
	{
		private static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(50);
			}
		}

		[Fact]
		public Task EventsOfALevelShowOnTheDisplayLinesAndDownPagesOn()
		{
			// Off xunit's context: the store's own poll loop (async void) is not awaited by the test.
			return Task.Run(() =>
			{
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				var box = new Box(Path.Combine(AppContext.BaseDirectory, "box.json"));
				var http = new BoxHttp(box);
				http.Start(0);
				Txt.CurrentLanguage = Txt.CurrentLanguageEN;
				string folder = Path.Combine(Path.GetTempPath(), "iras-nora-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				AF.C(Path.Combine(folder, "IrasCacheDB.db3"));
				AF.D();
				// Push off (a project setting): registering a push token needs the background service,
				// which only the device starts.
				var project = new IrasProject(new IrasProjectUserSettings { ServerUrl = "127.0.0.1:" + http.Port, UserName = "admin", Password = "iras", IsHttpsEnabled = false, PushNotificationOff = true });
				try
				{
					// A connected project, as the store's polls leave it. The first poll's events are
					// dropped here: the box's configuration announcement makes the alarm model (NC)
					// add its layer lists again, whose removal loop runs on hidden bounds (A.II), so
					// it throws and RequestEvents drops that answer; the next poll brings them.
					project.DoWork();
					project.DoWork();

					// The page NoraActivity loads; the app opens it behind the NoRA licence check
					// (AlarmFragment), which the box refuses.
					var page = (MainPage)NoraActivity.CreateMainPage(project.Api, new NoraActivity());
					var display = (MainViewModel)page.GetMainViewModel();

					// The box's data: "Loop fault" (group 40, "Fault") is the one event of level 1.
					// Level 0 ("Fire", one "Alarm") counts on the status line but is not paged: the
					// display machine searches from level 1. The lines come with the display's next
					// tick; the status line is written last.
					WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:1");
					Assert.False(display.DisplayShowLogo);
					Assert.Equal("Fault 1/1", display.DisplayZeile1);
					Assert.StartsWith(Arrow.SPACE + " Fault ", display.DisplayZeile2);
					Assert.EndsWith(" 40", display.DisplayZeile2);
					Assert.Equal("Fire:1 Fault:1", display.DisplayZeile6);

					// A second event of level 1 arrives with the next poll and shows first (newest).
					box.NewEvent(1, 1, 41, 2, "Store room");
					project.DoWork();
					WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:2");
					Assert.Equal("Alarm 2/2", display.DisplayZeile1);
					Assert.EndsWith(" 41:2", display.DisplayZeile2);
					Assert.StartsWith(Arrow.DOWN + " ", display.DisplayZeile5);
					Assert.Equal("Fire:1 Fault:2", display.DisplayZeile6);

					// Down pages on to the older event of the level, with the arrow up before it.
					display.DownCommand.Execute(null);
					WaitFor(() => display.DisplayZeile1 == "Fault 2/2" && display.DisplayZeile2.StartsWith(Arrow.UP));
					Assert.Equal("Fault 2/2", display.DisplayZeile1);
					Assert.StartsWith(Arrow.UP + " Fault ", display.DisplayZeile2);
					Assert.EndsWith(" 40", display.DisplayZeile2);

					// Up pages back to the newest event.
					display.UpCommand.Execute(null);
					WaitFor(() => display.DisplayZeile1 == "Alarm 2/2");
					Assert.EndsWith(" 41:2", display.DisplayZeile2);

					// An event of level 2 arrives; NextLevel moves from level 1 on to it.
					int door = box.NewEvent(2, 1, 50, 0, "Door");
					project.DoWork();
					WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:2 Disablement:1");
					display.NextLevelCommand.Execute(null);
					WaitFor(() => display.DisplayZeile1 == "Alarm 1/1");
					Assert.Equal("Alarm 1/1", display.DisplayZeile1);
					Assert.EndsWith(" 50", display.DisplayZeile2);

					// The panel is cleared: with no events left the display shows the logo.
					foreach (int id in new[] { 1, 2, 3, door })
					{
						Assert.True(box.Clear(id));
					}
					project.DoWork();
					WaitFor(() => display.DisplayShowLogo);
					Assert.True(display.DisplayShowLogo);
					Assert.False(display.DisplayShowTextlines);
					Assert.Equal("", display.DisplayZeile6);
				}
				finally
				{
					http.Stop();
				}
			});
		}
	}
}
