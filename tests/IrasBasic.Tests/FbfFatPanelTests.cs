using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using A;
using IrasBasic.Activitys;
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
					Assert.Equal(LedState_e.LedLeuchtetNicht, model.FbfWPLesenLedGet(FBFCellID_e._KeyCellLedBrandfallsteuerung));

					// The confirm of the "Brandfallsteuerung ab" dialog: the key lights at once and goes to the box.
					model.FbfKeyBurnUp_Action();
					Assert.Equal(LedState_e.LedLeuchtet, model.FbfWPSchreibenLedGet(FBFCellID_e.Key_Cell_BrandfallsteuerungAb));
					Func<string, int, int, bool> on = (list, id, value) =>
						(int)JObject.Parse(box.FbfActors())[list].First(x => (int)x["id"] == id)[list == "LED" ? "LedOn" : "Pressed"] == value;
					TestHost.WaitFor(() => on("LED", 3, 1));
					Assert.True(on("LED", 3, 1) && on("BUTTON", 1, 1));

					// The next poll brings the box's LED and BUTTON lists: the panel is told, the LED is lit.
					int before = panel.Leds;
					project.DoWork();
					TestHost.WaitFor(() => panel.Leds > before);
					Assert.True(panel.Leds > before);
					Assert.Equal(LedState_e.LedLeuchtet, model.FbfWPLesenLedGet(FBFCellID_e._KeyCellLedBrandfallsteuerung));
					Assert.Equal(LedState_e.LedLeuchtetNicht, model.FbfWPLesenLedGet(FBFCellID_e._KeyCellLedUeAb));
				}
				finally
				{
					http.Stop();
				}
			});
		}

		/// <summary>The main thread, as a queue the test runs once the views are measured.</summary>
		private sealed class MainThread : SynchronizationContext
		{
			public readonly Queue<Action> Work = new Queue<Action>();

			public override void Post(SendOrPostCallback d, object state) { Work.Enqueue(() => d(state)); }
		}

		[Fact]
		public Task FbfScreenFitsItsOverlayAlsoForAProjectWithoutPanelModel()
		{
			return Task.Run(() =>
			{
				TestHost.NewStore(true);
				var layouts = LayoutInflater.LayoutFactory;
				var main = new MainThread();
				LayoutInflater.LayoutFactory = new AndroidDevice.AppResources(typeof(MainActivity).Assembly).Inflate;
				Android.App.Application.SynchronizationContext = main;
				// Its models not loaded, as the settings-string constructor builds it: FbfModel is null.
				var project = new IrasProject(new IrasProjectUserSettings { ServerUrl = "127.0.0.1:1", UserName = "admin", Password = "iras", PushNotificationOff = true }, false);
				try
				{
					// Its identity and name as the login answer brings them.
					string id = Guid.NewGuid().ToString("N");
					project.UpdateByInfo(new Dictionary<string, string> { { "BOXIDENTIFIER", id }, { "PROJEKTNAME", "Hall C" } });
					ProjectStore.Instance.AddProject(project);
					var activity = new FbfActivity { Intent = new Android.Content.Intent().PutExtra("a", id) };
					activity.PerformCreate(null);
					// Laid out at 480 by 410: the 464 by 390 panel scaled by 440/464, its button row 421 wide, 54 high.
					var overlay = activity.FindViewById<View>(Resource.Id.fbf_overlay);
					overlay.Width = 480;
					overlay.Height = 410;
					while (main.Work.Count > 0)
						main.Work.Dequeue()();
					Assert.Equal(29, activity.FindViewById<View>(Resource.Id.view_numpad_left).LayoutParameters.Width);
					Assert.Equal(178, activity.FindViewById<View>(Resource.Id.view_btoppress).LayoutParameters.Height);
					Assert.EndsWith(": Hall C", activity.FindViewById<TextView>(Resource.Id.text_source).Text);
				}
				finally
				{
					ProjectStore.Instance.RemoveProject(project);
					Android.App.Application.SynchronizationContext = null;
					LayoutInflater.LayoutFactory = layouts;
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
