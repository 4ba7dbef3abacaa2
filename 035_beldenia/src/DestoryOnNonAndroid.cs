/*
 * Immediately destroys its GameObject in Awake unless running on iOS or Android.
 */
using UnityEngine;

public class DestoryOnNonAndroid : MonoBehaviour
{
    private void Awake()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            DestroyImmediate(gameObject);
        }
    }

}
