/*
 * Keeps one static instance, set in Awake, that the other annotation classes reach through static
 * members. It holds a registry of BaseComponent annotations so all can be hidden at once, the
 * display mode and camera references, relay events for RENDABEX image triggers, and a loading
 * tracker that reports progress as media objects finish. Start replaces the serialized camera
 * fields with Camera.main. Static members other than MainCamera need Awake to have run first.
 */
using beldenia.XR_MediaAnnotations.Core;
using beldenia.XR_MediaAnnotations.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace beldenia.XR_MediaAnnotations {
    public class XR_AnnotationManager : MonoBehaviour {

        /*
         * Main Interface : manage spawned UI and providing exposed attributes
        */
        public static XR_AnnotationManager instance;

        /// <summary>
        /// Filled through RegisterComponent and UnregisterComponent. HideAllComponents iterates it
        /// with foreach, so Hide must not register or unregister components while the loop runs.
        /// </summary>
        private List<BaseComponent> mediaAnnotations = new List<BaseComponent>();

        public List<GameObject> loadingMedia = new List<GameObject>();

        [SerializeField] private DisplayModes displayMode;
        [SerializeField] private Camera mainCamera;
        [SerializeField] private Transform centerCameraReference;

        public Action<PrefabTypes, GameObject, float> OnRENDABEXImageTrigger;
        public Action<PrefabTypes, GameObject, float, float> OnRENDABEXImageMultiRefTrigger;
        
        public Action<float> OnLoadingAnnotationMedia;
        public Action OnLoadAnnotationMediaIsDone;

        /// <summary>
        /// Highest progress ratio reported so far; it only rises and is not reset here.
        /// </summary>
        private float loadingPercentage;
        /// <summary>
        /// Total number of media objects ever added. It is never reduced, and as a float it makes
        /// the progress ratio a floating-point division.
        /// </summary>
        private float AddedCount;
        public bool loadingWindow = false;


        public void RENDABEXImageTrigger(PrefabTypes types, GameObject game, float pointer)
        {
            OnRENDABEXImageTrigger?.Invoke(types, game, pointer);
        }

        public void RENDABEXImageMultiRefTrigger(PrefabTypes types, GameObject game, float pointer, float multiRef)
        {
            OnRENDABEXImageMultiRefTrigger?.Invoke(types, game, pointer, multiRef);
        }
        public static DisplayModes DisplayMode { get { return instance.displayMode; } }

        public DisplayModes GetDisplayMode { get { return displayMode; } }
        /// <summary>
        /// Falls back to Camera.main when no manager exists.
        /// </summary>
        public static Camera MainCamera { get { return instance != null ? instance.mainCamera : Camera.main; } }
        public static Transform CenterCameraReference { get { return instance.centerCameraReference; } }

        private void Awake () {
            instance = this;
        }

        private void Start () {
            // A camera tagged MainCamera must exist, or the next line fails.
            mainCamera = Camera.main;
            centerCameraReference = mainCamera.transform;
        }

        /*
         * These methods are called internally by XR_MediaAnnotations
         */

        public static void RegisterComponent (BaseComponent _component) {
            instance.mediaAnnotations.Add(_component);
        }

        public static void UnregisterComponent (BaseComponent _component) {
            // Unregistering a component that is not in the list does nothing.
            if (instance.mediaAnnotations.Contains(_component))
                instance.mediaAnnotations.Remove(_component);
        }

        public static void HideAllComponents () {
            foreach(BaseComponent comp in instance.mediaAnnotations)
                comp.Hide();
        }

        public void AddLoadingAnnotationMedia (GameObject game)
        {
            AddedCount++;
            instance.loadingMedia.Add(game);
        }

        public void RemoveLoadingAnnotationMedia (GameObject game)
        {
            instance.loadingMedia.Remove(game);

            // The ratio is taken after removal, from the count already finished: with 4 added and 3
            // left it is 0.25. The event only fires when the value rises.
            float finishedRatio = (AddedCount - instance.loadingMedia.Count) / AddedCount;
            if (finishedRatio > loadingPercentage)
            {
                loadingPercentage = finishedRatio;
                OnLoadingAnnotationMedia?.Invoke(loadingPercentage);
            }

            
            
            // The done event fires each time a removal leaves the list empty.
            if (loadingMedia.Count ==0)
            {
                OnLoadAnnotationMediaIsDone?.Invoke();

            }


        }


    }
}
