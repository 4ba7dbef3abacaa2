using UnityEngine;

public class DestoryOnAndroid : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Removes this object on iOS as well as Android, despite the class name.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            Destroy(gameObject);
        }

    }

}
