using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RENDABEX.i4MEETING.PlayerUI
{
	public class RENDABEXPlayerUiManager : RENDABEXSingleton<RENDABEXPlayerUiManager>
	{
		[SerializeField]
		private GameObject PlayerUI_2_0_Prefab;

		
		[SerializeField]
		private GameObject HowTo_2_0_Prefab;

        [SerializeField]
        private GameObject ToolWindowPrefab;

        [SerializeField]
        private GameObject TooltipManagerPrefab;

        [SerializeField]
        private GameObject OptionsMenuPrefab;

        private GameObject PlayerUI_2_0_GameObject;

		private GameObject HowTo_2_0_GameObject;

		private GameObject ToolWindow_GameObject;

		private GameObject TooltipManager_GameObject;

		private void OnEnable()
		{
			RENDABEXUiEvents.OnInitPlayerUi += InitPlayerUI;
			RENDABEXUiEvents.OnInitHowTo += InitHowTo;
			RENDABEXUiEvents.OnOpenMenu += OpenMenu;
			RENDABEXRadialEvents.onMessageReceive += MessageReceive;
		}

		private void OnDisable()
		{
			RENDABEXUiEvents.OnInitPlayerUi -= InitPlayerUI;
			RENDABEXUiEvents.OnInitHowTo -= InitHowTo;
			RENDABEXUiEvents.OnOpenMenu -= OpenMenu;
			RENDABEXRadialEvents.onMessageReceive -= MessageReceive;
		}

		#region PlayerUI

		/// <summary>
		/// Init PlayerUI instead of setup it
		/// </summary>
		private void InitPlayerUI()
		{
			// Does nothing outside the "GamePlay" scene, so no UI is created while another scene
			// is active.
			if (SceneManager.GetActiveScene().name != "GamePlay")
			{
				return;
			}

            // The tool window is created first because the new player UI needs its
            // RENDABEXToolWindow component.
            if(ToolWindow_GameObject == null)
            {
                ToolWindow_GameObject = Instantiate(ToolWindowPrefab);
            }

			// Null checks make repeated init events create each object only once; Unity's null
			// comparison also counts destroyed objects as null, so a destroyed UI gets recreated.
			if (PlayerUI_2_0_GameObject == null)
			{
				PlayerUI_2_0_GameObject = Instantiate(PlayerUI_2_0_Prefab);
				
				// A player UI that already exists keeps its old tool window link, even if the tool
				// window was just recreated.
				PlayerUI_2_0_GameObject.GetComponent<RENDABEXPlayerUI_2_0>().ToolWindow = ToolWindow_GameObject.GetComponent<RENDABEXToolWindow>();
			}

			// Tooltips are only created on desktop platforms, and DestoryPlayerUI never destroys
			// them, so they outlive the player UI.
			if(RENDABEXPlatformHelper.IsDesktopPlatform && TooltipManager_GameObject == null)
			{
                TooltipManager_GameObject = Instantiate(TooltipManagerPrefab);
			}
		}

        public void DestoryPlayerUI()
        {
            if (PlayerUI_2_0_GameObject != null)
            {
                Destroy(PlayerUI_2_0_GameObject);
                PlayerUI_2_0_GameObject = null;
            }

            if (ToolWindow_GameObject != null)
            {
                Destroy(ToolWindow_GameObject);
                ToolWindow_GameObject = null;
            }
        }

		#endregion

		#region Options menu and messages

		private Rewired.Player player;

		private void Start()
		{
			// Server and VR builds get no Rewired player; VR opens the menu through OpenMenu.
			if (!RENDABEXPlatformHelper.IsVR && !RENDABEXPlatformHelper.IsServerPlatform)
			{
				player = ReInput.players.GetPlayer(0);
			}
		}

		private void Update()
		{
			// The MAINMENU button opens the menu in the meeting; the open menu closes itself on it.
			if (player != null && !RENDABEXManueCanvas.MenuIsShown && player.GetButtonDown("MAINMENU"))
			{
				RENDABEXUiEvents.OpenMenu();
			}
		}

		/// <summary>
		/// Opens the options menu in the meeting; an open menu closes itself on the same event in VR.
		/// </summary>
		private void OpenMenu()
		{
			if (SceneManager.GetActiveScene().name != "GamePlay" || RENDABEXManueCanvas.MenuIsShown)
			{
				return;
			}
			Instantiate(OptionsMenuPrefab);
		}

		/// <summary>
		/// A message from the server (e.g. the meeting service's "sendmessage") in a dialog.
		/// </summary>
		private void MessageReceive(string fensterTyp, string bodyText)
		{
			RENDABEXDialogManager.Instance?.ShowOkDialog(fensterTyp, bodyText);
		}

		#endregion

		#region HowTo

        /// <summary>
        /// Init HowTo instead of setup it
        /// </summary>
        private void InitHowTo()
        {
            // The help panel is only shown on desktop and never in VR.
            if (!RENDABEXPlatformHelper.IsDesktopPlatform || RENDABEXPlatformHelper.IsVR)
            {
                return;
            }

            if (HowTo_2_0_GameObject == null)
            {
                // only create on GamePlay (without this, HowTo would be create at "main", then overing to "GamePlay" scene and only the reference gets destroyed)
                if (SceneManager.GetActiveScene().name == "GamePlay")
                {
                    HowTo_2_0_GameObject = Instantiate(HowTo_2_0_Prefab);
                }
            }
        }

        /// <summary>
        /// Destroy HowTo
        /// </summary>
		private void DestroyHowTo()
		{
			if (HowTo_2_0_GameObject != null)
			{
				Destroy(HowTo_2_0_GameObject);
				HowTo_2_0_GameObject = null;
			}
		}

		#endregion
	}
}
