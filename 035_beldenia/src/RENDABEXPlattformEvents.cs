/*
 * Singleton that relays AndroidScreen calls to onAndroidScreen subscribers, and picks the non-VR
 * or VR variant of an object for the running platform.
 */
using RENDABEX.i4MEETING.Utility;
using UnityEngine;
using System;
using UnityEngine.XR;

public class RENDABEXPlattformEvents : RENDABEXSingleton<RENDABEXPlattformEvents>
{

    public event Action<bool> onAndroidScreen;
    public void AndroidScreen(bool state)
    {

        onAndroidScreen?.Invoke(state);
    }

    /// <summary>
    /// Windows, macOS and WebGL with no XR device loaded get nonVR, as do Android and iPhone;
    /// otherwise XR enabled gives vr, and anything else logs and returns null. For example, a
    /// Windows player with a device loaded but XR disabled returns null.
    /// </summary>
    public static GameObject ChooseGameObject(GameObject nonVR,GameObject vr) {
        GameObject go = null;
        if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WebGLPlayer)
        {

            if (XRSettings.loadedDeviceName == "")
            {
                go = nonVR;
                return go;
            }
        }


        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            go = nonVR;
        }
        else if (XRSettings.enabled)
        {
            go = vr;
        }
        else
        {
            Debug.Log("I DONT KNOW what Plattform you are using RENDABEXPlattformEvents");
            go = null;
        }
        return go;
        
    }

}
