/*
 * Adapts the options menu for the Quarerex platform and destroys itself elsewhere. It hides listed
 * objects and swaps avatar sprites. It shows the SpecialAvatar object in the editor, or when
 * QuarerexLobbyManager reports isSpecialAvatar.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;
using UnityEngine.UI;

public class QuarerexOptionsMenuManager : MonoBehaviour
{
    [SerializeField]
    private System.Collections.Generic.List<GameObject> ObjectsToHide;

    [SerializeField]
    private System.Collections.Generic.List<AvatarImage> AvatarImages;

    [SerializeField]
    GameObject SpecialAvatar;

    /// <summary>
    /// Pairs a UI image with the sprite it receives in Start.
    /// </summary>
    [System.Serializable]
    public struct AvatarImage
    {
        public UnityEngine.UI.Image OldImage;
        public UnityEngine.Sprite NewImage;
    }

    private void Awake()
    {
        if (!RENDABEXPlatformHelper.IsQuarerex)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // The platform check is repeated so nothing below runs off the platform.
        if (RENDABEXPlatformHelper.IsQuarerex)
        {

            foreach (GameObject ObjectToHide in ObjectsToHide)
            {
                ObjectToHide.SetActive(false);
            }

            foreach (AvatarImage avatarImage in AvatarImages)
            {
                avatarImage.OldImage.sprite = avatarImage.NewImage;

            }

            // In the editor the special avatar is always shown; otherwise a missing tagged object
            // or missing QuarerexLobbyManager hides it. The flag is read only once here, so later
            // deeplink changes are not picked up.
            if (RENDABEXPlatformHelper.IsEditor)
            {
                SpecialAvatar.SetActive(true);
            }
            else
            {
                GameObject loginManager = GameObject.FindGameObjectWithTag("QuarerexLobbyManager");
                if (loginManager != null)
                {
                    QuarerexLobbyManager quarerexLobbyManager = loginManager.GetComponentInChildren<QuarerexLobbyManager>();
                    if (quarerexLobbyManager)
                    {
                        SpecialAvatar.SetActive(quarerexLobbyManager.isSpecialAvatar);
                    }
                    else
                    {
                        SpecialAvatar.SetActive(false);
                    }
                }
                else
                {
                    SpecialAvatar.SetActive(false);
                }
            }
        }
    }

}
