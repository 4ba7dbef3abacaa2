/*
 * Shows the zoom factor reported by RENDABEXZoomCamera. It subscribes in Start, so the camera's
 * Instance must already be set by its Awake.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RENDABEXZoomValueCanvas : MonoBehaviour {

    public TextMeshProUGUI zoomValue;
    public Image zoomIcon;

    private void Start() {
        RENDABEXZoomCamera.Instance.changeValue += changeValue;
        zoomValue.text = "";
        zoomIcon.enabled = false;
    }

    private void changeValue(float value) {
        if (value == 60) {
            zoomValue.text = "";
            zoomIcon.enabled = false;
        }
        else {
            // The factor is relative to 60, e.g. 30 shows "x2" and 40 shows "x1.5". At 60 the
            // label and icon are hidden.
            zoomValue.text = "x" + (60f / value).ToString();
            zoomIcon.enabled = true;
        }
    }
}
