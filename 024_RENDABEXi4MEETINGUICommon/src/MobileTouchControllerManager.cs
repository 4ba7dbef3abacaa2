/*
 * Shows a touch button with the active tool's icon while the laser pointer or select tool is
 * active, and hides the whole touch canvas while the progress dialog is up. Handlers are attached
 * to static events in Start and detached in OnDestroy, so a destroyed instance is no longer
 * called.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.UI.Common
{
    public class MobileTouchControllerManager : MonoBehaviour
    {
        [SerializeField]
        Image ButtonImage;
        [SerializeField]
        Canvas TouchControllerCanvas;
     
        // Start is called before the first frame update
        void Start()
        {
            RENDABEXToolEvents.OnActivLaserpointer_urb += OnToolActive;
            RENDABEXToolEvents.OnInactivLaserpointer += OnToolInactive;
            RENDABEXToolEvents.OnActivSelectTool_urb += OnToolActive;
            RENDABEXToolEvents.OnInactivSelectTool += OnToolInactive;

            RENDABEXProgressDialog.shown += RENDABEXProgressDialog_shown;
            RENDABEXProgressDialog.hidden += RENDABEXProgressDialog_hidden;
        }
        private void OnDestroy()
        {
            RENDABEXToolEvents.OnActivLaserpointer_urb -= OnToolActive;
            RENDABEXToolEvents.OnInactivLaserpointer -= OnToolInactive;

            RENDABEXToolEvents.OnActivSelectTool_urb -= OnToolActive;
            RENDABEXToolEvents.OnInactivSelectTool -= OnToolInactive;

            RENDABEXProgressDialog.shown -= RENDABEXProgressDialog_shown;
            RENDABEXProgressDialog.hidden -= RENDABEXProgressDialog_hidden;
        }
        private void OnToolActive(object ButtonIcon)
        {
            try
            {
                // The icon arrives as object; if it is not a Sprite the cast throws, the error is
                // logged, and the button is still shown below with its previous sprite.
                ButtonImage.sprite = (Sprite)ButtonIcon;
                
            }
            catch (Exception e)
            {
                Debug.Log("Error on MobileTouchControllerManager : " + e.Message);
            }
            ButtonImage.transform.parent.gameObject.SetActive(true);
        }

        private void OnToolInactive()
        {

            // Both tools share one button, so deactivating either clears and hides it.
            ButtonImage.sprite = null;
            ButtonImage.transform.parent.gameObject.SetActive(false);
        }

        private void RENDABEXProgressDialog_shown()
        {
            TouchControllerCanvas.enabled = false;
        }
        private void RENDABEXProgressDialog_hidden()
        {
            TouchControllerCanvas.enabled = true;
        }

    }
}
