/*
 * Zooms the main camera in steps for desktop play. The zoom comes from the Rewired "ZOOM" axis or,
 * when that axis is 0, from a Lean Touch pinch. It accumulates as a fractional index into steps,
 * and the camera and its stacked cameras ease toward that step's field of view. When the easing
 * finishes, changeValue reports the reached field of view once. Only one instance is kept, through
 * Instance.
 */
using UnityEngine;
using Rewired;
using UnityEngine.XR;
using System;
using Lean.Touch;
using System.Collections.Generic;

public class RENDABEXZoomCamera : MonoBehaviour {
    public static RENDABEXZoomCamera Instance;
    public Action<float> changeValue;

    [SerializeField] [Range(1, 8)]
    private float amp = 4;

    /// <summary>
    /// Field-of-view targets: index 0 is 60 (no zoom) and index 4 is 20.
    /// </summary>
    private float[] steps = { 60, 50, 40, 30, 20 };

    private Camera mainCamera;
    private float currentPovTmp;
    private float currentPov;
    private int currentPovInt;
    private Rewired.Player player;
    private List<LeanFinger> fingers;
    private float pinchScale;
    private bool isZooming;

    private void Awake() {
        if (Instance == null) {
            Instance = this;
        }
        else {
            // Removes only this duplicate component, not its GameObject.
            DestroyImmediate(this);
        }
    }

    // Start is called before the first frame update
    void Start() {
        mainCamera = Camera.main;
        currentPov = 0;
        currentPovTmp = 0;
        // No player is fetched under XR or on Linux, and Update returns immediately without one.
        if (!XRSettings.enabled && Application.platform != RuntimePlatform.LinuxPlayer) {
            this.player = ReInput.players.GetPlayer(0);
        }
    }

    // Update is called once per frame
    void Update() {
        if (this.player == null) {
            return;
        }
        if (player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled == false &&
            Cursor.lockState == CursorLockMode.Locked && Cursor.visible == false) {
            fingers = LeanTouch.GetFingers(false,false,0);
            pinchScale = player.GetAxis("ZOOM") * -1;
            if (pinchScale == 0) {
                pinchScale = LeanGesture.GetPinchScale(fingers);
                // Turns the pinch ratio into a change around zero, e.g. 1.1 becomes 0.1.
                pinchScale--;
            }
            // Example with amp 4: axis 0.25 gives pinchScale -0.25 and adds 1 to the index, moving
            // from 60 toward 50. Values outside the open range 0 to 5 are ignored, so the index
            // stays where it was.
            currentPovTmp = currentPov + (pinchScale * -amp);
            if (currentPovTmp < steps.Length && currentPovTmp > 0) {
                currentPov = currentPovTmp;
            }
            currentPovInt = (int)currentPov;
            if (currentPovInt < steps.Length && currentPovInt >= 0) {
                if (Math.Round(mainCamera.fieldOfView, 2) != Math.Round(steps[currentPovInt], 2)) {
                    // Covers 30% of the remaining gap each frame, until the values match when
                    // rounded to two decimals.
                    mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, steps[currentPovInt], 0.3f);
                    foreach (Camera cameras in mainCamera.GetComponent<CSGUICamera>().cameraStack) {
                        // Each stacked camera eases from the main camera's already-updated value,
                        // not from its own.
                        cameras.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, steps[currentPovInt], 0.3f);
                    }

                    isZooming = true;
                }
                else if (isZooming) {
                    // isZooming makes sure the event fires once per finished zoom, not every
                    // frame.
                    changeValue?.Invoke(steps[currentPovInt]);
                    isZooming = false;
                }
            }
        }
    }
}
