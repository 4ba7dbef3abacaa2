using System;
using System.Web;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Utility;
using UnityEngine;

public class RENDABEXQuarerexStreamActivator : RENDABEXSingleton<RENDABEXQuarerexStreamActivator>
{
    /// <summary>
    /// Outside WebGL builds this always throws, so callers must guard by platform before asking for
    /// a meeting id. On WebGL the id is the one the page's address names (?meetingid=…), or null
    /// when it names none.
    /// </summary>
    public static string GetMeetingIdFromHTML()
    {
        if (!RENDABEXPlatformHelper.IsWebGL)
        {
            throw new PlatformNotSupportedException("GetMeetingIdFromHTML is only supported on WebGL-Builds");
        }

        Uri page;
        if (!Uri.TryCreate(Application.absoluteURL, UriKind.Absolute, out page))
        {
            return null;
        }
        return HttpUtility.ParseQueryString(page.Query)["meetingid"];
    }
}
