/*
 * Static events that drive the player interface: opening the menu, abuse report, Poi and users
 * overviews and tool window, closing the Poi overview and tool window, setting up the player UI
 * and how-to, updating the how-to, and resetting player prefs. None of them carries data. Each
 * raise method calls the subscribed handlers synchronously and does nothing when there are none.
 * Each event has a RemoveAllListeners method that removes handlers one at a time from a snapshot
 * of the invocation list, leaving the event null.
 */
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXUiEvents
    {
        public static event Action OnOpenMenu;
        /// <summary>
        /// Handlers run in the order they subscribed. An exception in one handler stops the rest
        /// and reaches the caller of OpenMenu.
        /// </summary>
        public static void OpenMenu() { OnOpenMenu?.Invoke(); }
        public static void OpenMenuRemoveAllListeners()
        {
            if (OnOpenMenu != null)
            {
                foreach (Action action in OnOpenMenu.GetInvocationList())
                {
                    OnOpenMenu -= action;
                }
            }
        }

        public static event Action OnOpenAbuseReport;
        public static void OpenAbuseReport() { OnOpenAbuseReport?.Invoke(); }
        public static void OpenAbuseReportRemoveAllListeners()
        {
            if (OnOpenAbuseReport != null)
            {
                foreach (Action action in OnOpenAbuseReport.GetInvocationList())
                {
                    OnOpenAbuseReport -= action;
                }
            }
        }

        public static event Action OnOpenPoiOverview;
        /// <summary>
        /// Opening and closing the Poi overview are separate events, so a listener must subscribe
        /// to ClosePoiOverview as well to learn when the overview is closed.
        /// </summary>
        public static void OpenPoiOverview() { OnOpenPoiOverview?.Invoke(); }
        public static void OpenPoiOverviewRemoveAllListeners()
        {
            if (OnOpenPoiOverview != null)
            {
                foreach (Action action in OnOpenPoiOverview.GetInvocationList())
                {
                    OnOpenPoiOverview -= action;
                }
            }
        }

        public static event Action OnOpenUsersOverview;
        public static void OpenUsersOverview() { OnOpenUsersOverview?.Invoke(); }
        public static void OpenUsersOverviewRemoveAllListeners()
        {
            if (OnOpenUsersOverview != null)
            {
                foreach (Action action in OnOpenUsersOverview.GetInvocationList())
                {
                    OnOpenUsersOverview -= action;
                }
            }
        }

        public static event Action OnClosePoiOverview;
        public static void ClosePoiOverview() { OnClosePoiOverview?.Invoke(); }
        public static void ClosePoiOverviewRemoveAllListeners()
        {
            if (OnClosePoiOverview != null)
            {
                foreach (Action action in OnClosePoiOverview.GetInvocationList())
                {
                    OnClosePoiOverview -= action;
                }
            }
        }

        public static event Action OnOpenToolWindow;
        /// <summary>
        /// OpenToolWindow and CloseToolWindow share no state here, so nothing in this class
        /// prevents two opens in a row.
        /// </summary>
        public static void OpenToolWindow() { OnOpenToolWindow?.Invoke(); }
        public static void OpenToolWindowRemoveAllListeners()
        {
            if (OnOpenToolWindow != null)
            {
                foreach (Action action in OnOpenToolWindow.GetInvocationList())
                {
                    OnOpenToolWindow -= action;
                }
            }
        }

        public static event Action OnCloseToolWindow;
        public static void CloseToolWindow() { OnCloseToolWindow?.Invoke(); }
        public static void CloseToolWindowRemoveAllListeners()
        {
            if (OnCloseToolWindow != null)
            {
                foreach (Action action in OnCloseToolWindow.GetInvocationList())
                {
                    OnCloseToolWindow -= action;
                }
            }
        }

        public static event Action OnInitPlayerUi;
        /// <summary>
        /// InitPlayerUI raises OnInitPlayerUi. The method and the event spell UI in different case,
        /// so subscribers use the event's spelling.
        /// </summary>
        public static void InitPlayerUI() { OnInitPlayerUi?.Invoke(); }
        public static void InitPlayerUIRemoveAllListeners()
        {
            if (OnInitPlayerUi != null)
            {
                foreach (Action action in OnInitPlayerUi.GetInvocationList())
                {
                    OnInitPlayerUi -= action;
                }
            }
        }

        public static event Action OnInitHowTo;
        /// <summary>
        /// InitHowTo and UpdateHowTo are distinct events, so handlers attached to one are not
        /// called by the other.
        /// </summary>
        public static void InitHowTo() { OnInitHowTo?.Invoke(); }
        public static void InitHowToRemoveAllListeners()
        {
            if (OnInitHowTo != null)
            {
                foreach (Action action in OnInitHowTo.GetInvocationList())
                {
                    OnInitHowTo -= action;
                }
            }
        }

        public static event Action OnUpdateHowTo;
        public static void UpdateHowTo() { OnUpdateHowTo?.Invoke(); }
        public static void UpdateHowToRemoveAllListeners()
        {
            if (OnUpdateHowTo != null)
            {
                foreach (Action action in OnUpdateHowTo.GetInvocationList())
                {
                    OnUpdateHowTo -= action;
                }
            }
        }

        public static event Action OnResetPlayerPrefs;
        /// <summary>
        /// Only announces the reset. This class touches no stored preferences itself, so any
        /// clearing happens in the handlers.
        /// </summary>
        public static void ResetPlayerPrefs() { OnResetPlayerPrefs?.Invoke(); }
        /// <summary>
        /// Clearing this event while a ResetPlayerPrefs call is running does not stop that call,
        /// because the invoke already holds its own delegate reference.
        /// </summary>
        public static void ResetPlayerPrefsRemoveAllListeners()
        {
            if (OnResetPlayerPrefs != null)
            {
                foreach (Action action in OnResetPlayerPrefs.GetInvocationList())
                {
                    OnResetPlayerPrefs -= action;
                }
            }
        }
    }
}
