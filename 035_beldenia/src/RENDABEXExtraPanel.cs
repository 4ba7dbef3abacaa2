/*
 * Keeps the ground and minimap toggles in step with the scene when enabled and applies toggle
 * changes back. Ground visibility is read from and written to the renderer of the object tagged
 * Floor. The minimap state comes from PlayerPrefs and is sent through the world events singleton,
 * and both choices are saved to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXExtraPanel : MonoBehaviour
{
    [SerializeField]
    private Toggle groundToggle;

    [SerializeField]
    private Toggle minimapToggle;

    void OnEnable()
    {
        SetGroundToggle();
        SetMiniMapState();
    }

    private void SetMiniMapState()
    {
        int currentState = PlayerPrefs.GetInt("MiniMapEnabled", 0);
        ApplyState(currentState, minimapToggle);
    }

    public void SetGroundToggle()
    {
        // With no Floor object or no Renderer on it, the toggle keeps its current state.
        GameObject go = GameObject.FindGameObjectWithTag("Floor");
        if (go != null)
        {
            Renderer r = go.GetComponent<Renderer>();
            if (r != null)
            {
                groundToggle.isOn = r.enabled;
            }
        }
    }

    public void ToggleGround(bool value)
    {
        GameObject go = GameObject.FindGameObjectWithTag("Floor");
        if (go != null)
        {
            Renderer r = go.GetComponent<Renderer>();
            if (r != null)
            {
                r.enabled = value;
            }
        }
        PlayerPrefs.SetInt("GroundToggle", value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ToggleMiniMap(bool value)
    {
        RENDABEXSingleton<RENDABEXWorldEvents>.Instance.SetMiniMapState(value);

        PlayerPrefs.SetInt("MiniMapEnabled", value ? 1 : 0);
        PlayerPrefs.Save();
    }

    private void ApplyState(int currentState, Toggle currentToggle)
    {
        // Only a stored 1 turns the toggle on; any other value turns it off.
        if (currentState == 1)
        {
            currentToggle.isOn = true;
        }
        else
        {
            currentToggle.isOn = false;
        }
    }
}
