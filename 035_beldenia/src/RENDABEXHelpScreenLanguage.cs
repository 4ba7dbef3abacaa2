/*
 * Shows a help overlay whose control diagram fits the platform and input device, and switches
 * Rewired input to UI mode while it is open. Start restores the "show on start" toggle from
 * "HelpOnStart", builds the layout with CheckDevice, enables UI input and records the MRTK
 * detected-controller count. FixedUpdate rebuilds the layout whenever that count changes.
 * CloseThis saves the toggle and, unless XR is on or the options menu clone is present, returns
 * input to game mode with a locked cursor. It then invokes OnClose and destroys the overlay.
 */
using UnityEngine;
using Rewired;
using System;
using System.Linq;
using UnityEngine.UI;
using LeanLocalization = Lean.Localization.LeanLocalization;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit;
using UnityEngine.XR;
using Lean.Localization;

public class RENDABEXHelpScreenLanguage : MonoBehaviour
{
    [Header("Layout")]
    [SerializeField] private GameObject keyboardLayout;
    [SerializeField] private GameObject WebGLLayout;
    [SerializeField] private GameObject vrControllerLayout;
    [SerializeField] private GameObject mobileLayout;
    [SerializeField] [Header("Settings")] private Toggle showOnStart;
    public Action OnClose;
    private Player player;
    [SerializeField] private GameObject layoutCanvas;

    /// <summary>
    /// Set from the last controller that CheckDevice finds; calls that find no controller leave it
    /// unchanged.
    /// </summary>
    private Type vrControllerType;
    private int controllerCount;
    [SerializeField]
    private LeanLocalizedTextMeshProUGUI ButtonText;
    private void Start()
    {
        showOnStart.isOn = PlayerPrefs.GetInt("HelpOnStart", 1) == 1;
        CheckDevice();
        enableUI();
        if (CoreServices.InputSystem != null)
            controllerCount = CoreServices.InputSystem.DetectedControllers.Count;
    }

   
    //For updateing the controllerlayout out if a VR Controller is connected or disconnected during runntime
    private void FixedUpdate()
    {
        if (CoreServices.InputSystem == null) return;
        if (controllerCount != CoreServices.InputSystem.DetectedControllers.Count)
        {
       

            // GetComponentInChildren<Transform> returns layoutCanvas's own transform, and
            // enumerating a Transform yields its direct children. The current layout instance is
            // therefore emptied before a new one is built inside it.
            foreach (Transform child in layoutCanvas.GetComponentInChildren<Transform>())
            {
                Destroy(child.gameObject);
            }

            CheckDevice();
            // The current count is stored, including zero, so the layout is rebuilt only when it
            // changes.
            controllerCount = CoreServices.InputSystem.DetectedControllers.Count;
        }
    }

    private void CheckDevice()
    {
        // On the desktop with no XR device loaded, the keyboard layout is used and the return
        // skips the later checks.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (XRSettings.loadedDeviceName == "")
            {
                // Each Instantiate replaces layoutCanvas with the new instance, so the next build
                // is parented under this one.
                layoutCanvas = Instantiate(keyboardLayout, layoutCanvas.transform);
                return;
            }
        }

        if (XRSettings.enabled)
        {
            if (CoreServices.InputSystem != null)
            {
                // When several controllers are detected, the last one decides the layout.
                foreach (var controller in CoreServices.InputSystem.DetectedControllers)
                {
                    vrControllerType = controller.GetType();
                }
            }

            if (vrControllerType != null)
            {
              
                // The match is by type name: "OculusTouch" and "ViveWand" get their own diagrams,
                // any other type gets MixedReality, and no detected controller gets
                // HelpVRController.None.
                if (vrControllerType.Name.Contains("OculusTouch"))
                {
                    layoutCanvas = Instantiate(vrControllerLayout, layoutCanvas.transform);
                    layoutCanvas.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.Oculus);
                }
                else if (vrControllerType.Name.Contains("ViveWand"))
                {
                    layoutCanvas = Instantiate(vrControllerLayout, layoutCanvas.transform);
                    layoutCanvas.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.Vive);
                }
                else
                {
                    layoutCanvas = Instantiate(vrControllerLayout, layoutCanvas.transform);
                    layoutCanvas.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.MixedReality);
                }
            }
            else
            {
                layoutCanvas = Instantiate(vrControllerLayout, layoutCanvas.transform);
                layoutCanvas.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.None);
            }
        }

        // These checks do not exclude the XR branch. On Android with XR enabled, for example, a VR
        // layout is built and then the mobile layout is built under it.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            layoutCanvas = Instantiate(WebGLLayout, layoutCanvas.transform);
        }

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            layoutCanvas = Instantiate(mobileLayout, layoutCanvas.transform);
        }
    }

    /// <summary>
    /// Disables Mouse and Keyboard Input and enables Cursor for UI Interaction
    /// </summary>
    public void enableUI()
    {
        if (!XRSettings.enabled)
        {
            player = ReInput.players.GetPlayer(0);
            // Every rule set is disabled first so that only the "UI" one stays active after Apply.
            // If no rule set has the "UI" tag, Find returns null and the assignment throws.
            foreach (ControllerMapEnabler.RuleSet rule in player.controllers.maps.mapEnabler.ruleSets)
            {
                rule.enabled = false;
            }

            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = true;

            player.controllers.maps.mapEnabler.Apply();
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                RENDABEXSingleton<RENDABEXPlattformEvents>.Instance.AndroidScreen(false);
            }
        }
    }

    public void CloseThis()
    {
        PlayerPrefs.SetInt("HelpOnStart", showOnStart.isOn ? 1 : 0);
        PlayerPrefs.Save();

        // With the options menu clone present, and likewise in XR, the overlay closes without
        // changing the input mode or the cursor.
        if (GameObject.Find("Options_Menu_v2(Clone)"))
        {
            OnClose?.Invoke();
            Destroy(gameObject);
            return;
        }
        if (XRSettings.enabled)
        {
            OnClose?.Invoke();
            Destroy(gameObject);
            return;
        }
        else
        {
            //UI Mode off
            foreach (ControllerMapEnabler.RuleSet rule in player.controllers.maps.mapEnabler.ruleSets)
            {
                rule.enabled = false;
            }
            //GAME Mode on
            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = true;

            player.controllers.maps.mapEnabler.Apply();
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            // Called on every platform here, while enableUI limits AndroidScreen(false) to Android
            // and iOS.
            RENDABEXSingleton<RENDABEXPlattformEvents>.Instance.AndroidScreen(true);
        }
        OnClose?.Invoke();
        Destroy(gameObject);
    }
    public void ChangeButtonToContinue()
    {
        ButtonText.TranslationName = "HELP/CONTINUE" ;
        Debug.Log("I DID IT");

    }
}
