/*
 * Shows the loading screen on wake: it instantiates the non-VR progress dialog prefab when XR is
 * disabled, otherwise the VR prefab.
 */
using UnityEngine;

/// <summary>
/// Instantiates proper platform specific loading screen
/// </summary>
public class ProgressDialogManager : MonoBehaviour
{
    [SerializeField]
    private GameObject ProgressDialogNonVRPrefab;

    [SerializeField]
    private GameObject ProgressDialogVRPrefab;

    void Awake()
    {
        if (!UnityEngine.XR.XRSettings.enabled)
            Instantiate(ProgressDialogNonVRPrefab);
        else
            Instantiate(ProgressDialogVRPrefab);
    }
}
