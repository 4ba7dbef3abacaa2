/*
 * Destroys its GameObject in Awake on every platform, immediately inside the editor.
 */
using UnityEngine;

public class DisableOnWindows : MonoBehaviour
{

    private void Awake()
    {
        if (Application.isEditor)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
