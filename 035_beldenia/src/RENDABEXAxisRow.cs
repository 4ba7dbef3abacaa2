/*
 * Holds a row's references to its action label and sensitivity slider.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RENDABEXAxisRow : MonoBehaviour
{
    // Public fields.
    public TextMeshProUGUI ActionName;
    public Slider SensitivitySlider;
}
