using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using A;
using IrasBasic.Api;
using Newtonsoft.Json.Linq;
using ServerBox;
using Xunit;
using ZenteRen;

namespace IrasBasic.Tests
{
	/// <summary>The FBF and FAT panels' key presses, through the project's models, against the box stand-in.</summary>
	public class FbfFatPanelTests
	{
		private static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(50);
			}
		}

		/// <summary>A project logged in to the box, as the store's polls leave it (the login brings board-cfg).</summary>
		private static IrasProject Connected(BoxHttp http)
		{
			Txt.CurrentLanguage = Txt.CurrentLanguageEN;
			string folder = Path.Combine(Path.GetTempPath(), "iras-panel-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			AF.C(Path.Combine(folder, "IrasCacheDB.db3"));
			AF.D();
			var project = new IrasProject(new IrasProjectUserSettings { ServerUrl = "127.0.0.1:" + http.Port, UserName = "admin", Password = "iras", IsHttpsEnabled = false, PushNotificationOff = true });
			project.DoWork();
			return project;
		}

		private sealed class Panel : IPanelConsumer
		{
			public int Leds;
			public void LedChanged() { Leds++; }
			public void KeyChanged() { }
			public void TextsChanged() { }
			public void ForceClose() { }
		}

		[Fact]
		public Task FbfKeyPressReachesTheBoxAndThePanelGetsTheNewLedState()
		{
			return Task.Run(() =>
			{
				var box = new Box(Path.Combine(AppContext.BaseDirectory, "box.json"));
				var http = new BoxHttp(box);
				http.Start(0);
				try
				{
					var project = Connected(http);
					CommunicationIf_FBF model = project.FbfModel;
					Assert.Equal(1, model.fbfKonfiguration.FBFFunctionComServer);

					// What FbfActivity.OnCreate does: it becomes the model's panel and the polls read the LEDs.
					var panel = new Panel();
					model.fbfGuiUpdaterRef = panel;
					project.Api.StartElevatedFBFActivity();
					Assert.Equal(LedState_e.LedLeuchtetNicht, model.FbfWpislLesenLedStateGet(FBFCellID_e._KeyCellLedBrandfallsteuerung));

					// The confirm of the "Brandfallsteuerung ab" dialog: the key lights at once and goes to the box.
					model.FbfKeyBurnUp_Action();
					Assert.Equal(LedState_e.LedLeuchtet, model.FbfWpislLesenLedSet(FBFCellID_e.Key_Cell_BrandfallsteuerungAb));
					Func<string, int, int, bool> on = (list, id, value) =>
						(int)JObject.Parse(box.FbfActors())[list].First(x => (int)x["id"] == id)[list == "LED" ? "LedOn" : "Pressed"] == value;
					WaitFor(() => on("LED", 3, 1));
					Assert.True(on("LED", 3, 1) && on("BUTTON", 1, 1));

					// The next poll brings the box's LED and BUTTON lists: the panel is told, the LED is lit.
					int before = panel.Leds;
					project.DoWork();
					WaitFor(() => panel.Leds > before);
					Assert.True(panel.Leds > before);
					Assert.Equal(LedState_e.LedLeuchtet, model.FbfWpislLesenLedStateGet(FBFCellID_e._KeyCellLedBrandfallsteuerung));
					Assert.Equal(LedState_e.LedLeuchtetNicht, model.FbfWpislLesenLedStateGet(FBFCellID_e._KeyCellLedUeAb));
				}
				finally
				{
					http.Stop();
				}
			});
		}

		[Fact]
		public Task FatSilenceReachesTheBox()
		{
			return Task.Run(() =>
			{
				var box = new Box(Path.Combine(AppContext.BaseDirectory, "box.json"));
				var http = new BoxHttp(box);
				http.Start(0);
				try
				{
					var project = Connected(http);
					Assert.True((bool)JObject.Parse(box.State())["fat"]["buzzer"]);

					// The FAT's silence dialog calls this; the app opens that dialog only where FatIsWritable
					// (the box's "cpr" right, which it refuses), so the test presses from behind the check.
					Assert.False(project.Api.FatIsWritable);
					project.FatModel.Silence();
					WaitFor(() => !(bool)JObject.Parse(box.State())["fat"]["buzzer"]);
					Assert.False((bool)JObject.Parse(box.State())["fat"]["buzzer"]);
				}
				finally
				{
					http.Stop();
				}
			});
		}
	}
}
