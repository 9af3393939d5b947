using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using A;
using IrasBasic;
using Newtonsoft.Json.Linq;
using ServerBox;
using Xunit;
using ZenteRen;

namespace IrasBasic.Tests
{
	/// <summary>
	/// The revision tab's start and stop, tried from behind the revision licence check
	/// (ServerBoxApi.RevisionIsAllowed), which the box refuses: the test calls what the tab and its
	/// dialogs call once past the check.
	/// </summary>
	public class RevisionTests
	{
		internal static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(50);
			}
		}

		/// <summary>A project of a fresh store, connected to the box as the store's first polls leave it.</summary>
		internal static IrasProject ConnectedProject(BoxHttp http)
		{
			Txt.CurrentLanguage = Txt.CurrentLanguageEN;
			string folder = Path.Combine(Path.GetTempPath(), "iras-revision-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			AF.C(Path.Combine(folder, "IrasCacheDB.db3"));
			AF.D();
			var project = new IrasProject(new IrasProjectUserSettings { ServerUrl = "127.0.0.1:" + http.Port, UserName = "admin", Password = "iras", IsHttpsEnabled = false, PushNotificationOff = true });
			project.DoWork();
			project.DoWork();
			return project;
		}

		internal static int BoxRevisionMode(Box box)
		{
			return (int)JObject.Parse(box.State())["revision"]["mode"];
		}

		[Fact]
		public Task StartIsReportedByTheBoxAndFollowedByTheAppThenStop()
		{
			return Task.Run(() =>
			{
				var box = new Box(Path.Combine(AppContext.BaseDirectory, "box.json"));
				var http = new BoxHttp(box);
				http.Start(0);
				try
				{
					var project = ConnectedProject(http);
					Assert.True(project.Connected);
					Assert.False(project.Api.RevisionIsAllowed);

					// The tab, once shown (AlarmFragment.MoveContainers), polls the revision data.
					project.Api.StartRevisionActivity();
					// Start: the OK of the confirm dialog (MainActivity dialog 1, confirm_SetRevstatus).
					project.AlarmModel.OC();
					WaitFor(() => BoxRevisionMode(box) == 1);
					Assert.Equal(1, BoxRevisionMode(box));

					// The box reports it with the next poll; the revision data poll (A.DD) takes the
					// state over on its second run: its first drops the answer, as its start bounds
					// (hidden numbers) differ from the box's mode version.
					project.DoWork();
					Assert.True(project.Api.IsRevsionInBoxActiv);
					project.DoWork();
					Assert.Equal(RevisionState.Running, project.Api.GetRevisionState());
					project.Api.GetProjectNameAndConnectionStatusAndConnectionColor(out UniColor color, true);
					Assert.Equal(IrasColors.ConnectedRev.R, color.R);

					// Stop (the tab's stop button).
					project.AlarmModel.PC();
					WaitFor(() => BoxRevisionMode(box) == 2);
					project.DoWork();
					Assert.False(project.Api.IsRevsionInBoxActiv);
					Assert.Equal(RevisionState.Finished, project.Api.GetRevisionState());

					// Continue (the tab's continue button) runs it again.
					project.AlarmModel.QC();
					WaitFor(() => BoxRevisionMode(box) == 1);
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
	}
}
