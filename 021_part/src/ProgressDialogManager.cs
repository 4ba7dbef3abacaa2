/*
 * On Awake, instantiates one of two Inspector-assigned dialog prefabs, the VR variant when the
 * platform helper reports VR and the non-VR variant otherwise.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;

public class ProgressDialogManager : MonoBehaviour
{
    [SerializeField]
    private GameObject ProgressDialogNonVRPrefab;
    [SerializeField]
    private GameObject ProgressDialogVRPrefab;

    private void Awake()
    {
        if (!RENDABEXPlatformHelper.IsVR)
        {
            Instantiate(ProgressDialogNonVRPrefab);
        }
        else
        {
            Instantiate(ProgressDialogVRPrefab);
        }
    }
}
