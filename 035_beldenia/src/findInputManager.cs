/*
 * Each time it is enabled, finds the input manager on the object tagged RewiredInputManager, gives
 * it to this object's ControlMapper and opens the mapper. If either is missing, nothing happens
 * until the next enable.
 */
using UnityEngine;
using Rewired;
using Rewired.UI.ControlMapper;
using Rewired.Integration.UnityUI;
using TMPro;

public class findInputManager : MonoBehaviour
{
    ControlMapper mapper;

    void OnEnable()
    {
        InputManager im = GameObject.FindGameObjectWithTag("RewiredInputManager")?.GetComponent<Rewired.InputManager>();

        mapper = this.GetComponent<ControlMapper>();



        if (mapper != null && im != null)
        {
            mapper.rewiredInputManager = im;
            mapper.Open();
        }

    }

}
