using System;
using System.Linq;
using System.Threading.Tasks;
using IrasBasic.Api;
using Newtonsoft.Json.Linq;
using ServerBox;
using Xunit;

namespace IrasBasic.Tests
{
	/// <summary>The FBF and FAT panels' key presses, through the project's models, against the box stand-in.</summary>
	public class FbfFatPanelTests
	{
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
				var http = TestHost.StartBox(out Box box);
				try
				{
					var project = TestHost.Connected(http, 1);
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
					TestHost.WaitFor(() => on("LED", 3, 1));
					Assert.True(on("LED", 3, 1) && on("BUTTON", 1, 1));

					// The next poll brings the box's LED and BUTTON lists: the panel is told, the LED is lit.
					int before = panel.Leds;
					project.DoWork();
					TestHost.WaitFor(() => panel.Leds > before);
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
				var http = TestHost.StartBox(out Box box);
				try
				{
					var project = TestHost.Connected(http, 1);
					Assert.True((bool)JObject.Parse(box.State())["fat"]["buzzer"]);

					// The FAT's silence dialog calls this; the app opens that dialog only where FatIsWritable
					// (the box's "cpr" right, which it refuses), so the test presses from behind the check.
					Assert.False(project.Api.FatIsWritable);
					project.FatModel.Silence();
					TestHost.WaitFor(() => !(bool)JObject.Parse(box.State())["fat"]["buzzer"]);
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
