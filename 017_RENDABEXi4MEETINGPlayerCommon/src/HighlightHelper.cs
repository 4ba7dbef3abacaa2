/*
 * Remembers the renderer's materials and first material color at Start, so ResetColor can put both
 * back after other code has changed them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RENDABEX.i4MEETING.Player.Common
{
    public class HighlightHelper : MonoBehaviour
    {
        public Color myColor;

        public Material[] myMats;

        public void ResetColor()
        {
            var renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                // The materials go back before the color, so the saved color lands on the restored
                // first material and not on a replacement.
                renderer.materials = myMats;
                renderer.material.color = myColor;
            }
        }


        private void Start()
        {
            var renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                myColor = renderer.material.color;
                myMats = renderer.materials;
            }
        }
    }
}
