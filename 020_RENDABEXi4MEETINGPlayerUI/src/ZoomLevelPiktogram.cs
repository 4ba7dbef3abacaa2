/*
 * Shows a zoom pictogram made of four level images, all hidden in Start. setZoomLevel hides all
 * four and then lights a cumulative set, so smaller values show more images.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RENDABEX.i4MEETING.PlayerUI
{
    public class ZoomLevelPiktogram : MonoBehaviour
    {
        [SerializeField]
        private Image Level1Image;

        [SerializeField]
        private Image Level2Image;

        [SerializeField]
        private Image Level3Image;

        [SerializeField]
        private Image Level4Image;

        void Start()
        {

            Level1Image.enabled = false;
            Level2Image.enabled = false;
            Level3Image.enabled = false;
            Level4Image.enabled = false;

        }

        public void setZoomLevel(float value)
        {
            Level1Image.enabled = false;
            Level2Image.enabled = false;
            Level3Image.enabled = false;
            Level4Image.enabled = false;
            // Matches exact float values only, so a value such as 25 or 20.5 hits no case and
            // leaves every image hidden.
            switch(value)
            {
                // Each case jumps to the next larger one, so 30 enables Level3, Level2 and Level1.
                case 20:
                    Level4Image.enabled = true;
                    goto case 30;
                case 30:
                    Level3Image.enabled = true;
                    goto case 40;
                case 40:
                    Level2Image.enabled = true;
                    goto case 50;
                case 50:
                    Level1Image.enabled = true;

                    break;
            }

        }
    }
}
