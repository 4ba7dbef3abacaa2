/*
 * Writes each avatar model and colour change reported by RENDABEXCharacterEvents to PlayerPrefs
 * and saves immediately, subscribed only while enabled.
 */
using UnityEngine;

/// <summary>
/// Saves avatar model and colour changes under the keys that RENDABEXLoginPanel.UpdateModel reads.
/// </summary>
public class RENDABEXSavePlayerPrefCharacter : MonoBehaviour
{


    void OnEnable()
    {
        // Instance is read here without a null check, so RENDABEXCharacterEvents must exist before
        // this component is enabled.
        RENDABEXCharacterEvents.Instance.onChangeCharModel += Current_onChangeCharModel;
        RENDABEXCharacterEvents.Instance.onChangeCharColor += Current_onChangeCharColor;
    }

    void OnDisable()
    {      
        if (RENDABEXCharacterEvents.Instance != null)
        {
            RENDABEXCharacterEvents.Instance.onChangeCharModel -= Current_onChangeCharModel;
        }

        if (RENDABEXCharacterEvents.Instance != null)
        {
            RENDABEXCharacterEvents.Instance.onChangeCharColor -= Current_onChangeCharColor;
        }
    }


    private void Current_onChangeCharColor(float r, float g, float b)
    {

        PlayerPrefs.SetFloat("PlayerColorRed", r);
        PlayerPrefs.SetFloat("PlayerColorGreen", g);
        PlayerPrefs.SetFloat("PlayerColorBlue", b);
        // Saving right after each change keeps the stored colour current even if the application
        // closes without a further save.
        PlayerPrefs.Save();

    }

    private void Current_onChangeCharModel(int obj)
    {
        // The model index is stored under CharacterGender, which RENDABEXLoginPanel later uses as
        // an index into its avatar sprites.
        PlayerPrefs.SetInt("CharacterGender", obj);
        PlayerPrefs.Save();

    }
}
