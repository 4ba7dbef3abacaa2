/*
 * Tints this object's TextMeshProUGUI with PressedColor when SetColor gets true and with
 * NormalColor when it gets false; the defaults are white and black. Without that component the
 * call does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXTabButtonColorChangerTMPro : MonoBehaviour
{
    [SerializeField]
    private Color NormalColor = Color.white;
    [SerializeField]
    private Color PressedColor = Color.black;


    public void SetColor(bool value)
    {
        if (value)
        {
            TextMeshProUGUI textMesh = GetComponent<TextMeshProUGUI>();

            if (textMesh != null)
            {
                textMesh.color = PressedColor;
            }
        }
        else
        {
            TextMeshProUGUI textMesh = GetComponent<TextMeshProUGUI>();

            if (textMesh != null)
            {
                textMesh.color = NormalColor;
            }
        }
    }

}
