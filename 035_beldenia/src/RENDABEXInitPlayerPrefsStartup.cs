using UnityEngine;

public class RENDABEXInitPlayerPrefsStartup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // A saved "Quality" index wins. Without one, the current level is reapplied.
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Quality", QualitySettings.GetQualityLevel()));
    }
}
