namespace IrasBasic
{
	/// <summary>
	/// A project's log (IrasProject.AppLogging): writes to the app log (Logger.Write) with the project's
	/// name in front, so lines of several boxes can be told apart.
	/// </summary>
	internal sealed class ProjectLogging
	{
		private readonly IrasProject project;

		internal ProjectLogging(IrasProject project)
		{
			this.project = project;
		}

		internal void Log(string tag, string message)
		{
			Logger.Write(A.LogChannel.Info, "[" + this.project.ProjectName + "] " + tag + ": " + message);
		}

		internal void Log(string message)
		{
			Logger.Write(A.LogChannel.Info, "[" + this.project.ProjectName + "] " + message);
		}

		internal void LogException(string message)
		{
			Logger.Write(A.LogChannel.Error, "[" + this.project.ProjectName + "] " + message);
		}
	}
}
