/*
 * Turns this object toward the main camera on each physics step.
 */
using UnityEngine;

public class RENDABEXLookAtCamera : MonoBehaviour
{
    Transform focusObj;

    void Start()
    {
        // The camera is looked up only once, so if no main camera exists at start, the object
        // never turns.
        if (Camera.main != null)
        {
            this.focusObj = Camera.main.transform;
        }
    }

    void FixedUpdate()
    {
        if (this.focusObj != null)
        {
            transform.LookAt(this.focusObj);
        }
    }
}
