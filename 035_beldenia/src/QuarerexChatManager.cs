/*
 * Shows a character's chat text in a bubble for chatBubbleTimer seconds. On the local player's
 * instance, a Mirror client handler for RENDABEXChatMessage forwards each message to the
 * RENDABEXCharacterEvents singleton. Instances for other players subscribe to that singleton's
 * onQuarerexChatMessage event instead. A subscriber shows the text only when its NetworkIdentity
 * netId string equals the message's from field.
 */
using Mirror;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class QuarerexChatManager : MonoBehaviour
{
    /// <summary>
    /// Seconds the bubble stays visible, limited to 1 to 10 in the Inspector.
    /// </summary>
    [Range(1, 10)]
    [SerializeField]
    private int chatBubbleTimer = 5;

    private PlayerNameManager playerNameManager;

    public Action<RENDABEXChatMessage> OnChatMessageReceive;

    [SerializeField]
    private NetworkIdentity NetworkID;

    [SerializeField]
    private RENDABEXPlayerController rendaBexPlayerController;

    [SerializeField]
    private SpriteRenderer backgroundSpriteRenderer;

    [SerializeField]
    private TextMeshProUGUI textMeshPro;




    private void Awake()
    {
        Destroy(gameObject);
    }

    private void Start()
    {
        if (rendaBexPlayerController.isLocalPlayer)
        {
            // The false argument tells Mirror that receiving this message does not require an
            // authenticated connection.
            NetworkClient.RegisterHandler<RENDABEXChatMessage>(ChatMessageReceive, false);
        }
        else
        {
            RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onQuarerexChatMessage += ShowChatMessage;
        }

        playerNameManager = GameObject.FindGameObjectWithTag("PlayerNameManager").GetComponent<PlayerNameManager>();
    }

    private void ChatMessageReceive(RENDABEXChatMessage ChatMessage)
    {
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.QuarerexChatMessage(ChatMessage);
    }

    private void ShowChatMessage(RENDABEXChatMessage ChatMessage)
    {
        if (NetworkID.netId.ToString() == ChatMessage.from)
        {
            // A newer message for the same character cancels the old timer, so the old hide step
            // cannot clear the new text early.
            StopAllCoroutines();
            StartCoroutine(ShowChatBubble(ChatMessage, chatBubbleTimer));
        }
    }

    private IEnumerator ShowChatBubble(RENDABEXChatMessage ChatMessage, int HideTimer)
    {
        backgroundSpriteRenderer.gameObject.SetActive(true);
        textMeshPro.SetText(ChatMessage.message);
        // A realtime wait keeps the bubble's lifetime independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(HideTimer);
        backgroundSpriteRenderer.gameObject.SetActive(false);
        textMeshPro.text = "";
        yield return null;
    }

    private void SetupText(string text)
    {
        textMeshPro.SetText(text);
        textMeshPro.ForceMeshUpdate();
        Vector2 textSize = textMeshPro.GetRenderedValues(false);
        Vector2 padding = new Vector2(4f, 2f);
        backgroundSpriteRenderer.size = textSize + padding;
        backgroundSpriteRenderer.transform.localPosition = new Vector3(backgroundSpriteRenderer.size.x / 2f, 0f);
    }

    private void Update()
    {

    }

    private void OnDestroy()
    {
        if (rendaBexPlayerController.isLocalPlayer)
            NetworkClient.UnregisterHandler<RENDABEXChatMessage>();
        else
            OnChatMessageReceive -= ShowChatMessage;
    }
}
