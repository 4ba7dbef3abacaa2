/*
 * In-game menu canvas kept to one instance through the static OptionsMenu: a later copy destroys
 * itself in Start. Outside XR it registers with the cursor manager, reads Rewired player 0, keeps
 * the cursor free on desktop and WebGL, and destroys itself when MAINMENU is pressed; on mobile it
 * sends AndroidScreen false on opening. Under XR it resumes on onOpenMenu and OptionsMenu points
 * at the parent object. CloseFunction, if set, runs each time the menu is disabled.
 */
using RENDABEX_CharacterController;
using Mirror;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;

public class RENDABEXManueCanvas : NetworkBehaviour
{
    /// <summary>
    /// Static, so every instance shares it; Unity's overloaded equality treats a destroyed object
    /// as null, so after this menu is destroyed a new one can claim the slot.
    /// </summary>
    private static GameObject OptionsMenu;
    [SerializeField]
    private Toggle StartPage;
    [SerializeField]
    private GameObject LogoutButton;
    private bool ResumeEntered;
    public GameObject thirdParty;
    private RENDABEXCharacterEvents charModelEvents;

    private GameObject button;

    [SerializeField] private GameObject HelpScreen;

    private bool inGameMode = true;

    private Player player;

    /// <summary>
    /// Setting false hides the logout button; setting true again does not show it.
    /// </summary>
    public bool InGameMode
    {
        get
        {
            return inGameMode;
        }
        set
        {
            inGameMode = value;
            if (!inGameMode && LogoutButton != null)
            {
                LogoutButton.SetActive(false);
            }
        }
    }

    public CloseFunc CloseFunction { get; set; }

    void Start()
    {
        if (OptionsMenu == null)
        {
            OptionsMenu = gameObject;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        charModelEvents = RENDABEXCharacterEvents.Instance;

        if (RENDABEXCursorManager.Instance != null)
        {
            RENDABEXCursorManager.Instance.ShowNewDialog(gameObject);

        }


        // Turning the toggle off and then on makes it raise its change event even when it was
        // already on.
        StartPage.isOn = false;
        StartPage.isOn = true;
        StartPage.Select();

        // Under XR, Start returns here and player stays null; Update returns early under XR, so it
        // never reads player.
        if(XRSettings.enabled)
        {
            if (gameObject.transform.parent != null)
            {
                // OptionsMenu now holds the parent, so ResumeGame destroys the whole parent
                // hierarchy.
                OptionsMenu = gameObject.transform.parent.gameObject;
            }
            return;
        }

        player = ReInput.players.GetPlayer(0);

        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {

            RENDABEXPlattformEvents.Instance.AndroidScreen(false);


        }
    }

    private void Instance_onOpenMenu()
    {
        ResumeGame();
    }

    private void OnEnable()
    {
        if(XRSettings.enabled)
        {
            RENDABEXCharacterEvents.Instance.onOpenMenu += Instance_onOpenMenu;
        }
    }
    /// <summary>
    /// Outside XR, closing sends AndroidScreen(true) on any platform whenever the platform-events
    /// singleton exists, not only on mobile.
    /// </summary>
    private void OnDisable()
    {
        if (XRSettings.enabled) 
        {

            CloseFunction?.Invoke();
            RENDABEXCharacterEvents.Instance.onOpenMenu -= Instance_onOpenMenu;

        } 
        else
        {

            if (RENDABEXCursorManager.Instance != null)
            {
                RENDABEXCursorManager.Instance.HideDialog(gameObject);
            }
            CloseFunction?.Invoke();

            if (RENDABEXPlattformEvents.Instance != null)
            {
                RENDABEXPlattformEvents.Instance.AndroidScreen(true);

            }
        }


    }

    void Update()
    {
        if (XRSettings.enabled) return;

        if(Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WebGLPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        if (player.GetButtonDown("MAINMENU"))
        {

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {

                RENDABEXPlattformEvents.Instance.AndroidScreen(true);
                
            }
            Destroy(gameObject);

        }
    }

    /// <summary>
    /// An open thirdParty panel is closed first; only when it is already closed is the menu
    /// destroyed.
    /// </summary>
    public void ResumeGame()
    {
        if (thirdParty.activeSelf){
            thirdParty.SetActive(false);
            
        }
        else { 
            Destroy(OptionsMenu);
        }
    }

    public void CloseThirdParty() {
        if (thirdParty.activeSelf)
        {
            thirdParty.SetActive(false);
            
        }
        else {
            return;
        }
    }

    public void Logout()
    {
        RENDABEXPlattformEvents.Instance.AndroidScreen(false);

        ResumeGame();

        RENDABEXNetworkManager.RENDABEXSingelton.StopClient();
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void OpenHelp()
    {
        GameObject.Instantiate(HelpScreen);
    }
    public void EnteredResume()
    {
        ResumeEntered = true;
    }

    public void ExitedResume()
    {
        ResumeEntered = false;
    }

    private void MirrorProcessed() { }

    public delegate void CloseFunc();
}
