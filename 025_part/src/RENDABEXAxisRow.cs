/*
 * References for one sensitivity row: its action label and its slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public  class RENDABEXAxisRow : MonoBehaviour {


    public TextMeshProUGUI ActionName;
    public Slider SensitivitySlider;



}
