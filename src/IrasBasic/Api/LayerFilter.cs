namespace IrasBasic.Api
{
	/// <summary>
	/// Values of LevelFilter.InComing and LevelFilter.OutGoing in the history filter.
	/// </summary>
	public static class LayerFilter
	{
		/// <summary>The direction is not filtered.</summary>
		public const int Neutral = 0;
		public const int InComingOnly = 1;
		public const int OutGoingOnly = 2;
	}
}
