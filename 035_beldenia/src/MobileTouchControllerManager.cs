/*
 * Shows the icon of whichever laser-pointer or select tool becomes active and hides it when that
 * tool goes inactive. It is driven by events on the shared character-events singleton, subscribing
 * in Start and unsubscribing in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobileTouchControllerManager : MonoBehaviour
{
    [SerializeField] Image ButtonImage;

    // Start is called before the first frame update
    private void Start()
    {
        // Both tools share the same two handlers, so a deactivation event from either one hides
        // the image, whichever tool last set the icon.
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onActivLaserpointer += OnToolActive;
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onInactivLaserpointer += OnToolInactive;
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onActivSelectTool += OnToolActive;
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onInactivSelectTool += OnToolInactive;
    }
    private void OnDestroy()
    {
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onActivLaserpointer -= OnToolActive;
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onInactivLaserpointer -= OnToolInactive;
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onActivSelectTool -= OnToolActive;
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onInactivSelectTool -= OnToolInactive;
    }
    private void OnToolActive(UltimateRadialButtonInfo ButtonInfo)
    {
        ButtonImage.sprite = ButtonInfo.icon;
        // The image's parent is toggled rather than the image itself, so the whole button
        // container appears or disappears with the icon.
        ButtonImage.transform.parent.gameObject.SetActive(true);
    }

    private void OnToolInactive(UltimateRadialButtonInfo ButtonInfo)
    {
        ButtonImage.sprite = null;
        ButtonImage.transform.parent.gameObject.SetActive(false);

    }
}
