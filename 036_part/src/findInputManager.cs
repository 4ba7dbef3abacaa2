/*
 * On enable, gives this object's ControlMapper the Rewired input manager found by its tag and
 * opens the mapper, doing nothing if either is missing.
 */
using UnityEngine;
using Rewired.UI.ControlMapper;

public class findInputManager : MonoBehaviour
{ 
    ControlMapper mapper;
    void OnEnable()
    {
        // The ?. yields null instead of throwing when no object carries the tag.
        Rewired.InputManager inpuManager = GameObject.FindGameObjectWithTag("RewiredInputManager")?.GetComponent<Rewired.InputManager>();
        mapper = GetComponent<ControlMapper>();
        if (mapper != null && inpuManager != null)
        {
            mapper.rewiredInputManager = inpuManager;
            mapper.Open();
        }
    }
}
