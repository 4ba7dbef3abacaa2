/*
 * Drives a one-shot chat entry box. On Start it focuses the input field, releases the cursor and
 * registers itself as an open dialog with RENDABEXCursorManager. When editing ends with Return or
 * keypad Enter, non-empty text goes to the server as a say message tagged with the local player's
 * netId, and the box destroys itself. Escape closes it without sending and calls fixCursor.
 */
using Mirror;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuarerexChatInputManager : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField ChatInputField;

    private Player player;

    private void Start()
    {
        player = ReInput.players.GetPlayer(0);
        ChatInputField.Select();
        ChatInputField.ActivateInputField();
        RENDABEXSingleton<RENDABEXCursorManager>.Instance.releaseCursor();
        RENDABEXSingleton<RENDABEXCursorManager>.Instance.ShowNewDialog(gameObject);
        ChatInputField.onEndEdit.AddListener(val =>
        {
            // onEndEdit also fires when focus is lost. The key checks decide between send, cancel
            // and nothing, so clicking elsewhere leaves the box in place.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance.HideDialog(gameObject);
                if (!string.IsNullOrEmpty(val))
                {
                    sendChatMessage(val, chatMessageType.say);
                }
                Destroy(gameObject);
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance.HideDialog(gameObject);
                RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
                Destroy(gameObject);
            }
        });

        var identity = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer.GetComponent<NetworkIdentity>();
    }

    private void sendChatMessage(string message, chatMessageType type)
    {
        var identity = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer.GetComponent<NetworkIdentity>();
        var chatMessage = new RENDABEXChatMessage
        {
            message = message,
            messageType = type,
            from = identity.netId.ToString()
        };
        // QuarerexChatManager compares the from string with each character's netId to choose where
        // the bubble shows.
        NetworkClient.Send(chatMessage);
    }

    /// <summary>
    /// Closes the box without sending when the Rewired UISubmit button is pressed and Escape is
    /// not.
    /// </summary>
    public void OnEditEnd(string message)
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            if (player.GetButtonDown("UISubmit"))
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
                Destroy(gameObject);
            }
        }
    }
}
