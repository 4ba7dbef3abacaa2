/*
 * When XR is enabled, deactivates and then destroys the assigned object. Deactivating first hides
 * it right away, because Destroy only takes effect at the end of the frame.
 */
using UnityEngine;
using UnityEngine.XR;

public class RENDABEXNonVRDestory : MonoBehaviour
{
    [SerializeField] 
    private GameObject destoryMeWhenNone;
    private void Start()
    {
        if (XRSettings.enabled)
        {
            destoryMeWhenNone.SetActive(false);
            Destroy(destoryMeWhenNone);
        }
    }
}
