using System;
using System.Threading.Tasks;
using A;
using IrasBasic.Activitys;

namespace IrasBasic
{
	/// <summary>
	/// Logged async.
	/// </summary>
	public static class LoggedAsync
	{
		/// <summary>
		/// Do the specified action.
		/// </summary>
		/// <param name="action">Action.</param>
		public static void Do(Action action)
		{
			LoggedAsync.Do(action, null);
		}

		/// <summary>
		/// Do the specified action and is finish.
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="finish">Finish.</param>
		public static void Do(Action action, Action finish)
		{
			// The action runs on a thread-pool task, so the caller returns at once and never sees
			// the exception.
			Task task = new Task(() =>
				{
					try
					{
						if (action != null)
						{
							action();
						}
					}
					catch (Exception ex)
					{
						Logger.Write((LogChannel)II.C(25428), ex.ToString());

						if (MainActivity.Instance != null)
						{
							MainActivity.Instance.UnhandledException(ex);
						}
					}
					finally
					{
						// Finish runs whether or not the action threw, after the exception has
						// been logged.
						if (finish != null)
						{
							finish();
						}
					}
				});

			task.Start();
		}
	}
}
