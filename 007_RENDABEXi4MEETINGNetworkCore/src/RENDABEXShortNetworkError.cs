/*
 * Codes naming why a connection ended; zero, Nothing, marks that no reason has been recorded yet.
 */
namespace RENDABEX.i4MEETING.Network.Core
{
    public enum RENDABEXShortNetworkError
    {
        Nothing = 0,
        InvalidSend = 1,
        InvalidReceive = 2,
        Timeout = 3,
        ConnectionClosed = 4,
        Congestion = 5,
        DnsResolve = 6,
        Unexpected = 7,
        Refused = 8,
        Kicked = 9,
        MeetingShutdown = 10
    }
}
