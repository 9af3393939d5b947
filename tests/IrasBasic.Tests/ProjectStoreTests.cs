/*
 * Tests of ProjectStore: a project added is saved and read back with its settings, the selection
 * survives removals and reloads, lookups run safely while the list is reloaded, and a settings
 * string keeps commas intact. Each test runs on the thread pool and begins with a fresh store from
 * TestHost.NewStore.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using A;
using IrasBasic;
using Xunit;

namespace IrasBasic.Tests
{
	public class ProjectStoreTests
	{
		[Fact]
		public Task AddedProjectIsSavedInSqliteAndReadBack()
		{
			// Off xunit's context: the store's own poll loop (async void) is not awaited by the test.
			return Task.Run(() =>
			{
				TestHost.NewStore();

				var settings = new IrasProjectUserSettings { ServerUrl = "127.0.0.1:9", UserName = "user", Password = "secret"};
				ProjectStore.Instance.AddProject(new IrasProject(settings));

				// ReloadProjects reads the projects again from storage, so finding the project
				// here shows it was written there, not only kept in memory.
				var reloaded = ProjectStore.Instance.ReloadProjects();
				var project = Assert.Single(reloaded, p => p.UserSettings.ServerUrl == "127.0.0.1:9");
				Assert.Equal("user", project.UserSettings.UserName);
				Assert.Contains(LocalStorage.LoadUserSettings(), s => s.ServerUrl == "127.0.0.1:9" && s.Password == "secret");
			});
		}

		[Fact]
		public Task SelectionStaysOnItsProjectWhenAnotherIsRemovedOrTheListIsReadAgain()
		{
			return Task.Run(() =>
			{
				TestHost.NewStore(true);
				var first = TestHost.Project(1);
				ProjectStore.Instance.AddProject(first);
				ProjectStore.Instance.AddProject(TestHost.Project(2));
				var third = TestHost.Selected(TestHost.Project(3));

				// Removing an earlier entry shifts the list, yet the selection must stay on the
				// same object, the third project.
				ProjectStore.Instance.RemoveProject(first);
				Assert.Same(third, ProjectStore.Instance.SelectedProject);

				// After a reload the selection must be one of the new list's entries and still be
				// the project whose URL ends in port 3.
				var reloaded = ProjectStore.Instance.ReloadProjects();
				Assert.Contains(ProjectStore.Instance.SelectedProject, reloaded);
				Assert.Equal("127.0.0.1:3", ProjectStore.Instance.SelectedProject.UserSettings.ServerUrl);
			});
		}

		[Fact]
		public Task LookupWhileTheListIsReadAgainNeverFindsItCleared()
		{
			return Task.Run(() =>
			{
				TestHost.NewStore(true);
				ProjectStore.Instance.AddProject(TestHost.Project(1));
				Exception failure = null;
				// Two hundred reloads run on a second pool thread while this loop calls the
				// lookups and PollProjects; the first exception is kept and ends the loop.
				var reloads = Task.Run(() =>
				{
					for (int i = 0; i < 200; i++)
					{
						ProjectStore.Instance.ReloadProjects();
					}
				});
				while (!reloads.IsCompleted && failure == null)
				{
					try { ProjectStore.Instance.ProjectByBoxIdentifier("none"); ProjectStore.Instance.ProjectById("none"); ProjectStore.Instance.PollProjects(); } catch (Exception ex) { failure = ex; }
				}
				// Wait also rethrows any exception from the reload task.
				reloads.Wait();
				Assert.Null(failure);
			});
		}

		[Fact]
		public Task SettingsStringReadsBackCommasAndAll()
		{
			return Task.Run(() =>
			{
				TestHost.NewStore();
				var settings = new IrasProjectUserSettings { ServerUrl = "127.0.0.1:9", UserName = "ops, hall 2", Password = "se,cret" };
				// The project is rebuilt from another project's SerializeSettings string; the
				// commas in the user name and password must not split the fields.
				var project = new IrasProject(new IrasProject(settings).SerializeSettings);
				Assert.Equal(new[] { "ops, hall 2", "se,cret", "127.0.0.1:9" }, new[] { project.UserSettings.UserName, project.UserSettings.Password, project.UserSettings.ServerUrl });
			});
		}
	}
}
