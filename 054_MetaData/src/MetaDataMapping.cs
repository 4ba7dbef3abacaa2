/*
 * Applies a part's metadata settings in a fixed order: visibility, turn, material, texture, Bezier
 * animation, and last the prefab replacement. Every setting is read through TryGetFirst, so only
 * the first non-empty value of a key counts and a missing key skips its step. A material, texture
 * or point set that cannot be found is logged and skipped, and the remaining steps still run.
 * importedRotations is the one state kept between calls: it holds each part's rotation from the
 * first time it is mapped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MetaData
{
    /// <summary>
    /// Applies the VF_* settings that ReadMetaData gathered from one part's model metadata to that
    /// part: visibility, rotation, material, texture, an animation along a Bezier path, and last the
    /// replacement of the part by a parametric prefab (doors and gates), which removes the part.
    /// </summary>
    public static class MetaDataMapping
    {
        /// <summary>Each turned part's rotation as imported, so that mapping it again gives the same turn.</summary>
        private static readonly ConditionalWeakTable<Transform, object> importedRotations = new ConditionalWeakTable<Transform, object>();

        #region Mapping
        public static void Mapping(string modelRootName, GameObject part, Dictionary<string, List<string>> metaData, bool keep)
        {
            // Nothing to apply; the part stays as it was imported.
            if (part == null || metaData == null || metaData.Count == 0)
            {
                return;
            }

            if (TryGetFirst(metaData, "VF_VISIBLE", out string visible))
            {
                // Any value except a case-insensitive "false" shows the part, so "no" or "0" still
                // leaves it visible. Inactive children are included.
                bool isVisible = visible.ToUpper() != "FALSE";
                foreach (Renderer renderer in part.GetComponentsInChildren<Renderer>(true))
                {
                    renderer.enabled = isVisible;
                }
            }

            // A value that does not parse, such as "90,5", skips the turn.
            if (TryGetFirst(metaData, "VF_ROTATE", out string rotate) && TryParseFloat(rotate, out float angle))
            {
                // GetValue stores the local rotation the first time this transform is seen and
                // returns that stored value afterwards. The turn is therefore always applied to
                // the imported rotation: mapping VF_ROTATE 90 twice gives 90 degrees, not 180.
                Quaternion imported = (Quaternion)importedRotations.GetValue(part.transform, t => t.localRotation);
                part.transform.localRotation = imported * Quaternion.Euler(0f, angle, 0f);
            }

            if (TryGetFirst(metaData, "VF_MATERIAL", out string materialName))
            {
                Material material = RENDABEXResources.GetMaterialFromResources(materialName.ToLower());
                // Only the renderer on the part itself is used, not those on its children as for
                // VF_VISIBLE.
                Renderer renderer = part.GetComponent<Renderer>();
                if (material != null && renderer != null)
                {
                    // Renderer.materials hands back an array copy, so the slots are filled in the
                    // copy and the array is assigned back. Every slot gets the same material.
                    Material[] materials = renderer.materials;
                    for (int i = 0; i < materials.Length; i++)
                    {
                        materials[i] = material;
                    }
                    renderer.materials = materials;
                }
                else
                {
                    Debug.Log("MetaDataMapping: material " + materialName + " not applied to " + part.name);
                }
            }

            if (TryGetFirst(metaData, "VF_TEXTURE", out string textureName))
            {
                Texture texture = RENDABEXResources.GetTextureFromResources(textureName.ToLower());
                if (texture == null)
                {
                    // Second try with the same name under the Texturen folder.
                    texture = RENDABEXResources.GetTextureFromResources("Texturen/" + textureName.ToLower());
                }
                Renderer renderer = part.GetComponent<Renderer>();
                if (texture != null && renderer != null)
                {
                    // Renderer.material gives this renderer its own material instance, so only
                    // this part's first material gets the texture.
                    renderer.material.mainTexture = texture;
                }
                else
                {
                    Debug.Log("MetaDataMapping: texture " + textureName + " not applied to " + part.name);
                }
            }

            if (TryGetFirst(metaData, "VF_BEZIER", out string bezier))
            {
                List<Vector3[]> points;
                // "bMeta" means the points are in the metadata under VF_BEZIERLIST. Any other
                // value is handed to BezierReader.
                if (bezier == "bMeta")
                {
                    // A missing list leaves values null. BezierPointsFromValues then returns null,
                    // and the else branch below logs it.
                    metaData.TryGetValue("VF_BEZIERLIST", out List<string> values);
                    points = BezierPointsFromValues(values);
                }
                else
                {
                    points = new BezierReader(bezier).BezierPoints;
                }

                if (!TryGetFirst(metaData, "VF_BEZIERNAME", out string bezierName))
                {
                    // Without VF_BEZIERNAME, the VF_BEZIER value names the path.
                    bezierName = bezier;
                }
                // repeat stays null when the key is missing.
                TryGetFirst(metaData, "VF_REPEAT", out string repeat);
                float speed = 1f;
                if (TryGetFirst(metaData, "VF_SPEED", out string speedString))
                {
                    TryParseFloat(speedString, out speed);
                }
                float interval = 0f;
                if (TryGetFirst(metaData, "VF_INTERVAL", out string intervalString))
                {
                    TryParseFloat(intervalString, out interval);
                }

                if (points != null)
                {
                    // Each call that reaches this line adds one more animation component to the
                    // part.
                    CreateBezierPathAnimation animation = part.AddComponent<CreateBezierPathAnimation>();
                    animation.CreatePathAnimation(modelRootName, points, bezierName, part, repeat, speed, interval, keep);
                }
                else
                {
                    Debug.Log("MetaDataMapping: no Bezier points in " + bezier + " for " + part.name);
                }
            }

            if (TryGetFirst(metaData, "VF_PREFAB", out string prefab))
            {
                // Missing parameters become an empty list, and a missing behavior becomes "".
                if (!metaData.TryGetValue("VF_PARAM", out List<string> paramList))
                {
                    paramList = new List<string>();
                }
                TryGetFirst(metaData, "VF_BEHAVIOR", out string behavior);
                // Runs after all other settings because every step above works on part itself.
                ReplaceWithPrefab.ReplacePrefab(part, prefab.ToLower(), paramList, behavior ?? "");
            }
        }
        #endregion

        #region Helper
        private static bool TryGetFirst(Dictionary<string, List<string>> metaData, string key, out string value)
        {
            value = null;
            // The key must have a non-null list whose first entry is non-empty. Any later entries
            // are ignored. On failure, value is null and the result is false.
            if (metaData.TryGetValue(key, out List<string> values) && values != null && values.Count > 0 && !string.IsNullOrEmpty(values[0]))
            {
                value = values[0];
            }
            return value != null;
        }

        private static bool TryParseFloat(string text, out float value)
        {
            // Parsing always uses the invariant culture, so "." is the decimal mark whatever the
            // machine's locale is.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// The Bezier points written into the metadata (VFB001…) in the layout of a Bezier file:
        /// 12 values per segment (X0 Y0 Z0 … X3 Y3 Z3) in millimetres with Z up, as metres with Y up.
        /// </summary>
        private static List<Vector3[]> BezierPointsFromValues(List<string> values)
        {
            // Fewer than 12 values cannot make one segment.
            if (values == null || values.Count < 12)
            {
                return null;
            }

            List<Vector3[]> segments = new List<Vector3[]>();
            // Only whole groups of 12 values count. For example, 30 values give 2 segments and the
            // last 6 values are ignored.
            for (int s = 0; s + 12 <= values.Count; s += 12)
            {
                float[] v = new float[12];
                for (int i = 0; i < 12; i++)
                {
                    // An entry that does not parse becomes 0.
                    TryParseFloat(values[s + i].Trim(), out v[i]);
                    // Millimetres to metres: 1500 becomes 1.5.
                    v[i] *= 0.001f;
                }
                // The second and third values swap to turn Z up into Y up. A point of 1000, 2000,
                // 3000 mm becomes (1, 3, 2).
                segments.Add(new Vector3[]
                {
                    new Vector3(v[0], v[2], v[1]),
                    new Vector3(v[3], v[5], v[4]),
                    new Vector3(v[6], v[8], v[7]),
                    new Vector3(v[9], v[11], v[10])
                });
            }
            return segments;
        }
        #endregion
    }
}
