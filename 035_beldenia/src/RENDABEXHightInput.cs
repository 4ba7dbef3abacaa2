/*
 * Shows the stored player height, defaulting to 1.75, in an input field and steps it by an amount
 * the caller passes in, saving to "PlayerHight" after each step. No bounds apply, so repeated
 * DownHight calls can go below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXHightInput : MonoBehaviour
{
    private float hight;
    [SerializeField]
    private InputField highttext;

    private void OnEnable()
    {
        hight = PlayerPrefs.GetFloat("PlayerHight", 1.75f);
        highttext.text = hight.ToString();
    }

    public void upHight(float add)
    {
        hight += add;
        highttext.text = hight.ToString();
        PlayerPrefs.SetFloat("PlayerHight", hight);
        PlayerPrefs.Save();
    }

    public void DownHight(float minus)
    {
        hight -= minus;
        highttext.text = hight.ToString();

        PlayerPrefs.SetFloat("PlayerHight", hight);
        PlayerPrefs.Save();
    }
}
