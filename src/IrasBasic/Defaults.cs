namespace IrasBasic
{
    /// <summary>
    /// Keys of the media cache (LocalStorage.GetFileIfNeeded/GetFileIfNeededAsync). The source does not hold their values; the suffixes
    /// only have to differ from each other, so a photo and a video snapshot of one URL get their
    /// own rows, and the replacement string is a marker no box sends as a snapshot URL.
    /// </summary>
    internal static class Defaults
    {
        internal const string PhotoSnapshotSuffix = "#photo=snapshot";
        internal const string VideoSnapshotSuffix = "#video=snapshot";
        internal const string JPSnapshotReplacementString = "snapshot:replace";
    }
}
