/*
 * Saves the character model index and colour to PlayerPrefs whenever the character events report a
 * change, subscribing only while enabled. The values are stored under CharacterGender and
 * PlayerColorRed, Green and Blue, and Save runs after every change so they are written
 * immediately.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;

namespace RENDABEX.i4MEETING.UI.Common
{
    public class RENDABEXSavePlayerPrefCharacter : MonoBehaviour
    {
        private void OnEnable()
        {
            RENDABEXCharacterEvents.OnChangeCharModel += Current_onChangeCharModel;
            RENDABEXCharacterEvents.OnChangeCharColor += Current_onChangeCharColor;
        }
        private void OnDisable()
        {
            RENDABEXCharacterEvents.OnChangeCharModel -= Current_onChangeCharModel;
            RENDABEXCharacterEvents.OnChangeCharColor -= Current_onChangeCharColor;
        }
        private void Current_onChangeCharColor(float r, float g, float b)
        {
            PlayerPrefs.SetFloat("PlayerColorRed", r);
            PlayerPrefs.SetFloat("PlayerColorGreen", g);
            PlayerPrefs.SetFloat("PlayerColorBlue", b);
            PlayerPrefs.Save();
        }

        private void Current_onChangeCharModel(int obj)
        {
            PlayerPrefs.SetInt("CharacterGender", obj);
            PlayerPrefs.Save();
        }
    }
}
