/*
 * Drives the VR on/off start menu. A slider holds the choice (0 off, anything else on). The
 * Select, Deselect and toggle methods only set the slider. SetVRText mirrors the value into the
 * two labels. startbutton applies the value and starts the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Debug = UnityEngine.Debug;

public class RENDABEXSceneManager : MonoBehaviour
{
    [Header("UI")]
    [SerializeField]
    private Canvas canvas;
    [SerializeField] 
    private Slider slider;
    [SerializeField] 
    private Text sliderText;
    [Header("VR-UI")] 
    [SerializeField] 
    private GameObject vrUI;
    [SerializeField] 
    private GameObject vrCanvas; 
    [SerializeField] 
    private Text vrModeText;
    [Header("VR-Kit")]
    [SerializeField] 
    private GameObject vrKit;
    [SerializeField] 
    private GameObject playspace;
    [SerializeField] 
    private GameObject controllerInput;


    private void Start()
    {
        sliderText.text = "VR: OFF";
        vrModeText.text = "Off";
        vrCanvas.SetActive(true);
    }

    public void startbutton()
    {
        // Off: unloads the XR device and destroys the VR kit, controller input and VR UI so that
        // they cannot act in desktop mode.
        if (slider.value == 0)
        {
            XRSettings.LoadDeviceByName("None");
            Destroy(vrKit);
            Destroy(controllerInput);
            Destroy(vrUI);
        }
        else
        {
            XRSettings.LoadDeviceByName("OpenXR");
        }
        canvas.gameObject.SetActive(false);
        // The menu canvas is hidden before the asynchronous load of build index 0 begins.
        SceneManager.LoadSceneAsync(0);

    }

    public void SetVRText()
    {
        if (slider.value == 0)
        {
            sliderText.text = "VR: OFF";
            vrModeText.text = "OFF";
        }
        else
        {
            sliderText.text = "VR: ON";
            vrModeText.text = "ON";
        }
        
    }
    
    public void SelectVR()
    {
        slider.value = 1;
    }

    public void DeselectVR()
    {
        slider.value = 0;
    }

    public void toggleVR()
    {
        // Any non-zero value counts as on, so toggling always lands on exactly 0 or 1.
        slider.value = slider.value == 0 ? 1 : 0;
    }

    public void EndGame()
    {
        Application.Quit();
    }
}
