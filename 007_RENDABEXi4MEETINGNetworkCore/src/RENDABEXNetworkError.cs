namespace RENDABEX.i4MEETING.Network.Core
{
    /// <summary>
    /// Static, so a recorded reason lasts until overwritten; OnClientError fills it only while
    /// ShortNetworkError is still Nothing.
    /// </summary>
    public static class RENDABEXNetworkError
    {
        public static string DisconnectReason { get; set; }

        /// <summary>
        /// Set this to show an additional reason for Network ending.
        /// </summary>
        public static RENDABEXShortNetworkError ShortNetworkError { get; set; }
    }
}
