/*
 * Swaps renderer materials between highlight copies and the originals, with originMaterials as the
 * only record of which renderers are highlighted now. SetState sends a mark to SetColorToHighlight
 * and an unmark to SetColorToOriginRecursive. Both walk every renderer under the part, inactive
 * ones included, so marking a parent also covers its children. ResetAll restores each recorded
 * renderer and then empties the record.
 */
using System.Collections.Generic;
using RENDABEX.i4MEETING.Interface;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Loader
{
    /// <summary>
    /// Sits on the root of a loaded model and keeps the marking state of its parts: a highlighted
    /// part (and its children) shows the highlight colour on every material; its original
    /// materials are kept and put back when the part is restored or the model is reset.
    /// </summary>
    public class RENDABEXSpawnedObjectStates : MonoBehaviour, ISpawnedObjectStates
    {
        [SerializeField] private Color highlightColor = Color.yellow;

        /// <summary>
        /// A renderer present as a key is showing highlight copies, and its value is the material
        /// array it had before.
        /// </summary>
        private readonly Dictionary<Renderer, Material[]> originMaterials = new Dictionary<Renderer, Material[]>();

        #region ISpawnedObjectStates
        public void ResetAll()
        {
            foreach (KeyValuePair<Renderer, Material[]> origin in originMaterials)
            {
                // Skips renderers destroyed since they were highlighted, for which Unity's null
                // check is true.
                if (origin.Key != null)
                {
                    origin.Key.materials = origin.Value;
                }
            }
            originMaterials.Clear();
        }

        public void SetState(bool marked, GameObject part)
        {
            if (marked)
            {
                SetColorToHighlight(part);
            }
            else
            {
                SetColorToOriginRecursive(part);
            }
        }

        public void SetColorToOriginRecursive(GameObject part)
        {
            if (part == null)
            {
                return;
            }

            foreach (Renderer renderer in part.GetComponentsInChildren<Renderer>(true))
            {
                if (originMaterials.TryGetValue(renderer, out Material[] materials))
                {
                    renderer.materials = materials;
                    originMaterials.Remove(renderer);
                }
            }
        }

        public void SetColorToHighlight(GameObject part)
        {
            if (part == null)
            {
                return;
            }

            foreach (Renderer renderer in part.GetComponentsInChildren<Renderer>(true))
            {
                // An already highlighted renderer is skipped, so the first recorded originals are
                // kept and a second mark never stores highlight copies as originals.
                if (originMaterials.ContainsKey(renderer))
                {
                    continue;
                }

                Material[] materials = renderer.materials;
                Material[] highlighted = new Material[materials.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    // Each slot gets its own copy, so the original materials keep their colour; an
                    // empty slot gets a new Standard-shader material.
                    highlighted[i] = materials[i] != null ? new Material(materials[i]) : new Material(Shader.Find("Standard"));
                    highlighted[i].color = highlightColor;
                }
                originMaterials.Add(renderer, materials);
                renderer.materials = highlighted;
            }
        }
        #endregion
    }
}
