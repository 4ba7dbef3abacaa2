using UnityEngine;

/// <summary>
/// Moves this canvas onto the "UI" sorting layer, which must exist in the project settings.
/// </summary>
public class CSGMRTKDropDownFix : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Canvas>().sortingLayerName = "UI";
    
    }

   

}
