/*
 * Offers a static meeting-id lookup that always throws PlatformNotSupportedException when called.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class RENDABEXQuarerexStreamActivator : RENDABEXSingleton<RENDABEXQuarerexStreamActivator>
{
    public static string GetMeetingIdFromHTML()
    {
        throw new PlatformNotSupportedException("GetMeetingIdFromHTML is only supported on WebGL-Builds");
    }
}
