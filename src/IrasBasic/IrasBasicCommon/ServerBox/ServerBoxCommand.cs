namespace IrasBasic.IrasBasicCommon.ServerBox
{
    /// <summary>
    /// Command names for ServerBoxApi.ExecuteCommand.
    /// </summary>
    public static class ServerBoxCommand
    {
        /// <summary>
        /// An operator command (Bedienung) for the panel; the value is the command number.
        /// </summary>
        public const string SendBedienung = "SendBedienung";
    }
}
