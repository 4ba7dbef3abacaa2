/*
 * Shows or hides options-menu entries on each enable to suit the platform and the client
 * connection. It first hides resolution, graphics quality and the controls button and panel, then
 * runs its checks in sequence, and later checks overwrite earlier ones, so their order decides the
 * result.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;


public class RENDABEXPlattformOptionsMenue : MonoBehaviour
{
    [Header("Allgemein")]
    [SerializeField]
    GameObject logoutButton;

    [Header("Kategorien")]
    [SerializeField]
    GameObject steuerungButton;
    [SerializeField]
    GameObject steuerungPanel;

    [Header("Menue-AvatarPanel")]
    [SerializeField]
    GameObject playername;
    [SerializeField]
    GameObject augenHoehe;
    [SerializeField]
    GameObject laufgeschwindigkeit;
    [SerializeField]
    GameObject sprunghoehe;

    [Header("Menue-SettingsPanel")]
    [SerializeField]
    GameObject fullscreenToggle;
    [SerializeField]
    GameObject resolutionSetting;
    [SerializeField]
    GameObject grafikqualitaet;

    [Header("Menue-ExtraPanel")]
    [SerializeField]
    GameObject enableMinimapButton;
    [SerializeField]
    GameObject MiniMap;

    [Header("Menue-FeedbackPanel")]
    [SerializeField]
    GameObject ServerChangeRow;

    void OnEnable()
    {

        resolutionSetting.SetActive(false);
        grafikqualitaet.SetActive(false);
        steuerungButton.SetActive(false);
        steuerungPanel.SetActive(false);

        // Editor, Windows and macOS players without a loaded XR device get resolution, graphics
        // quality and the controls button back; OSXEditor is not among these platforms.
        if ((Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer) &&
            XRSettings.loadedDeviceName == "")
        {
            resolutionSetting.SetActive(true);
            grafikqualitaet.SetActive(true);
            steuerungButton.SetActive(true);
        }
        else if (XRSettings.enabled)
        {

            // Under XR the controls button, augenHoehe, sprunghoehe, laufgeschwindigkeit,
            // fullscreen, resolution and minimap button are hidden.
            steuerungButton.SetActive(false);
            augenHoehe.SetActive(false);
            sprunghoehe.SetActive(false);
            laufgeschwindigkeit.SetActive(false);
            fullscreenToggle.SetActive(false);
            resolutionSetting.SetActive(false);
            enableMinimapButton.SetActive(false);
        }



        // WebGL shows graphics quality and controls but never resolution, and hides the
        // server-change row whether connected or not.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            resolutionSetting.SetActive(false);
            grafikqualitaet.SetActive(true);
            steuerungButton.SetActive(true);

            ServerChangeRow.SetActive(false);
        }

        // Mobile hides fullscreen, resolution and controls; grafikqualitaet keeps the hidden state
        // set at the top.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            fullscreenToggle.SetActive(false);
            resolutionSetting.SetActive(false);
            steuerungButton.SetActive(false);

        }

        // Without a connection the player-bound rows, logout and minimap are hidden; when
        // connected, the server-change row is hidden instead.
        if (!NetworkClient.isConnected)
        {

            playername.SetActive(false);
            laufgeschwindigkeit.SetActive(false);
            sprunghoehe.SetActive(false);
            logoutButton.SetActive(false);
            MiniMap.SetActive(false);
        }
        else
        {
            ServerChangeRow.SetActive(false);

        }
    }
}
