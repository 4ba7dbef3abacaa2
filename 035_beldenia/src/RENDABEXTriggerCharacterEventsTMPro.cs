/*
 * Drives the same character UI flow through the RENDABEXCharacterEvents singleton. Model choices
 * go out by index. Color choices come from the i-th child Image of colorContent, tint the
 * "Image"-named Images under content, and go out as RGB. The two SetCurrent methods only update
 * the preview and log failures instead of throwing.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Same behaviour as RENDABEXTriggerCharacterEvents, but the name field is a legacy InputField.
/// </summary>
public class RENDABEXTriggerCharacterEventsTMPro : MonoBehaviour
{
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject colorContent;

    [SerializeField]
    private InputField playerNameInputField;         

    Color charcolor;

    public void TriggerNameChange()
    {
    }

    public void TriggerCharacterChange(int i)
    {
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.ChangeCharModel(i);
    }

    public void TriggerCharColor(int i)
    {
        // Unguarded: if i is out of range for colorContent's children, or the child lacks an
        // Image, this throws.
        charcolor = colorContent.transform.GetChild(i).GetComponent<Image>().color; //color

        for (int j = 0; j < content.transform.childCount; j++)
        {
            foreach (var item in content.transform.GetChild(j).gameObject.GetComponentsInChildren<Image>())
            {
                // The name filter keeps every Image with another object name untinted.
                if (item.gameObject.name == "Image")
                {
                    item.color = charcolor;
                }
            }
        }
        // The alpha channel is never forwarded.
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.ChangeCharColor(charcolor.r, charcolor.g, charcolor.b);
    }

    public void SetCurrentCharacter(int i)
    {
        try
        {
            // Turning the toggle on fires its value-changed event when its state actually changes.
            content.transform.GetChild(i).GetComponent<Toggle>().isOn = true;
        }
        catch (System.Exception ex)
        {
            Debug.Log("Could not set current Character: " + ex.Message);
        }
    }

    /// <summary>
    /// Tints the preview only and sends nothing to RENDABEXCharacterEvents; exceptions are logged.
    /// </summary>
    public void SetCurrentColor(Color color)
    {
        try
        {
            for (int j = 0; j < content.transform.childCount; j++)
            {
                foreach (var item in content.transform.GetChild(j).gameObject.GetComponentsInChildren<Image>())
                {
                    if (item.gameObject.name == "Image")
                    {
                        item.color = color;
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log("Could not set current character color: " + ex.Message);
        }
    }

}
