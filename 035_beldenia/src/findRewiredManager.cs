/*
 * Links the Rewired input module on this object to the input manager on the object tagged
 * RewiredInputManager. It searches again every frame until that manager is found.
 */
using UnityEngine;
using Rewired;
using Rewired.Integration.UnityUI;

[RequireComponent(typeof(Rewired.Integration.UnityUI.RewiredStandaloneInputModule))]
public class findRewiredManager : MonoBehaviour
{
    RewiredStandaloneInputModule InputModule;

    // Start is called before the first frame update
    void Start()
    {
        InputModule = this.GetComponent<RewiredStandaloneInputModule>();

    }

    // Update is called once per frame
    void Update()
    {
        // Once a manager is assigned this check fails and the search stops, but it resumes if the
        // reference becomes null again. The first log line repeats every frame until the tagged
        // object exists.
        if (InputModule != null && InputModule.RewiredInputManager==null)
        {
            
                Debug.Log("Find InputModele");
                GameObject im = GameObject.FindGameObjectWithTag("RewiredInputManager");
                if (im != null)
                {
                    Debug.Log("Rewired InputModele found");


                    InputModule.RewiredInputManager = im.GetComponent<InputManager>();


                }
             

            



        }



    }
}
