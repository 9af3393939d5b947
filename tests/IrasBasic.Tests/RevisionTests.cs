using System.Threading.Tasks;
using IrasBasic;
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
					project.AlarmModel.OC();
					TestHost.WaitFor(() => TestHost.BoxRevisionMode(box) == 1);
					Assert.Equal(1, TestHost.BoxRevisionMode(box));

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
					TestHost.WaitFor(() => TestHost.BoxRevisionMode(box) == 2);
					project.DoWork();
					Assert.False(project.Api.IsRevsionInBoxActiv);
					Assert.Equal(RevisionState.Finished, project.Api.GetRevisionState());

					// Continue (the tab's continue button) runs it again.
					project.AlarmModel.QC();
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
	}
}
