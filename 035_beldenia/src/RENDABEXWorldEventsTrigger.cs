/*
 * Shows or hides Floor from the "GroundEnabled" PlayerPrefs string and from onSetGroundState
 * events. Start applies a stored "true" or "false". When nothing is stored, it writes "true" and
 * leaves Floor as it is in the scene. Any other stored value is ignored.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;

public class RENDABEXWorldEventsTrigger : MonoBehaviour
{
    [SerializeField]
    private GameObject Floor;

    private string currentState;


    // Start is called before the first frame update
    void Start()
    {
        currentState = PlayerPrefs.GetString("GroundEnabled");

        if (currentState == "")
        {
            PlayerPrefs.SetString("GroundEnabled", "true");
        }
        else if (currentState == "true")
        {
            UpdateGroundObject(true);
        }
        else if (currentState == "false")
        {
            UpdateGroundObject(false);
        }
    }

    void OnEnable()
    {
        RENDABEXWorldEvents.onSetGroundState += SetGroundState;
    }

    void OnDisable()
    {
        RENDABEXWorldEvents.onSetGroundState -= SetGroundState;
    }

    void SetGroundState(bool state)
    {
        

        UpdateGroundObject(state);
        

        // bool.ToString gives "True" or "False"; lowercasing matches the strings Start compares
        // against.
        PlayerPrefs.SetString("GroundEnabled", state.ToString().ToLower());
        PlayerPrefs.Save();
    }

    void UpdateGroundObject(bool state)
    {
        Floor.SetActive(state);
    }

    

}
