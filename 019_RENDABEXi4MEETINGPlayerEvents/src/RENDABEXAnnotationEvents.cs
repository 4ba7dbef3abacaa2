/*
 * Static events for annotation media. A loader reports progress through LoadingAnnotationMedia and
 * signals the end through LoadAnnotationMediaIsDone, while SyncAnnotationUpdate passes a string on
 * to its subscribers. Each raise method is a no-op without subscribers, and each
 * RemoveAllListeners method detaches every handler of its event.
 */
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXAnnotationEvents
    {
        public static event Action<float> OnLoadingAnnotationMedia;
        /// <summary>
        /// The float goes to handlers unchanged. No range is checked or clamped here, so listeners
        /// get whatever scale the caller uses.
        /// </summary>
        public static void LoadingAnnotationMedia(float progress) { OnLoadingAnnotationMedia?.Invoke(progress); }
        public static void LoadingAnnotationMediaRemoveAllListeners()
        {
            if (OnLoadingAnnotationMedia != null)
            {
                foreach (Action<float> action in OnLoadingAnnotationMedia.GetInvocationList())
                {
                    OnLoadingAnnotationMedia -= action;
                }
            }
        }


        public static event Action OnLoadAnnotationMediaIsDone;
        public static void LoadAnnotationMediaIsDone() { OnLoadAnnotationMediaIsDone?.Invoke(); }
        public static void LoadAnnotationMediaIsDoneRemoveAllListeners()
        {
            if (OnLoadAnnotationMediaIsDone != null)
            {
                foreach (Action action in OnLoadAnnotationMediaIsDone.GetInvocationList())
                {
                    OnLoadAnnotationMediaIsDone -= action;
                }
            }
        }


        public static event Action<string> OnSyncAnnotationUpdate;
        /// <summary>
        /// The value string is relayed as is; this class does not parse it.
        /// </summary>
        public static void SyncAnnotationUpdate(string value) { OnSyncAnnotationUpdate?.Invoke(value); }
        public static void SyncAnnotationUpdateRemoveAllListeners()
        {
            if (OnSyncAnnotationUpdate != null)
            {
                foreach (Action<string> action in OnSyncAnnotationUpdate.GetInvocationList())
                {
                    OnSyncAnnotationUpdate -= action;
                }
            }
        }
    }
}
