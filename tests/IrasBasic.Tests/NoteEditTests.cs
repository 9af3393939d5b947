using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using A;
using IrasBasic.Activitys;
using Newtonsoft.Json.Linq;
using ServerBox;
using Xamarin.Forms;
using Xunit;

namespace IrasBasic.Tests
{
	/// <summary>The note page (A.NoteEditPage) as NoteEditActivity opens it, against the box stand-in.</summary>
	public class NoteEditTests
	{
		/// <summary>
		/// Depth-first and lazy: the element itself comes first, then each child's whole subtree in
		/// turn. For example: page, then its content, then that content's children.
		/// </summary>
		private static IEnumerable<Element> All(Element e)
		{
			yield return e;
			// LogicalChildren is enumerated while the walk runs, so a change to the tree by the
			// note's load throws here, inside the caller's enumeration.
			foreach (Element child in ((IElementController)e).LogicalChildren.SelectMany(All))
			{
				yield return child;
			}
		}

		/// <summary>The page's elements; the note's load (a pool thread) may change the tree meanwhile.</summary>
		private static List<Element> Tree(Element e)
		{
			while (true)
			{
				// ToList forces the whole walk inside the try. On InvalidOperationException (a
				// collection changed during enumeration) it starts again from the root, with no
				// limit on retries.
				try { return All(e).ToList(); } catch (InvalidOperationException) { }
			}
		}

		/// <summary>The page for an object, once its note has come from the box (the title is set then).</summary>
		private static NoteEditPage Open(NoteEditActivity activity, IrasProject project, int bmz, long group, int detector)
		{
			// The page starts loading the note from the box when it is built.
			var page = new NoteEditPage(activity, bmz, group, detector, project);
			// The label with StyleId "CloseThisPage" gets its text only after the note has
			// arrived, so a non-null Text marks the page as ready.
			TestHost.WaitFor(() => Tree(page).OfType<Label>().Any(l => l.StyleId == "CloseThisPage" && l.Text != null));
			return page;
		}

		/// <summary>A tap on one of the page's title icons: 0 saves, 1 deletes, 2 closes.</summary>
		private static void TapIcon(NoteEditPage page, int icon)
		{
			// Images are counted in tree order. The cast of the first gesture recognizer throws if
			// that image carries a different kind.
			var image = Tree(page).OfType<Image>().ElementAt(icon);
			((TapGestureRecognizer)image.GestureRecognizers[0]).Command.Execute(null);
		}

		[Fact]
		public Task NoteSavedThroughThePageIsReadBackFromTheBox()
		{
			return Task.Run(() =>
			{
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				var http = TestHost.StartBox(out Box box);
				try
				{
					var project = TestHost.Connected(http, 2);

					// No note yet: the page's own answer is an empty one for the object.
					var activity = new NoteEditActivity();
					// The object is BMZ 1, group 12, detector 3; the box holds no note for it yet.
					var page = Open(activity, project, 1, 12, 3);
					Assert.Equal("", Tree(page).OfType<MyEditor>().Single().Text);

					Tree(page).OfType<MyEditor>().Single().Text = "Cover missing";
					// Only the last switch is set, so reading back can tell it apart from the
					// first, which stays off.
					Tree(page).OfType<Switch>().Last().IsToggled = true;
					TapIcon(page, 0);
					// With the note loaded, saving finishes the activity at once; the write
					// reaches the box afterwards, hence the wait on its notes list.
					Assert.True(activity.IsFinishing);
					TestHost.WaitFor(() => ((JArray)JObject.Parse(box.State())["notes"]).Count == 1);

					// Opened again, the page reads the note back from the box.
					page = Open(new NoteEditActivity(), project, 1, 12, 3);
					Assert.Equal("Cover missing", Tree(page).OfType<MyEditor>().Single().Text);
					Assert.False(Tree(page).OfType<Switch>().First().IsToggled);
					Assert.True(Tree(page).OfType<Switch>().Last().IsToggled);
				}
				finally
				{
					http.Stop();
				}
			});
		}

		[Fact]
		public Task SaveBeforeTheNoteHasComeLeavesThePageOpen()
		{
			return Task.Run(() =>
			{
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				// A box that has taken the connection but not answered yet.
				var slow = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
				slow.Start();
				try
				{
					var activity = new NoteEditActivity();
					// The project is built for the slow port but never logged in.
					var page = new NoteEditPage(activity, 1, 12, 3, TestHost.Project(((System.Net.IPEndPoint)slow.LocalEndpoint).Port));
					TapIcon(page, 0);
					// Saving before the note has come is refused: the activity does not finish.
					Assert.False(activity.IsFinishing);
				}
				finally
				{
					slow.Stop();
				}
			});
		}

		[Fact]
		public Task NoteIconOfARevisionTreeRowOpensTheNotePageForItsObject()
		{
			return Task.Run(() =>
			{
				var http = TestHost.StartBox();
				var layouts = Android.Views.LayoutInflater.LayoutFactory;
				var started = new List<Android.Content.Intent>();
				EventHandler<Android.Content.Intent> start = (s, intent) => started.Add(intent);
				Android.Views.LayoutInflater.LayoutFactory = new AndroidDevice.AppResources(typeof(MainActivity).Assembly).Inflate;
				Android.Content.Context.ActivityStartRequested += start;
				try
				{
					var project = TestHost.Connected(http, 2);
					// The overview arrives through the callback on another thread; WaitFor polls
					// until it is set.
					List<Api.JSONRevisionOverviewElement> overview = null;
					project.Api.GetRevisionOverviewAsync(list => overview = list);
					TestHost.WaitFor(() => overview != null);
					var activity = new MainActivity();
					var tree = new RevisionOverviewAdapter(activity, project, overview, new Android.Widget.ExpandableListView(activity));

					// Group 1 is the box's "Basement" (1/40); a tap on its row's icon.
					var row = tree.GetGroupView(1, false, null, null);
					row.FindViewById<Android.Widget.ImageView>(Resource.Id.clickableIcon).PerformClick();
					// Single also checks that the tap requested exactly one activity start.
					var opened = started.Single();
					Assert.Equal(typeof(NoteEditActivity), opened.Component.Type);
					Assert.Equal("SBX0004211", opened.Extras.GetString(MainActivity.DIALOG_NOTE_ARG_UNIQUEURL));
					Assert.Equal("Basement", opened.Extras.GetString(MainActivity.DIALOG_NOTE_ARG_TITLE));
					Assert.Equal(1, opened.Extras.GetInt(MainActivity.DIALOG_NOTE_ARG_BMZ));
					Assert.Equal(40L, opened.Extras.GetLong(MainActivity.DIALOG_NOTE_ARG_ZONE));
					Assert.Equal(0, opened.Extras.GetInt(MainActivity.DIALOG_NOTE_ARG_DET));
					// The tap also stores the row's element in the static Common.revisionElement,
					// which finally resets.
					Assert.Equal("Basement", Common.revisionElement.buttonName);
				}
				finally
				{
					Common.revisionElement = null;
					Android.Content.Context.ActivityStartRequested -= start;
					Android.Views.LayoutInflater.LayoutFactory = layouts;
					http.Stop();
				}
			});
		}

		[Fact]
		public Task TestModeSwitchOfAGroupSendsTestMeldungDuringARevision()
		{
			return Task.Run(() =>
			{
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				// A maintenance box.
				var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "box.json")));
				// An enabled maintenance-box login makes the box a maintenance box, checked
				// through _boIsWartungsBox below.
				data["login"]["maintenance-box"]["status"] = "enabled";
				// A unique file name keeps this box's data apart from other tests' temp files.
				string file = Path.Combine(Path.GetTempPath(), "iras-box-" + Guid.NewGuid().ToString("N") + ".json");
				File.WriteAllText(file, data.ToString());
				var http = TestHost.StartBox(out Box box, file);
				try
				{
					var project = TestHost.Connected(http, 2);
					Assert.True(project.Api._boIsWartungsBox);
					// A revision runs (see RevisionTests); the revision tree's group row, whose icon
					// opens the page (RevisionOverviewAdapter), holds the group's overview element.
					project.AlarmModel.StartRevision();
					TestHost.WaitFor(() => TestHost.BoxRevisionMode(box) == 1);
					project.DoWork();
					project.DoWork();
					List<Api.JSONRevisionOverviewElement> overview = null;
					project.Api.GetRevisionOverviewAsync(list => overview = list);
					TestHost.WaitFor(() => overview != null);
					// The group-level element (detector 0) of group 40, as the revision tree's
					// group row holds it.
					Common.revisionElement = overview.Single(o => o.gruppe == 40 && o.melder == 0);

					var page = Open(new NoteEditActivity(), project, 1, 40, 0);
					// The third switch in tree order is the group's test-mode switch; toggling it
					// sends the test message during the revision.
					Tree(page).OfType<Switch>().ElementAt(2).IsToggled = true;
					TestHost.WaitFor(() => (bool)JObject.Parse(box.State())["revision"]["overview"][1]["boTestModeAktiv"]);
					Assert.True((bool)JObject.Parse(box.State())["revision"]["overview"][1]["boTestModeAktiv"]);
				}
				finally
				{
					Common.revisionElement = null;
					http.Stop();
				}
			});
		}
	}
}
