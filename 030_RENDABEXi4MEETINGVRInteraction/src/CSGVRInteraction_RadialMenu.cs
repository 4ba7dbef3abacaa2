using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.VR.Interaction
{
    /// <summary>
    /// Static shared state with no instance or locking; every reader and writer sees the same
    /// fields, so whichever caller writes last wins.
    /// </summary>
    public static class CSGVRInteraction_RadialMenu
    {
        public static Action menueOpened;   // Raised when the Radial Menu opens
        public static Action menueClosed;       // Raised when the Radial Menu closes

        public static bool menuePressed = false; // Menue Button is first pressed
        public static bool menueReleased = false;   // Menue Button is released

        public static GameObject leftController; // Left Controller
        public static GameObject rightController; // Right Controller


        /// <summary>
        /// Nullable: null means no selection press has been recorded yet, and setSelectionPressed
        /// only ever sets true here.
        /// </summary>
        public static bool? selectPressed = null; //Select button is pressed

        public static Vector2 Input = Vector2.zero; //Selection Input Actions
        public static bool? leftRight = false;

        public static void SetleftRight(bool leftright)
        {
            leftRight = leftright;
        }

        public static Ray RightRay //Right Controller View Ray
        {
            get
            {
                // Throws if rightController was never assigned; the ray starts at the controller
                // and points along its forward axis.
                return new Ray(rightController.transform.position, rightController.transform.forward);
            }
        }

        public static Ray LeftRay //Left Controller View Ray
        {
            get
            {
                // Throws if leftController was never assigned.
                return new Ray(leftController.transform.position, leftController.transform.forward);
            }
        }

        

        

        

        // <summary>
        //  Method to Open radial Menu
        // <summary>

        public static void openRadialMenuVR()
        {
            // The null-conditional call makes opening a no-op when no handler is subscribed.
            menueOpened?.Invoke();
        }

        public static void setInputVector(Vector2 input)
        {
            Input = input;
        }

        public static void setSelectionPressed()
        {
            selectPressed = true;
        }
        // <summary>
        //  Method to close Radial Menu
        // <summary>
        public static void closeRadialMenuVR()
        {
            menueClosed?.Invoke();
        }

    }
}
