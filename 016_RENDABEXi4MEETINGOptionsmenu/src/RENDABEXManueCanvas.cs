/*
 * Keeps one options menu alive through a static GameObject reference: the first instance to reach
 * Start claims it, and any later instance destroys itself. Start registers the menu with the
 * cursor manager and moves the start-page toggle off and back on. On VR it points the static
 * reference at the parent and stops there; elsewhere it fetches Rewired player 0, and Update
 * closes the menu when "MAINMENU" is pressed. The button handlers for resume, logout and abuse
 * report go through ResumeGame, which destroys the stored object. OnDisable always runs
 * CloseFunction and, outside VR, switches the Android screen back on.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.Utility;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Optionsmenu
{
    public class RENDABEXManueCanvas : MonoBehaviour
	{


		/// <summary>
		/// Null means no menu is open, which is what MenuIsShown reports. Unity's overloaded ==
		/// also treats a destroyed object as null, so MenuIsShown turns false once ResumeGame's
		/// Destroy has taken effect.
		/// </summary>
		private static GameObject OptionsMenu; // um Problemen am Mobilen Gerät zu entgehen. Menü realisiert sich als Singleton

		[SerializeField]
		private Toggle StartPage;
		[SerializeField] private GameObject LogoutButton;
		[SerializeField] private GameObject HelpScreen;
		[SerializeField] private GameObject thirdParty;

		private Transform _HelpScreen;

        private bool inGameMode = true;

        public bool InGameMode
        {
            get { return inGameMode; }
            // Clearing the flag hides the logout button, but setting it back to true does not show
            // the button again.
            set
            {
                inGameMode = value;
                if (!inGameMode)
                {
                    if (LogoutButton != null)
                        LogoutButton.SetActive(false);
                }
            }
        }
		private Rewired.Player player;

        /// <summary>
        /// Invoked from OnDisable on every platform, so it also runs when the menu is destroyed.
        /// </summary>
        public delegate void CloseFunc();
        public CloseFunc CloseFunction { get; set; }
        public static bool MenuIsShown => OptionsMenu != null;

        private void Start()
		{
			// A duplicate returns before any setup, so it never touches the cursor manager or the
			// start page.
			if ( OptionsMenu == null)
				{
					OptionsMenu = gameObject;
				}else{
					Destroy(gameObject);
					return;
				}

            if (RENDABEXCursorManager.Instance != null)
                RENDABEXCursorManager.Instance.ShowNewDialog(gameObject);

			// Going false then true makes the toggle raise its change event even if it was already
			// on; it is then given selection focus.
			StartPage.isOn = false;
			StartPage.isOn = true;
			StartPage.Select();

			if (RENDABEXPlatformHelper.IsVR)
			{
				//die Screens für VR haengen am Parent
				if (gameObject.transform.parent != null)
				{
					// Once the static reference points at the parent, ResumeGame destroys the
					// whole VR screen. Returning here leaves player null, so Update does nothing
					// in VR.
					OptionsMenu = gameObject.transform.parent.gameObject;
				}

				return;
			}
            
					player = ReInput.players.GetPlayer(0);

					if (RENDABEXPlatformHelper.IsMobilePlatform)
					{
						//Cursor ausblenden für mobile Geräte weil sonst dieser am Mobilen Gerät eingeblendet wird
						RENDABEXPlatformEvents.AndroidScreen(false);
					}
				}

        /// <summary>
        /// Subscribed only in VR, so the open-menu event closes a menu that is already shown.
        /// </summary>
        private void Instance_onOpenMenu()
        {
            ResumeGame();
        }
		
		private void OnEnable()
		{
			if (RENDABEXPlatformHelper.IsVR)
			{
				RENDABEXUiEvents.OnOpenMenu += Instance_onOpenMenu;
			}
		}

		private void OnDisable()
		{
			if (RENDABEXPlatformHelper.IsVR)
			{
				CloseFunction?.Invoke();
				RENDABEXUiEvents.OnOpenMenu -= Instance_onOpenMenu;
			}else{
			
						CloseFunction?.Invoke();

				RENDABEXPlatformEvents.AndroidScreen(true);
			}
		}

		private void Update()
		{
			// Without a Rewired player there is no input to read, which covers VR and any case
			// where Start returned early.
			if (RENDABEXPlatformHelper.IsVR || player == null)
				return;
			if (RENDABEXPlatformHelper.IsDesktopPlatform)
			{
				// Runs every frame while the menu exists, so other code cannot keep the cursor
				// hidden or locked on desktop.
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}

			if (player.GetButtonDown("MAINMENU"))
			{
				if (RENDABEXPlatformHelper.IsMobilePlatform)
					RENDABEXPlatformEvents.AndroidScreen(true);
				if (RENDABEXCursorManager.Instance != null)
					RENDABEXCursorManager.Instance.HideDialog(gameObject);
				// Destroys this object, not OptionsMenu; outside VR these are the same, because VR
				// returns before player is set.
				Destroy(gameObject);
			}
		}


		/// <summary>
		/// Does something only on WebGL: it hides the dialog here because ResumeGame skips that
		/// step on WebGL.
		/// </summary>
		public void preResumeGame()
        {
			if (RENDABEXPlatformHelper.IsWebGL)
			{

				if (RENDABEXCursorManager.Instance != null)
					RENDABEXCursorManager.Instance.HideDialog(gameObject);

				ResumeGame();
			}
			 
		}

		// ---------------------------------------------------
		//      Resume Game
		// ---------------------------------------------------


		public void ResumeGame()
		{
			Debug.Log("ResumeGame");
			if (thirdParty.activeSelf)
			{
				thirdParty.SetActive(false);
			}
			
			if (!RENDABEXPlatformHelper.IsWebGL) // Cursor bleibt in der WebGL-Version lock.
			{

                if (RENDABEXCursorManager.Instance != null)
                    RENDABEXCursorManager.Instance.HideDialog(gameObject);
                    
            }
            // Destroys the stored object, which in VR is the parent, so the whole VR screen goes.
            Destroy(OptionsMenu);

		}

		public void CloseThirdParty()
		{
			if (thirdParty.activeSelf)
			{
			    thirdParty.SetActive(false);
                return;
			}
		}

		// ---------------------------------------------------
		//      LOGOUT
		// ---------------------------------------------------
		
		//logout Button Trigger
		public void Logout()
		{
			RENDABEXPlatformEvents.AndroidScreen(false);
			ResumeGame();
			// The network client is stopped after the menu has been queued for destruction.
			RENDABEXNetworkManager.RENDABEXSingelton.StopClient();
		}

		// ---------------------------------------------------
		//      EXIT GAME
		// ---------------------------------------------------
		public void ExitGame()
		{
			Application.Quit();
		}

		// ---------------------------------------------------
		//      OPEN HELP
		// ---------------------------------------------------
		public void OpenHelp()
		{
			// Only one help screen is spawned while it exists. If it is later destroyed, Unity's
			// null check lets the next call spawn a new one.
			if (_HelpScreen == null)
			{
				_HelpScreen = Instantiate(HelpScreen).transform;
			}
		}
		
		public void OpenAbuseRepor()
		{
			// The menu is closed before the abuse-report event is raised.
			ResumeGame();
			RENDABEXUiEvents.OpenAbuseReport();
		}
	}
}
