using System.Collections.Generic;
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;

/// <summary>
/// On Quarerex, hides the listed objects; on other platforms it removes itself.
/// </summary>
public class QuarerexHowToManager : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> ObjectsToHide;

    private void Awake()
    {
        if (!RENDABEXPlatformHelper.IsQuarerex)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (RENDABEXPlatformHelper.IsQuarerex)
        {
            // Any null entry in the list throws here and stops the rest from being hidden.
            foreach (GameObject item in ObjectsToHide)
            {
                item.SetActive(false);
            }
        }
    }
}
