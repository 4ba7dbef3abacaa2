/*
 * Each frame, enables the attached Button only when both the meeting ID field and the player name
 * field contain non-whitespace text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
        // button is null until Start has run.
        if (button != null)
        {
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
