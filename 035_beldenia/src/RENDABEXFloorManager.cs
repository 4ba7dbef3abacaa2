/*
 * Shows or hides this object's renderer from the saved GroundToggle preference, and keeps its
 * current state when the preference is unset.
 */
using UnityEngine;
public class RENDABEXFloorManager : MonoBehaviour
{
    void Start()
    {
        Renderer r = this.GetComponent<Renderer>();
        if (r != null)
        {
            r.enabled = (PlayerPrefs.GetInt("GroundToggle", r.enabled ?1:0)==1?true:false);
        }
    }

   
}
