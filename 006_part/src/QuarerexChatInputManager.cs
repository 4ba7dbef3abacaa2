/*
 * Runs a one-shot chat entry box. On start it focuses the text field and frees the cursor. When
 * editing ends with Enter, any non-empty text is sent to the server as a say message and the box
 * destroys itself; Escape closes it without sending. The sender is tagged with the local player's
 * network id as text, which the chat bubble code matches against each avatar's id.
 */
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.Utility;
using Mirror;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuarerexChatInputManager : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField ChatInputField;

    private Rewired.Player player;

    private void Start()
    {
        player = ReInput.players.GetPlayer(0);
        ChatInputField.Select();
        ChatInputField.ActivateInputField();
        RENDABEXCursorManager.Instance?.releaseCursor();
        RENDABEXCursorManager.Instance?.ShowNewDialog(gameObject);
        ChatInputField.onEndEdit.AddListener(delegate (string val)
        {
            // onEndEdit also fires when the field loses focus, so checking which key went down
            // this frame separates submit and cancel from a click away, which leaves the box open.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                RENDABEXCursorManager.Instance?.HideDialog(gameObject);
                if (!string.IsNullOrEmpty(val))
                {
                    sendChatMessage(val, chatMessageType.say);
                }

                Destroy(gameObject);
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                RENDABEXCursorManager.Instance?.HideDialog(gameObject);
                RENDABEXCursorManager.Instance?.fixCursor();
                Destroy(gameObject);
            }
        });

    }

    private void sendChatMessage(string message, RENDABEX.i4MEETING.Network.Messages.chatMessageType type)
    {
        // from carries the netId as a string; QuarerexChatManager compares it with
        // PlayerUnetID.ToString(), so both sides must produce the same text for a bubble to
        // appear.
        NetworkClient.Send(new RENDABEXChatMessage
        {
            message = message,
            messageType = type,
            from = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer.GetComponent<NetworkIdentity>().netId.ToString()
        });
    }

    public void OnEditEnd(string message)
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            if (player.GetButtonDown("UISubmit"))
            {
                RENDABEXCursorManager.Instance?.fixCursor();
                Destroy(gameObject);
            }
        }
    }



}
