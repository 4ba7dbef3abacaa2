/*
 * Lets the light's shadow mode be read and set, and keeps the global shadow quality matching that
 * mode. Start applies the mode saved under the "Shadows" PlayerPrefs key.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]

public class ToggleShadows : MonoBehaviour {

    private Light directonalLight;

    void Start() {
        directonalLight = GetComponent<Light>();
        // A missing key reads as 0, which is LightShadows.None, so shadows start disabled.
        ShadowSetting = (LightShadows)PlayerPrefs.GetInt("Shadows");
    }

    public LightShadows ShadowSetting {
        // Relies on Start having cached the Light; it cannot be used before that.
        get { return directonalLight.shadows; }
        set {
            directonalLight.shadows = value;
            // Soft maps to All, Hard to HardOnly, and None disables shadows.
            switch (value) {
                case LightShadows.None:
                    QualitySettings.shadows = ShadowQuality.Disable;
                    break;
                case LightShadows.Soft:
                    QualitySettings.shadows = ShadowQuality.All;
                    break;
                case LightShadows.Hard:
                    QualitySettings.shadows = ShadowQuality.HardOnly;
                    break;
                default:
                    break;
            }
        }
    }
}
