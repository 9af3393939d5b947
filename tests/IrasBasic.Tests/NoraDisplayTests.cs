using System;
using System.IO;
using System.Threading.Tasks;
using IrasBasic.Activitys;
using Newtonsoft.Json.Linq;
using NoRA.Helper;
using NoRA.View;
using ServerBox;
using Xunit;

namespace IrasBasic.Tests
{
	/// <summary>The NoRA display as NoraActivity builds it, fed by the project's polls of the box stand-in.</summary>
	public class NoraDisplayTests
	{
		[Fact]
		public Task EventsOfALevelShowOnTheDisplayLinesAndDownPagesOn()
		{
			// Off xunit's context: the store's own poll loop (async void) is not awaited by the test.
			return Task.Run(() =>
			{
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				var http = TestHost.StartBox(out Box box);
				try
				{
					// A connected project (push off), as the store's polls leave it. The first poll's events are
					// dropped here: the box's configuration announcement makes the alarm model (AlarmListModel)
					// add its layer lists again, whose removal loop runs on hidden bounds (A.II), so
					// it throws and RequestEvents drops that answer; the next poll brings them.
					var project = TestHost.Connected(http, 2);

					// The page NoraActivity loads; the app opens it behind the NoRA licence check
					// (AlarmFragment), which the box refuses.
					var page = (MainPage)NoraActivity.CreateMainPage(project.Api, new NoraActivity());
					var display = (MainViewModel)page.GetMainViewModel();

					// The page shows the view of its orientation.
					page.Layout(new Xamarin.Forms.Rectangle(0, 0, 360, 640));
					Assert.IsType<PortraitView>(page.Content);
					page.Layout(new Xamarin.Forms.Rectangle(0, 0, 640, 360));
					Assert.IsType<LandscapeView>(page.Content);

					// The box's data: "Loop fault" (group 40, "Fault") is the one event of level 1.
					// Level 0 ("Fire", one "Alarm") counts on the status line but is not paged: the
					// display machine searches from level 1. The lines come with the display's next
					// tick; the status line is written last.
					TestHost.WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:1");
					Assert.False(display.DisplayShowLogo);
					Assert.Equal("Fault 1/1", display.DisplayZeile1);
					Assert.StartsWith(Arrow.SPACE + " Fault ", display.DisplayZeile2);
					Assert.EndsWith(" 40", display.DisplayZeile2);
					Assert.Equal("Fire:1 Fault:1", display.DisplayZeile6);

					// A second event of level 1 arrives with the next poll and shows first (newest).
					box.NewEvent(1, 1, 41, 2, "Store room");
					project.DoWork();
					TestHost.WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:2");
					Assert.Equal("Alarm 2/2", display.DisplayZeile1);
					Assert.EndsWith(" 41:2", display.DisplayZeile2);
					Assert.StartsWith(Arrow.DOWN + " ", display.DisplayZeile5);
					Assert.Equal("Fire:1 Fault:2", display.DisplayZeile6);

					// Down pages on to the older event of the level, with the arrow up before it.
					display.DownCommand.Execute(null);
					TestHost.WaitFor(() => display.DisplayZeile1 == "Fault 2/2" && display.DisplayZeile2.StartsWith(Arrow.UP));
					Assert.Equal("Fault 2/2", display.DisplayZeile1);
					Assert.StartsWith(Arrow.UP + " Fault ", display.DisplayZeile2);
					Assert.EndsWith(" 40", display.DisplayZeile2);

					// Up pages back to the newest event.
					display.UpCommand.Execute(null);
					TestHost.WaitFor(() => display.DisplayZeile1 == "Alarm 2/2");
					Assert.EndsWith(" 41:2", display.DisplayZeile2);

					// An event of level 2 arrives; NextLevel moves from level 1 on to it.
					int door = box.NewEvent(2, 1, 50, 0, "Door");
					project.DoWork();
					TestHost.WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:2 Disablement:1");
					display.NextLevelCommand.Execute(null);
					TestHost.WaitFor(() => display.DisplayZeile1 == "Alarm 1/1");
					Assert.Equal("Alarm 1/1", display.DisplayZeile1);
					Assert.EndsWith(" 50", display.DisplayZeile2);

					// The panel is cleared: with no events left the display shows the logo.
					foreach (int id in new[] { 1, 2, 3, door })
					{
						Assert.True(box.Clear(id));
					}
					project.DoWork();
					TestHost.WaitFor(() => display.DisplayShowLogo);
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

		[Fact]
		public Task AFireBlinksTheFireIndicatorRedAndATypeInTheDetectorNumberShowsNoAddress()
		{
			return Task.Run(() =>
			{
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				// The box's new events are fires (code 0) of type 0x2F, which carry their device type
				// in the detector number.
				var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "box.json")));
				data["eventDefaults"]["typ"] = 0x2F;
				data["eventDefaults"]["eventcode"] = 0;
				string file = Path.GetTempFileName();
				File.WriteAllText(file, data.ToString());
				var http = TestHost.StartBox(out Box box, file);
				try
				{
					var project = TestHost.Connected(http, 2);
					var display = (MainViewModel)((MainPage)NoraActivity.CreateMainPage(project.Api, new NoraActivity())).GetMainViewModel();
					TestHost.WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:1");
					var dark = display.SammelFeuerColor;

					// A mains failure (device type 250) in group 41: the mains has no address to show.
					box.NewEvent(1, 1, 41, (int)DeviceType.DEV_NETZ, "Mains");
					project.DoWork();
					TestHost.WaitFor(() => display.DisplayZeile6 == "Fire:1 Fault:2");
					Assert.StartsWith(Arrow.SPACE + " Alarm ", display.DisplayZeile2);
					Assert.DoesNotContain("41", display.DisplayZeile2);

					// The collective fire indicator blinks between dark and bright red.
					TestHost.WaitFor(() => display.SammelFeuerColor != dark);
					var bright = display.SammelFeuerColor;
					Assert.True(bright.R > dark.R && bright.G < 0.5 && bright.B < 0.5, bright.ToString());
				}
				finally
				{
					http.Stop();
					File.Delete(file);
				}
			});
		}
	}
}
