/*
 * Drives the lobby menu canvas. On start it shows the device layout only on phones. Opening
 * options instantiates the options prefab, passes it the saved character gender and colour from
 * PlayerPrefs, and hides this canvas until the prefab's close callback enables it again. Every
 * frame it also unlocks and shows the mouse cursor.
 */
using UnityEngine;
using Mirror;

public class LobbyMenuManager : MonoBehaviour
{
    #region ElementToShare
    [SerializeField]
    private GameObject OptionsUiPrefab;

    [SerializeField]
    private GameObject deviceLayout;

    /// <summary>
    /// Looked up with GetComponent on each access; it is null when this object has no Canvas, and
    /// the callers check for that.
    /// </summary>
    private Canvas MainCanvas
    {
        get
        {
            return GetComponent<Canvas>();
        }
    }
    #endregion

    #region GameManager

    void Start ()
    {
        if (RENDABEXDeviceCheck.GetDevice_Type() == device_Type.Phone)
        {
            deviceLayout.SetActive(true);
        }
        else
        {
            deviceLayout.SetActive(false);
        }
    }
    #endregion

    #region Topright_Menu
    public void OpenOptionsUi()
    {
        if (OptionsUiPrefab!=null)
        {
            GameObject go = GameObject.Instantiate(OptionsUiPrefab);

            if(go.GetComponent<RENDABEXTriggerCharacterEvents>())
            {
                // When no colour is saved, the channels default to 0.887, 0.615 and 0.213, and
                // alpha is always 1.
                float r = PlayerPrefs.GetFloat("PlayerColorRed", 0.887f);
                float g = PlayerPrefs.GetFloat("PlayerColorGreen", 0.615f);
                float b = PlayerPrefs.GetFloat("PlayerColorBlue", 0.213f);
                go.GetComponent<RENDABEXTriggerCharacterEvents>().SetCurrentCharacter(PlayerPrefs.GetInt("CharacterGender"));
                go.GetComponent<RENDABEXTriggerCharacterEvents>().SetCurrentColor(new Color(r, g, b, 1f));
            }

            if (MainCanvas!=null)
            {
                MainCanvas.enabled = false;
            }
                

            RENDABEXManueCanvas canvas = go.GetComponent<RENDABEXManueCanvas>();

            if(canvas!=null)
            {
                canvas.InGameMode = false;
                // CloseOptions is subscribed on each instantiated prefab, so closing that menu
                // shows this canvas again.
                canvas.CloseFunction += CloseOptions;
            }

           
        }
    }

    #endregion
    #region App
    public void QuitApplication()
    {
        Application.Quit();
    }
    #endregion
    #region Function
    private void CloseOptions()
    {
        if(MainCanvas != null)
        {
            MainCanvas.enabled = true;
        }
    }
    private void Update()
    {
        // Set every frame, so any other code that locks or hides the cursor is undone on the next
        // frame.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
    #endregion
    public void ToggleSecure(bool value)
    {
        var obj = GameObject.FindGameObjectWithTag("NetworkManager");
        if (obj != null)
        {
            if (obj.GetComponent<RENDABEXWebSocketSecureChooser>() != null)
            {
            }
        }
    }

}
