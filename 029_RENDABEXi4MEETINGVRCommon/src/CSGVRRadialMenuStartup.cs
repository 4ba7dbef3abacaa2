/*
 * Swaps the radial menu's stock input manager for the project's VR one at startup. This happens
 * only in VR, and only when the current EventSystem's object carries an
 * UltimateRadialMenuInputManager. The old component is removed, a RENDABEXRadialMenuInputManager
 * is added and set up for custom VR input, and the menu held by RENDABEXRadialMenuManager, if any,
 * is registered with it.
 */
using UnityEngine;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine.EventSystems;
using RENDABEX.i4MEETING.VR.Base;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.VR.Common
{
    public class CSGVRRadialMenuStartup : MonoBehaviour
    {
        UltimateRadialMenu radialMenu;

        void Start()
        {
            if (RENDABEXPlatformHelper.IsVR && EventSystem.current.gameObject.GetComponent<UltimateRadialMenuInputManager>() != null)
            {
                // DestroyImmediate removes the old manager before the new one is added, so the
                // object never holds both at once.
                DestroyImmediate(EventSystem.current.gameObject.GetComponent<UltimateRadialMenuInputManager>());
                var customRadialMenuInputManager = EventSystem.current.gameObject.AddComponent<RENDABEXRadialMenuInputManager>();

                // The new manager is also held in a base-typed variable because
                // AddRadialMenuToList takes that type by ref.
                UltimateRadialMenuInputManager inputManager = customRadialMenuInputManager;
                customRadialMenuInputManager.customInput = true;
                customRadialMenuInputManager.enabled = true;
                customRadialMenuInputManager.enableMenuSetting = UltimateRadialMenuInputManager.EnableMenuSetting.Always;
                customRadialMenuInputManager.SetMainCamera(Camera.main);
                customRadialMenuInputManager.VirtualReality = true;
                customRadialMenuInputManager.centerScreenInput = false;
                customRadialMenuInputManager.keyboardInput = false;

                radialMenu = RENDABEXRadialMenuManager.Instance?.RadialMenu;
                if (radialMenu != null)
                    customRadialMenuInputManager.AddRadialMenuToList(radialMenu, ref inputManager);
            }
        }
    }
}
