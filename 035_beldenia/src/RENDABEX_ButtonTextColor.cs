/*
 * Sets this object's Text to PressedColor for true and NormalColor for false, and does nothing if
 * the object has no Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEX_ButtonTextColor : MonoBehaviour
{
    [SerializeField] private Color NormalColor = Color.white;
    [SerializeField] private Color PressedColor = Color.black;

    public void SetColor(bool value)
    {
        if (value)
        {
            Text text = this.GetComponent<Text>();
            if (text != null)
                text.color = PressedColor;
        }
        else
        {
            Text text = this.GetComponent<Text>();
            if (text != null)
                text.color = NormalColor;
        }
    }
}
