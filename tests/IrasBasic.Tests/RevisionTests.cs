using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using A;
using Android.Widget;
using IrasBasic;
using IrasBasic.Activitys;
using IrasBasic.Api;
using Newtonsoft.Json.Linq;
using ServerBox;
using Xunit;

namespace IrasBasic.Tests
{
	/// <summary>
	/// The revision tab's start and stop, tried from behind the revision licence check
	/// (ServerBoxApi.RevisionIsAllowed), which the box refuses: the test calls what the tab and its
	/// dialogs call once past the check.
	/// </summary>
	public class RevisionTests
	{
		[Fact]
		public Task StartIsReportedByTheBoxAndFollowedByTheAppThenStop()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox(out Box box);
				try
				{
					var project = TestHost.Connected(http, 2);
					Assert.True(project.Connected);
					Assert.False(project.Api.RevisionIsAllowed);

					// The tab, once shown (AlarmFragment.MoveContainers), polls the revision data.
					project.Api.StartRevisionActivity();
					// Start: the OK of the confirm dialog (MainActivity dialog 1, confirm_SetRevstatus).
					project.AlarmModel.StartRevision();
					TestHost.WaitFor(() => TestHost.BoxRevisionMode(box) == 1);
					Assert.Equal(1, TestHost.BoxRevisionMode(box));

					// The box reports it with the next poll; the revision data poll (RevisionDateReceiver) takes the
					// state over on its second run: its first drops the answer, as its start bounds
					// (hidden numbers) differ from the box's mode version.
					project.DoWork();
					Assert.True(project.Api.IsRevsionInBoxActiv);
					project.DoWork();
					Assert.Equal(RevisionState.Running, project.Api.GetRevisionState());
					project.Api.GetProjectNameAndConnectionStatusAndConnectionColor(out UniColor color, true);
					Assert.Equal(IrasColors.ConnectedRev.R, color.R);

					// Stop (the tab's stop button).
					project.AlarmModel.StopRevision();
					TestHost.WaitFor(() => TestHost.BoxRevisionMode(box) == 2);
					project.DoWork();
					Assert.False(project.Api.IsRevsionInBoxActiv);
					Assert.Equal(RevisionState.Finished, project.Api.GetRevisionState());

					// Continue (the tab's continue button) runs it again.
					project.AlarmModel.ContinueRevision();
					TestHost.WaitFor(() => TestHost.BoxRevisionMode(box) == 1);
					project.DoWork();
					Assert.True(project.Api.IsRevsionInBoxActiv);
					Assert.Equal(RevisionState.Running, project.Api.GetRevisionState());
				}
				finally
				{
					http.Stop();
				}
			});
		}

		[Fact]
		public Task TreeShowsTheDetectorOfASecondPanelInAZoneNumberThatTheFirstHasToo()
		{
			return Task.Run(() =>
			{
				// Panel 2's detector in zone 40; the zone's own row (1/40, "Basement") is panel 1's.
				var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "box.json")));
				((JArray)data["revision"]["overview"]).Add(new JObject { ["orderID"] = 3, ["buttonName"] = "Cellar", ["bmz"] = 2, ["gruppe"] = 40, ["melder"] = 5, ["Flags"] = new JArray(0, 0, 0, 0) });
				string file = Path.Combine(Path.GetTempPath(), "iras-box-" + Guid.NewGuid().ToString("N") + ".json");
				File.WriteAllText(file, data.ToString());
				var http = TestHost.StartBox(out Box box, file);
				var layouts = Android.Views.LayoutInflater.LayoutFactory;
				Android.Views.LayoutInflater.LayoutFactory = new AndroidDevice.AppResources(typeof(MainActivity).Assembly).Inflate;
				try
				{
					var project = TestHost.Connected(http, 2);
					List<JSONRevisionOverviewElement> overview = null;
					project.Api.GetRevisionOverviewAsync(list => overview = list);
					TestHost.WaitFor(() => overview != null);
					var activity = new MainActivity();
					var tree = new RevisionOverviewAdapter(activity, project, overview, new ExpandableListView(activity));

					// Rows by panel, then zone: 1/12 (Kitchen's), 1/40 (Basement), 2/40 (Cellar's).
					Assert.Equal(3, tree.GroupCount);
					var row = tree.GetChildView(2, 0, true, null, null);
					Assert.Equal("Cellar", row.FindViewById<CheckedTextView>(Resource.Id.activity_einstellungen_adapterText).Text);
				}
				finally
				{
					Android.Views.LayoutInflater.LayoutFactory = layouts;
					http.Stop();
				}
			});
		}
	}
}
