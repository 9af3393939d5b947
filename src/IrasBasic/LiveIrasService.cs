using System;

namespace IrasBasic
{
	/// <summary>
	/// Live trace of the event polling: messages go to the app log, and IrasActiv tells whether
	/// the app is in the foreground.
	/// </summary>
	public sealed class LiveIrasService
	{
		private static readonly LiveIrasService instance = new LiveIrasService();

		private LiveIrasService()
		{
		}

		public static LiveIrasService getInstance
		{
			get { return instance; }
		}

		public bool IrasActiv
		{
			get { return Database.IsForeground; }
		}

		public void Live(string message)
		{
			Logger.Write(A.LogChannel.Debug, message);
		}

		public void IrasError(string message)
		{
			Logger.Write(A.LogChannel.Error, message);
		}

		public void IrasError(Exception ex)
		{
			IrasError(ex.ToString());
		}
	}
}
