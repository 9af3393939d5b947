using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using A;
using IrasBasic.Activitys;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using ZenteRen;

namespace IrasBasic.Tests
{
	/// <summary>The ProjectSettings page as ProjectSettingsActivity shows it: add, edit and deactivate a project.</summary>
	public class ProjectSettingsTests
	{
		private static T Field<T>(ProjectSettingsPage page, string name)
		{
			return (T)typeof(ProjectSettingsPage).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
		}

		/// <summary>The page ProjectSettingsActivity.OnCreate builds for the extra boxid, shown as the device shows it.</summary>
		private static ProjectSettingsPage Open(string boxid)
		{
			var page = new ProjectSettingsPage(new ProjectSettingsActivity(), ProjectStore.Instance.ProjectByBoxIdentifier(boxid));
			typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(page, true);
			return page;
		}

		[Fact]
		public Task SavedProjectIsStoredEditedAndDeactivated()
		{
			// Off xunit's context: the page waits for the connection on the pool (async void).
			return Task.Run(() =>
			{
				Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
				TestHost.NewStore(true);
				var box = TestHost.StartBox();
				string url = "127.0.0.1:" + box.Port;
				// A stored project of an earlier test on a box that had this port would be a duplicate.
				foreach (IrasProject old in ProjectStore.Instance.GetProjects().Where(p => p.UserSettings.ServerUrl == url).ToList())
				{
					ProjectStore.Instance.RemoveProject(old);
				}
				var alerts = new System.Collections.Generic.List<string>();
				MessagingCenter.Subscribe<Page, AlertArguments>(alerts, "Xamarin.SendAlert", (p, a) => { alerts.Add(a.Message); a.SetResult(true); });
				try
				{
					// Add: the headline opens the page with an empty boxid. Saved empty, the page answers itself
					// and stays open.
					var page = Open(string.Empty);
					Field<Button>(page, "saveButton").SendClicked();
					Assert.Equal(new[] { Txt.Get(Text.FillAllFields) }, alerts);
					TestHost.WaitFor(() => Field<ProjectSettingsActivity>(page, "launcher").IsFinishing, 10);
					Assert.False(Field<ProjectSettingsActivity>(page, "launcher").IsFinishing);
					// Filled in and saved.
					Field<MyEntry>(page, "serverUrlEntry").Text = url;
					Field<MyEntry>(page, "userNameEntry").Text = "admin";
					Field<MyEntry>(page, "passwordEntry").Text = "iras";
					Field<Button>(page, "saveButton").SendClicked();
					Field<Button>(page, "closeButton").SendClicked();
					IrasProject project = Assert.Single(ProjectStore.Instance.GetProjects(), p => p.UserSettings.ServerUrl == url);
					Assert.Contains(LocalStorage.LoadUserSettings(), s => s.ServerUrl == url && s.UserName == "admin" && s.Password == "iras" && !s.IsHttpsEnabled);

					// Connected (ProjectStore's poll), it is opened by its box identifier; editing it changes it.
					project.DoWork();
					Assert.True(project.Connected);
					page = Open("SBX0004211");
					Field<Switch>(page, "onlyAlarmSwitch").IsToggled = true;
					Field<Button>(page, "saveButton").SendClicked();
					Field<Button>(page, "closeButton").SendClicked();
					project = Assert.Single(ProjectStore.Instance.GetProjects(), p => p.UserSettings.ServerUrl == url);
					Assert.Contains(LocalStorage.LoadUserSettings(), s => s.ServerUrl == url && s.NofifyOnlyFire);

					// Deactivate (confirmed) removes it.
					project.DoWork();
					Field<Button>(Open("SBX0004211"), "deactivateButton").SendClicked();
					Assert.DoesNotContain(ProjectStore.Instance.GetProjects(), p => p.UserSettings.ServerUrl == url);
					Assert.DoesNotContain(LocalStorage.LoadUserSettings(), s => s.ServerUrl == url);
				}
				finally
				{
					MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, "Xamarin.SendAlert");
					box.Stop();
				}
			});
		}
	}
}
