/*
 * Enables the connect button only while both the meeting ID field and the player name field hold
 * non-whitespace text, and it rechecks this every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RENDABEX.i4MEETING.UI.Lobby
{
    [RequireComponent(typeof(Button))]
    public class RENDABEXConnectButtonExtension : MonoBehaviour
    {
        private Button button;

        [SerializeField]
        private TMP_InputField MeetingIDField;

        [SerializeField]
        private TMP_InputField PlayerNameField;

        void Start()
        {
            button = GetComponent<Button>();
        }

        void Update()
        {
            if (button != null)
            {
                // Whitespace-only input such as "   " counts as empty and keeps the button
                // disabled.
                if (string.IsNullOrWhiteSpace(MeetingIDField.text) || string.IsNullOrWhiteSpace(PlayerNameField.text))
                {
                    button.interactable = false;
                }
                else
                {
                    button.interactable = true;
                }
            }
        }
    }
}
