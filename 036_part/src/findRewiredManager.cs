/*
 * Each frame, while this object's input module has no Rewired input manager, looks up the object
 * tagged RewiredInputManager and assigns its manager, logging each attempt. After a manager is
 * assigned, the check does no further work.
 */
using UnityEngine;
using Rewired.Integration.UnityUI;

[RequireComponent(typeof(RewiredStandaloneInputModule))]
public class findRewiredManager : MonoBehaviour
{
    RewiredStandaloneInputModule InputModule;

    void Start()
    {
        InputModule = GetComponent<RewiredStandaloneInputModule>();

    }


    // Update is called once per frame
    void Update()
    {
        if (InputModule != null && InputModule.RewiredInputManager == null)
        {
            Debug.Log("Find InputModele");
            GameObject managerObject = GameObject.FindGameObjectWithTag("RewiredInputManager");
            if (managerObject != null)
            {
                Debug.Log("Rewired InputModele found");
                InputModule.RewiredInputManager = managerObject.GetComponent<Rewired.InputManager>();
            }
        }
    }
}
