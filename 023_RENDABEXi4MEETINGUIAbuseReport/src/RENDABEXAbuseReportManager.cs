/*
 * Opens the abuse report dialog from a prefab when the UI open event fires and destroys it on
 * request. The event subscription lasts only while the manager is enabled.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using UnityEngine;

namespace RENDABEX.i4MEETING.UI.AbuseReport
{
    public class RENDABEXAbuseReportManager : RENDABEXSingleton<RENDABEXAbuseReportManager>
    {
        [SerializeField] GameObject AbuseReportPrefab;
        private GameObject AbuseReportGop;

        private void OnEnable()
        {
            RENDABEXUiEvents.OnOpenAbuseReport += RENDABEXUiEvents_OnOpenAbuseReport;
        }

        void RENDABEXUiEvents_OnOpenAbuseReport()
        {
            // Keeps at most one dialog: open events that arrive while one exists are ignored.
            if (AbuseReportGop == null)
            {
                AbuseReportGop = Instantiate(AbuseReportPrefab);
            }
        }

        private void OnDisable()
        {
            RENDABEXUiEvents.OnOpenAbuseReport -= RENDABEXUiEvents_OnOpenAbuseReport;
        }
        
        public void CloseAbuseReport()
        {
            if (AbuseReportGop != null)
            {
                Destroy(AbuseReportGop);
            }

            // Cleared so that the next open event creates a fresh dialog.
            AbuseReportGop = null;
        }
        
    }
}
