/*
 * Restores the saved character choice into two toggles at start and saves each new choice to
 * PlayerPrefs under CharacterGender, 0 for female and 1 for male.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXCharacterSelection : MonoBehaviour
{
    public Toggle CharacterFemaleToggle;
    public Toggle CharacterMaleToggle;

    void Start()
    {
        switch (PlayerPrefs.GetInt("CharacterGender", 0))
        {
            case 0:
                {
                    CharacterFemaleToggle.isOn = true;
                    // Invoked directly because assigning isOn raises onValueChanged only when the
                    // value changes, so listeners see the choice even if the toggle was already
                    // on.
                    CharacterFemaleToggle.onValueChanged.Invoke(true);
                    break;
                }
            case 1:
                {
                    CharacterMaleToggle.isOn = true;
                    CharacterMaleToggle.onValueChanged.Invoke(true);
                    break;
                }
            default:
                {
                    CharacterFemaleToggle.isOn = true;
                    CharacterFemaleToggle.onValueChanged.Invoke(true);
                    break;
                }
        }
    }

    public void OnFemaleSelected(bool selected)
    {
        // Ignores deselection, so turning the other toggle off never overwrites the stored value.
        if (selected)
        {
            PlayerPrefs.SetInt("CharacterGender", 0);
            PlayerPrefs.Save();
        }
    }

    public void OnMaleSelected(bool selected)
    {
        if (selected)
        {
            PlayerPrefs.SetInt("CharacterGender", 1);
            PlayerPrefs.Save();
        }
    }
}
