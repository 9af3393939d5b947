namespace IrasBasic.Activitys
{
	/// <summary>
	/// State left for the revision dialogs that MainActivity shows.
	/// </summary>
	internal static class RevisionDialogs
	{
		/// <summary>
		/// The revision the revision export was opened for: the poll id the alarm screen showed, or
		/// the revision picked in the revision list.
		/// </summary>
		internal static int PollId;
	}
}
