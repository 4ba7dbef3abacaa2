/*
 * Holds a process-wide table of context values under fixed keys, filled by the Set methods and
 * exposed read-only. It also holds a flag that turns crash reports on.
 */
using System.Collections.Generic;

namespace RENDABEX.i4MEETING.Utility
{
    /// <summary>
    /// The session context that goes with logs and crash reports: web service, meeting, role and
    /// the kind of program running.
    /// </summary>
    public static class RENDABEXDiagnostic
    {
        /// <summary>
        /// Each key holds its last value, and setting it again overwrites it. Bools are stored as
        /// "True" or "False".
        /// </summary>
        private static readonly Dictionary<string, string> context = new Dictionary<string, string>();

        /// <summary>
        /// This is a view of the same dictionary, so readers see later changes.
        /// </summary>
        public static IReadOnlyDictionary<string, string> Context => context;

        public static bool CrashReportsEnabled { get; private set; }

        private static void Set(string key, string value)
        {
            context[key] = value;
        }

        public static void SetWebservice(string webservice) => Set("Webservice", webservice);
        public static void SetMeetingID(string meetingID) => Set("MeetingID", meetingID);
        public static void SetIsDevelopment(bool isDevelopment) => Set("IsDevelopment", isDevelopment.ToString());
        public static void SetIsServer(bool isServer) => Set("IsServer", isServer.ToString());
        public static void SetIsVoiceActive(bool isVoiceActive) => Set("IsVoiceActive", isVoiceActive.ToString());
        public static void SetIsPresenter(bool isPresenter) => Set("IsPresenter", isPresenter.ToString());

        /// <summary>
        /// The class only ever sets the flag to true; nothing in it turns the flag off.
        /// </summary>
        public static void EnableCrashReports()
        {
            CrashReportsEnabled = true;
        }
    }
}
