using System.Collections;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using TMPro;
using UnityEngine;

/// <summary>
/// Component class used for displaying the chat message over the player that sent it.
/// </summary>
public class QuarerexSelfChatBubble : MonoBehaviour
{
    /// <summary>
    /// Variable to specify how long the Self Chat bubble is show
    /// </summary>
    [SerializeField]
    [Range(1, 15)]
    private int chatBubbleTimer = 10;

    /// <summary>
    /// Component for a Player object, so we can reference said player object.
    /// </summary>
    private IPlayer rendaBexPlayerController;

    /// <summary>
    /// Self Chat bubble game object
    /// </summary>
    [SerializeField]
    private GameObject selfBackgroundGameObject;

    /// <summary>
    /// Self Chat bubble Text Mesh Pro text component.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI selfTextMeshPro;

    /// <summary>
    /// Other editions drop the bubble object from the player.
    /// </summary>
    private void Awake()
    {
        if (!RENDABEXPlatformHelper.IsQuarerex)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Start Method that get the IPlayer component, registers a event handler if this player is the local player
    /// </summary>
    void Start()
    {
        // Getting the player that has this object as a child
        rendaBexPlayerController = GetComponentInParent<IPlayer>();

        // Checks if the player has been found
        if (rendaBexPlayerController == null)
        {
            Debug.LogError("Can not find Player Component!");
            return;
        }

        // If the player is the local player, it registers a NetworkClient handler for the packet RENDABEXChatMessage
        if (rendaBexPlayerController.PlayerIsLocalPlayer)
        {
            // Only the local player's bubble registers the handler, so one handler receives
            // incoming chat messages for this client.
            NetworkClient.RegisterHandler<RENDABEXChatMessage>(ChatMessageReceive, false);
        }

        // Every bubble subscribes, including remote players', but ShowChatMessage only acts for
        // the local player.
        RENDABEXCharacterEvents.OnQuarerexChatMessage += ShowChatMessage;
    }

    private void ChatMessageReceive(RENDABEXChatMessage ChatMessage)
    {
        RENDABEXCharacterEvents.QuarerexChatMessage(ChatMessage);
    }

    private void ShowChatMessage(RENDABEXChatMessage ChatMessage)
    {
        Debug.Log("ChatShowChatMessagessage: " + ChatMessage.message);
        if (rendaBexPlayerController.PlayerIsLocalPlayer)
        {
            // Shows only messages this player sent, comparing the network id as text with the
            // sender field.
            if (rendaBexPlayerController.PlayerUnetID.ToString() == ChatMessage.from)
            {
                // A new message restarts the timer, so the latest message stays for the full time
                // rather than being hidden early by the earlier timer.
                StopAllCoroutines();
                StartCoroutine(ShowSelfChatBubble(ChatMessage, chatBubbleTimer));
            }
        }
    }

    private IEnumerator ShowSelfChatBubble(RENDABEXChatMessage ChatMessage, int HideTimer)
    {
        selfBackgroundGameObject.SetActive(true);
        // Sets the text of the chat message to the Self Chat bubble.
        selfTextMeshPro.SetText(ChatMessage.message);

        // Real time is used, so the bubble still hides if time scale is 0 or slowed down.
        yield return new WaitForSecondsRealtime(HideTimer);
        selfBackgroundGameObject.SetActive(false);

        // Clears the text of the chat message to the Self Chat bubble.
        selfTextMeshPro.text = "";

        yield return null;
    }

    /// <summary>
    /// Removes the event subscription made in Start.
    /// </summary>
    private void OnDestroy()
    {
        RENDABEXCharacterEvents.OnQuarerexChatMessage -= ShowChatMessage;
    }
}
