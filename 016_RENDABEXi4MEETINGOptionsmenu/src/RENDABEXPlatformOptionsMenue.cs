/*
 * Each time the options menu is enabled, decides which of its rows and buttons show, based on
 * platform and connection state. It first hides the screen settings and controls, then applies
 * blocks in a fixed order: desktop without VR, VR, the WebGL player, mobile, and finally
 * connection state. A later block overrides an earlier one for the same object. Without a
 * connection it hides entries that only make sense in a session; with one, it hides the
 * server-change row.
 */
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlatformHelper;
using Mirror;
using TMPro;
using UnityEngine;


namespace RENDABEX.i4MEETING.Optionsmenu
{
	public class RENDABEXPlatformOptionsMenue : MonoBehaviour
	{
		[Header("Allgemein")]

		[SerializeField]
		private GameObject logoutButton;

		[SerializeField]
		private GameObject ContentReportButton;

		[SerializeField]
		private GameObject HelpButton;

		[Header("Kategorien")]

		[SerializeField]
		private GameObject steuerungButton;

		[SerializeField]
		private GameObject steuerungPanel;

		
		[Header("Menue-AvatarPanel")]

		[SerializeField]
		private GameObject playername;

		[SerializeField]
		private GameObject augenHoehe;

		[SerializeField]
		private GameObject laufgeschwindigkeit;

		[SerializeField]
		private GameObject sprunghoehe;


		[Header("Menue-SettingsPanel")]

		[SerializeField]
		private GameObject fullscreenToggle;

		[SerializeField]
		private GameObject resolutionSetting;

		[SerializeField]
		private GameObject grafikqualitaet;


		[Header("Menue-ExtraPanel")]

		[SerializeField]
		private GameObject enableMinimapButton;

		[SerializeField]
		private GameObject MiniMap;

        [Header("Menue-FeedbackPanel")]

        [SerializeField]
        private GameObject ServerChangeRow;

		private void OnEnable()
		{
			
			
			// This baseline is reset on every enable so rows shown by an earlier run do not
			// linger.
			resolutionSetting.SetActive(false);
			grafikqualitaet.SetActive(false);
			steuerungButton.SetActive(false);
			steuerungPanel.SetActive(false);

			// The desktop block shows resolution, quality and the controls button, and hides help.
			if (RENDABEXPlatformHelper.IsDesktopPlatform && !RENDABEXPlatformHelper.IsVR)
			{
				resolutionSetting.SetActive(true);
				grafikqualitaet.SetActive(true);
				steuerungButton.SetActive(true);
				HelpButton.SetActive(false);
			}
			else if(RENDABEXPlatformHelper.IsVR)
			{
				steuerungButton.SetActive(false);
				augenHoehe.SetActive(false);
				sprunghoehe.SetActive(false);
				laufgeschwindigkeit.SetActive(false);
				fullscreenToggle.SetActive(false);
				resolutionSetting.SetActive(false);
				enableMinimapButton.SetActive(false);
			}

			//WebPlayer - BugFix
			if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				resolutionSetting.SetActive(false);
				grafikqualitaet.SetActive(true);
				steuerungButton.SetActive(true);
				ServerChangeRow.SetActive(false);
				HelpButton.SetActive(false);
			}			

			if (RENDABEXPlatformHelper.IsMobilePlatform)
			{
				fullscreenToggle.SetActive(false);
				grafikqualitaet.SetActive(true);
				resolutionSetting.SetActive(false);
				steuerungButton.SetActive(false);
			}
			
			//im  nicht connected Status(Login-Szene) MenuCanvas unnoetige Punkte ausblenden
			if (!NetworkClient.isConnected)
			{
				playername.SetActive(false);
				laufgeschwindigkeit.SetActive(false);
				sprunghoehe.SetActive(false);
				logoutButton.SetActive(false);
				MiniMap.SetActive(false);
				ContentReportButton.SetActive(false);
			}
			else
			{
				// Changing server is only offered while no connection exists.
				ServerChangeRow.SetActive(false);
			}

		}

	}
}
