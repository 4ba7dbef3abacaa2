using System;
using RENDABEX.i4MEETING.Utility;
using UnityEngine;

public class RENDABEXQuarerexStreamActivator : RENDABEXSingleton<RENDABEXQuarerexStreamActivator>
{
    /// <summary>
    /// Outside WebGL builds this always throws, so callers must guard by platform before asking for
    /// a meeting id.
    /// </summary>
    public static string GetMeetingIdFromHTML()
    {
        throw new PlatformNotSupportedException("GetMeetingIdFromHTML is only supported on WebGL-Builds");
    }
}
