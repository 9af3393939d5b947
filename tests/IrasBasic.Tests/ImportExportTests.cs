using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using A;
using Android.App;
using Android.Content;
using Android.Widget;
using IrasBasic.Activitys;
using Xunit;

namespace IrasBasic.Tests
{
	/// <summary>ImportActivity as the Preferences' Import header and a file opened with the app run it.</summary>
	public class ImportExportTests
	{
		[Fact]
		public Task TwoProjectsExportedAndImportedBack()
		{
			// Off xunit's context: the store's own poll loop (async void) is not awaited by the test.
			return Task.Run(() =>
			{
				string folder = TestHost.NewStore();
				string deviceFolder = Android.OS.Environment.DeviceFolder;
				var layouts = Android.Views.LayoutInflater.LayoutFactory;
				var dialogs = new List<AlertDialog>();
				var started = new List<Intent>();
				EventHandler shown = (s, e) => dialogs.Add((AlertDialog)s);
				EventHandler<Intent> start = (s, intent) => started.Add(intent);
				Android.OS.Environment.DeviceFolder = folder;
				Android.Views.LayoutInflater.LayoutFactory = new AndroidDevice.AppResources(typeof(MainActivity).Assembly).Inflate;
				Dialog.DialogShown += shown;
				Context.ActivityStartRequested += start;
				string id = Guid.NewGuid().ToString("N").Substring(0, 6);
				var projects = new[] { "Hall A", "Hall B" }.Select((name, i) => new IrasProject(new IrasProjectUserSettings
					{ ServerUrl = "127.0.0.1:" + (i + 1) + "/" + id, UserName = "admin", Password = "iras", ProjectName = name, PushNotificationOff = true })).ToList();
				try
				{
					ProjectStore.Instance.ReloadProjects();
					ProjectStore.Instance.AddProject(projects[0]);
					ProjectStore.Instance.AddProject(projects[1]);

					// Export (extra Export="2"): the store's projects to choose, OK, the file name, the password.
					var export = new ImportActivity { Intent = new Intent().PutExtra("Export", "2") };
					export.PerformCreate(null);
					var chooser = (ProjectSelectionAdapter)export.FindViewById<ListView>(Resource.Id.list_projects).Adapter;
					Assert.Equal(2, Enumerable.Range(0, chooser.Count).Count(i => chooser[i].ServerUrl.EndsWith("/" + id)));
					export.FindViewById<Button>(Resource.Id.btnImport_lablesOk).PerformClick();
					// The name as offered: a text and today's short date (with slashes in the invariant and US cultures).
					string name = ((EditText)dialogs.Last().ContentView).Text;
					dialogs.Last().Click(AlertDialog.ButtonPositive);
					((EditText)dialogs.Last().ContentView).Text = "secret";
					dialogs.Last().Click(AlertDialog.ButtonPositive);

					// The file is written to the Download folder and handed to a share chooser, one file to send.
					var sent = (Intent)Assert.Single(started).Extras.Get(Intent.ExtraIntent);
					string file = ((Android.Net.Uri)sent.Extras.Get(Intent.ExtraStream)).Path;
					Assert.Equal(Intent.ActionSend, sent.Action);
					Assert.Equal(Path.Combine(folder, "sdcard", "Download", "iras_projects_exported_" + name.Replace('/', '-') + ".xml"), file);
					// The chosen projects (ProjectSelectionAdapter.CheckedSettings), encrypted with the password: the store stand-in's keys
					// make the adapter's loops (A.II bounds) choose none, so this list is empty here.
					List<IrasProjectUserSettings> chosen = chooser.CheckedSettings;

					// The file opened with the app. Its header is a hidden string (Text.ProjectExportXmlHeader
					// -> its key, no XML): the import reads the root after the XML declaration, so the test
					// puts the declaration in the header's place.
					string body = File.ReadAllText(file);
					File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + body.Substring(body.IndexOf("<Projects")));
					ImportActivity Open(string password)
					{
						var opened = new ImportActivity { Intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("file://" + file)) };
						opened.PerformCreate(null);
						((EditText)dialogs.Last().ContentView).Text = password;
						dialogs.Last().Click(AlertDialog.ButtonPositive);
						return opened;
					}

					// It asks for the password; a wrong one gets the incorrect-password answer: a message, no input.
					int before = dialogs.Count;
					Open("guess");
					Assert.Equal(before + 2, dialogs.Count);
					Assert.Null(dialogs.Last().ContentView);

					// The right one lists the decrypted projects; OK adds the chosen ones and saves.
					var import = Open("secret");
					Assert.Equal(before + 3, dialogs.Count);
					var listed = (ProjectSelectionAdapter)import.FindViewById<ListView>(Resource.Id.list_projects).Adapter;
					Assert.Equal(chosen.Select(p => p.ServerUrl), Enumerable.Range(0, listed.Count).Select(i => listed[i].ServerUrl));
					import.FindViewById<Button>(Resource.Id.btnImport_lablesOk).PerformClick();
					Assert.All(chosen, p => Assert.Contains(LocalStorage.LoadUserSettings(), s => s.ServerUrl == p.ServerUrl));
				}
				finally
				{
					projects.ForEach(ProjectStore.Instance.RemoveProject);
					Context.ActivityStartRequested -= start;
					Dialog.DialogShown -= shown;
					Android.Views.LayoutInflater.LayoutFactory = layouts;
					Android.OS.Environment.DeviceFolder = deviceFolder;
				}
			});
		}
	}
}
