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
				XB.H.CB(new IrasProject(settings));

				var reloaded = XB.H.X();
				var project = Assert.Single(reloaded, p => p.UserSettings.ServerUrl == "127.0.0.1:9");
				Assert.Equal("user", project.UserSettings.UserName);
				Assert.Contains(AF.P(), s => s.ServerUrl == "127.0.0.1:9" && s.Password == "secret");
			});
		}

		[Fact]
		public Task SelectionStaysOnItsProjectWhenAnotherIsRemovedOrTheListIsReadAgain()
		{
			return Task.Run(() =>
			{
				TestHost.NewStore(true);
				var first = TestHost.Project(1);
				XB.H.CB(first);
				XB.H.CB(TestHost.Project(2));
				var third = TestHost.Selected(TestHost.Project(3));

				XB.H.EB(first);
				Assert.Same(third, XB.H.U);

				var reloaded = XB.H.X();
				Assert.Contains(XB.H.U, reloaded);
				Assert.Equal("127.0.0.1:3", XB.H.U.UserSettings.ServerUrl);
			});
		}

		[Fact]
		public Task LookupWhileTheListIsReadAgainNeverFindsItCleared()
		{
			return Task.Run(() =>
			{
				TestHost.NewStore(true);
				XB.H.CB(TestHost.Project(1));
				Exception failure = null;
				var reloads = Task.Run(() =>
				{
					for (int i = 0; i < 200; i++)
					{
						XB.H.X();
					}
				});
				while (!reloads.IsCompleted && failure == null)
				{
					try { XB.H.V("none"); XB.H.W("none"); XB.H.S(); } catch (Exception ex) { failure = ex; }
				}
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
				var project = new IrasProject(new IrasProject(settings).SerializeSettings);
				Assert.Equal(new[] { "ops, hall 2", "se,cret", "127.0.0.1:9" }, new[] { project.UserSettings.UserName, project.UserSettings.Password, project.UserSettings.ServerUrl });
			});
		}
	}
}
