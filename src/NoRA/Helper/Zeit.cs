namespace NoRA.Helper
{
    /// <summary>
    /// Times of the display, in seconds.
    /// </summary>
    public static class Zeit
    {
        /// <summary>
        /// Time without a key press after which the menu or input gives way to the event display.
        /// </summary>
        public const int AnzeigeZeitout = 60;
    }
}
