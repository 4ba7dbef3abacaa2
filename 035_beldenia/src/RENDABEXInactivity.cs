/*
 * Handles window focus loss and cursor locking in desktop, non-XR sessions. It destroys itself on
 * Android, iOS and Linux, keeps the screen awake, and each frame compares the application focus
 * and Rewired's "UI" rule set. When focus is lost it spawns the focus-lost panel once. When focus
 * returns or the player clicks, it removes the panel and relocks the cursor unless the UI rule set
 * is active. Any exception in Start or Update is swallowed, which includes a null player or a
 * missing "UI" rule set.
 */
using UnityEngine;
using Rewired;
using UnityEngine.XR;

public class RENDABEXInactivity : MonoBehaviour
{
    [SerializeField] 
    private GameObject FocusLostPrefab;
    private bool isOpen;
    private CursorLockMode CursorlockMode;
    private bool CursorVisiblity;
    private Rewired.Player player;
    private bool escapePressed;

    /// <summary>
    /// True only when XR is off. Start and Update both return early in XR.
    /// </summary>
    private bool _enabled => XRSettings.enabled == false;
    private GameObject FocusLostPanel;

    private void OnEnable()
    {
        if (Application.platform == RuntimePlatform.Android || 
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            // Awake has already run by this point, so the sleep-timeout change still applies on
            // these platforms.
            Destroy(this.gameObject);
        }
    }

    private void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start()
    {
        try
        {
            if (!_enabled)
            {
                return;
            }

            player = ReInput.players.GetPlayer(0);
        }
        catch
        {
            
        }
        
    }
    
    void Update()
    {
        try
        {
            if (!_enabled)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Never reset in this class. After Escape, the first locking branch stops
                // relocking the cursor, and only the focus-return and click branches relock it.
                escapePressed = true;
            }
            
            if (player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled == false &&
                isOpen == false && Application.isFocused == true && escapePressed == false)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            // isOpen makes sure only one panel exists per focus loss.
            if (Application.isFocused == false && isOpen == false)
            {
                FocusLostPanel = Instantiate(FocusLostPrefab);
                isOpen = true;
            }

            if (Application.isFocused == true && isOpen == true)
            {
                Destroy(FocusLostPanel);
                isOpen = false;
                if (player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled == false)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                }
            }
            // A left click while the cursor is free and the UI rule set is off takes control back.
            // It also sets escapePressed, so the per-frame auto-lock stays off from then on.
            if (Input.GetMouseButtonDown(0))
            {
                if (Cursor.lockState != CursorLockMode.Locked)
                {
                    if (!player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled)
                    {
                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                        isOpen = false;
                        escapePressed = true;
                    }
                }
            }
        }
        catch
        {
            
        }
        
        
    }
}
