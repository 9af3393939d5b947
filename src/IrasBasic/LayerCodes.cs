namespace IrasBasic
{
	/// <summary>
	/// Tab ids of the alarm screen. The box's display levels ("ebenen") are the dynamic layers,
	/// ids FIRST_DYNAMIC_LAYER up to (not including) DYNAMIC_LAYER_END; the screen's own tabs and
	/// the "no layer" marker lie outside that range so that they never meet a box level.
	/// </summary>
	internal static class LayerCodes
	{
		/// <summary>
		/// No layer: set as the last shown layer to force the next update to reload.
		/// </summary>
		internal const int ILLEGAL_vLAYER = -1;

		internal const int FIRST_DYNAMIC_LAYER = 0;
		internal const int DYNAMIC_LAYER_END = 100;

		internal const int EXTERNALRESPONSE_LAYER = 100;
		internal const int BOXHISTORY_LAYER = 101;
		internal const int REVISION_vLAYER = 102;
	}
}
