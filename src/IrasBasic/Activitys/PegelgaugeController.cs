namespace IrasBasic.Activitys
{
	/// <summary>
	/// Controller of the level gauge ("Pegel") surface. The alarm screen starts its surface work
	/// once, when it is first set up. No layout of this app holds a gauge surface, so starting
	/// only records that the work was started.
	/// </summary>
	internal sealed class PegelgaugeController
	{
		private static PegelgaugeController mainContext;
		private bool surfaceWorkStarted;

		/// <summary>
		/// The one controller, created on first use.
		/// </summary>
		internal static PegelgaugeController MainContext
		{
			get
			{
				if (mainContext == null)
				{
					mainContext = new PegelgaugeController();
				}
				return mainContext;
			}
		}

		internal void StartSurfaceWork()
		{
			surfaceWorkStarted = true;
		}
	}
}
