namespace IrasBasic
{
	/// <summary>
	/// Font sizes of the list rows, in the units AndroidExtensions.SetTextSizeDirect takes
	/// (12 is its base size; the screens use 12 for small, 14 for normal and 16 for large text).
	/// </summary>
	internal static class AppConfig
	{
		internal const float FontSizeSmall = 12f;
		internal const float FontSizeMedium = 14f;
	}

	/// <summary>
	/// Size of the large labels of the import screen, for SetTextSizeDirect.
	/// </summary>
	internal static class LargeText
	{
		internal const float TextSize = 16f;
	}
}
