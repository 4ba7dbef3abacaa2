/*
 * Shows other players' chat messages as timed bubbles above their avatars on the Quarerex
 * platform. The instance on the local player registers the network handler for chat messages and
 * raises each one as a character event. Every instance listens to that event, and only the one on
 * the avatar whose id matches the sender shows the text, so no bubble appears over the local
 * player. A new message to the same avatar restarts the hide timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using TMPro;
using UnityEngine;

public class QuarerexChatManager : MonoBehaviour
{
    [SerializeField, Range(1, 15)]
    private int chatBubbleTimer = 10;   // Timer to hide chat message in Seconds

    private IPlayer rendaBexPlayerController;

    [SerializeField]
    private SpriteRenderer backgroundSpriteRenderer;

    [SerializeField]
    private TextMeshProUGUI textMeshPro;

    private void Awake()
    {
        // Removed on any platform that is not Quarerex, so no handler or event subscription is
        // made there.
        if (!RENDABEXPlatformHelper.IsQuarerex)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        rendaBexPlayerController = GetComponentInParent<IPlayer>();
        if (rendaBexPlayerController == null)
        {
            Debug.LogError("Can not find Player Component!");
            return;
        }

        // Only the local player's instance registers, so each incoming message is raised once per
        // client rather than once per avatar.
        if (rendaBexPlayerController.PlayerIsLocalPlayer)
        {
            NetworkClient.RegisterHandler<RENDABEXChatMessage>(ChatMessageReceive, false);
        }

        RENDABEXCharacterEvents.OnQuarerexChatMessage += ShowChatMessage;

    }

    private void ChatMessageReceive(RENDABEXChatMessage ChatMessage)
    {
        // Call Event and only work local player
        RENDABEXCharacterEvents.QuarerexChatMessage(ChatMessage);
    }


    private void ShowChatMessage(RENDABEXChatMessage ChatMessage)
    {
        Debug.Log("ChatShowChatMessagessage: " + ChatMessage.message);
        // Nothing todo for local player
        if (!rendaBexPlayerController.PlayerIsLocalPlayer)
        {
            // Only show bubbles on fitting player
            if (rendaBexPlayerController.PlayerUnetID.ToString() == ChatMessage.from)
            {
                // Stopping all coroutines cancels a pending hide from an earlier message, so the
                // new text stays for the full chatBubbleTimer.
                StopAllCoroutines();
                StartCoroutine(ShowChatBubble(ChatMessage, chatBubbleTimer));
            }
        }
    }

    IEnumerator ShowChatBubble(RENDABEXChatMessage ChatMessage, int HideTimer)
    {
        backgroundSpriteRenderer.gameObject.SetActive(true);
        textMeshPro.SetText(ChatMessage.message);

        // A realtime wait, so the bubble hides after chatBubbleTimer seconds (default 10, 1 to 15
        // in the Inspector) whatever Time.timeScale is.
        yield return new WaitForSecondsRealtime(HideTimer);

        backgroundSpriteRenderer.gameObject.SetActive(false);
        textMeshPro.text = "";
        yield return null;
    }

    /// <summary>
    /// Sizes the background to the rendered text plus 4 by 2 units of padding and shifts it right
    /// by half its width, keeping its left edge at the parent's origin; for example, text rendering
    /// 20 by 3 gives a 24 by 5 sprite at x = 12.
    /// </summary>
    private void SetupText(string text)
    {
        textMeshPro.SetText(text);
        textMeshPro.ForceMeshUpdate();
        Vector2 size_container = textMeshPro.GetRenderedValues(false);
        Vector2 paddingSize = new Vector2(4, 2);
        backgroundSpriteRenderer.size = size_container + paddingSize;
        backgroundSpriteRenderer.transform.localPosition = new Vector3(backgroundSpriteRenderer.size.x / 2f, 0f);

    }

    private void OnDestroy()
    {
        // The null check covers a Start that returned early or never ran because Awake destroyed
        // the object first.
        if (rendaBexPlayerController != null && rendaBexPlayerController.PlayerIsLocalPlayer)
        {
            NetworkClient.UnregisterHandler<RENDABEXChatMessage>();
        }

        RENDABEXCharacterEvents.OnQuarerexChatMessage -= ShowChatMessage;
    }


}
