/*
 * Lets a pinch gesture resize a RawImage while its canvas is in a screen-space mode. When the
 * canvas returns to world space, the size taken on entering screen space is put back. isScreen
 * remembers the last mode seen, so both steps happen only once per transition.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Lean.Touch;
using Rewired;
using UnityEngine.XR;

public class RENDABEXZoomWithMouse : MonoBehaviour {

    [SerializeField] private RawImage image;
    [SerializeField] private Canvas canvas;

    private Player player;
    private RectTransform rectTransform;
    private Vector2 size;
    private Vector2 startSize;

    public bool IgnoreStartedOverGui;
    public bool IgnoreIsOverGui;

    private bool isScreen = false;

    private float pinchScale;

    // Use this for initialization
    void Start () {

        if(!XRSettings.enabled)
            player = ReInput.players.GetPlayer(0);

        rectTransform = image.GetComponent<RectTransform>();
        initialize();
    }

    public void initialize() {
        size = rectTransform.sizeDelta;
        startSize = size;
    }

    // Update is called once per frame
    void Update ()
    {
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            // Takes the size on the first screen-space frame, before any pinching.
            if (!isScreen)
            {
                isScreen = true;
                initialize();
            }

            List<LeanFinger> fingers = LeanTouch.GetFingers(IgnoreStartedOverGui, IgnoreIsOverGui);
            pinchScale = LeanGesture.GetPinchScale(fingers);

            // A scale of exactly 1 means no pinch this frame. Otherwise both sides change by the
            // same factor, so 0.9 turns 200x100 into 180x90.
            if (pinchScale != 1f)
            {
                Debug.Log(string.Format("pinchScale: {0}", pinchScale));
                size = rectTransform.sizeDelta;
                size.x *= pinchScale;
                size.y *= pinchScale;
                rectTransform.sizeDelta = size;
            }
        }

        if (canvas.renderMode == RenderMode.WorldSpace)
        {
            if (isScreen)
            {
                rectTransform.sizeDelta = startSize;
                isScreen = false;
            }            
        }
    }
}
