/*
 * Records the renderer's materials and main colour on Start so that ResetColor can restore them
 * after something else has changed them.
 */
using UnityEngine;

public class HighlightHelper : MonoBehaviour {
    public Color myColor;
    public Material[] myMats;
    public void ResetColor() {
        Renderer ren = GetComponent<Renderer>();
        if (ren != null) {
            ren.materials = myMats;
            // The saved array goes back first, then the colour is applied to the first material.
            ren.material.color = myColor;
        }
    }

    void Start() {
        Renderer ren = GetComponent<Renderer>();
        if (ren != null) {
            myColor = ren.material.color;
            myMats = ren.materials;
        }
    }
}
