/*
 * Singleton that keeps the scene's annotation components in a list so they can all be hidden at
 * once. It also supplies the camera used for screen projection and relays image trigger calls to
 * subscribed delegates. It tracks media that is still loading: each added object raises a batch
 * count. Each removal publishes a rising loaded fraction, and a completion event is raised when
 * the list empties.
 */
using System.Collections.Generic;
using RENDABEX.i4MEETING.PlayerEvents;
using beldenia.XR_MediaAnnotations.Core;
using beldenia.XR_MediaAnnotations.UI;
using UnityEngine;
using RENDABEX.i4MEETING.Utility;

namespace beldenia.XR_MediaAnnotations
{
    public class XR_AnnotationManager : RENDABEXSingleton<XR_AnnotationManager>
    {
        /// <summary>
        /// Filled by RegisterComponent and emptied by UnregisterComponent; HideAllComponents calls
        /// Hide on each entry.
        /// </summary>
        private List<BaseComponent> mediaAnnotations = new List<BaseComponent>();

        public List<GameObject> loadingMedia = new List<GameObject>();

        public System.Action<PrefabTypes, GameObject, float> OnRENDABEXImageTrigger;
        public System.Action<PrefabTypes, GameObject, float, float> OnRENDABEXImageMultiRefTrigger;

        public void RENDABEXImageTrigger(PrefabTypes types, GameObject game, float pointer) => OnRENDABEXImageTrigger?.Invoke(types, game, pointer);

        public void RENDABEXImageMultiRefTrigger(PrefabTypes types, GameObject game, float pointer, float multiRef) => OnRENDABEXImageMultiRefTrigger?.Invoke(types, game, pointer, multiRef);

        [SerializeField]
        private DisplayModes displayMode;
        [SerializeField]
        private Camera mainCamera;

        public static DisplayModes DisplayMode { get => Instance.displayMode; }
        public DisplayModes GetDisplayMode { get => displayMode; }
        public static Camera MainCamera
        {
            // Falls back to Camera.main when no manager instance exists.
            get
            {
                if (XR_AnnotationManager.Instance != null)
                {
                    return XR_AnnotationManager.Instance.mainCamera;
                }
                else
                {
                    return Camera.main;
                }
            }
        }
        public static Transform CenterCameraReference { get => Camera.main.transform; }

        private void Start()
        {
            // Replaces any camera assigned in the inspector with Camera.main.
            mainCamera = Camera.main;
        }

        public static void RegisterComponent(BaseComponent _component)
        {
            Instance.mediaAnnotations.Add(_component);
        }

        public static void UnregisterComponent(BaseComponent _component)
        {
            // The null check lets unregistering proceed when no manager exists.
            if (XR_AnnotationManager.Instance != null)
            {
                if (XR_AnnotationManager.Instance.mediaAnnotations.Contains(_component))
                {
                    XR_AnnotationManager.Instance.mediaAnnotations.Remove(_component);
                }
            }
        }

        public static void HideAllComponents()
        {
            foreach (BaseComponent _annotation in Instance.mediaAnnotations)
            {
                _annotation.Hide();
            }
        }

        private float loadingPercentage;
        /// <summary>
        /// Number of media objects added since the list last emptied. It is a float so the loaded
        /// fraction below divides without truncation.
        /// </summary>
        private float AddedCount;

        public bool loadingWindow = false;

        public void AddLoadingAnnotationMedia(GameObject game)
        {
            AddedCount += 1;
            Instance.loadingMedia.Add(game);
        }
        public void RemoveLoadingAnnotationMedia(GameObject game)
        {

            // The loaded share is measured after removal and is reported only when it goes above the
            // highest value seen in this batch. The counts reset when the list becomes empty.
            Instance.loadingMedia.Remove(game);
            // Example: with 4 added and 3 still loading, the fraction is 1 - 3/4 = 0.25, which is
            // reported because it exceeds the previous 0. The last removal gives 1, after which
            // the counts reset and completion is raised.
            float loaded = 1f - (Instance.loadingMedia.Count / AddedCount);
            if (loaded > loadingPercentage)
            {
                loadingPercentage = loaded;
                RENDABEXAnnotationEvents.LoadingAnnotationMedia(loadingPercentage);
            }
            if (loadingMedia.Count == 0)
            {
                AddedCount = 0;
                loadingPercentage = 0;
                RENDABEXAnnotationEvents.LoadAnnotationMediaIsDone();
            }
        }
    }
}
