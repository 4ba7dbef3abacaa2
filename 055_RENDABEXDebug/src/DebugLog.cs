using UnityEngine;

namespace RENDABEXDebug
{
    /// <summary>
    /// The trace of the model import steps (prefab replacement, doors and gates), written to the
    /// engine's log.
    /// </summary>
    public static class DebugLog
    {
        public static void LogMess(string message)
        {
            Debug.Log(message);
        }
    }
}
