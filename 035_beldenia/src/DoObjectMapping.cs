/*
 * Applies rows of a CSV object mapping to scene objects. Each public static method takes the
 * matched GameObjects and one CSVObjectMappingEntry: its Prefab field names a resource or a color
 * word, and its Parameter list holds the row's extra columns as strings. Assets are looked up by
 * lower-cased name through RENDABEXResources, and numeric columns are read with
 * ParseStringListToFloat or an equal invariant-culture parse. The material, texture and color
 * methods first call CreateMeshUv so each mesh gets planar UVs in world units before tiling is
 * applied. No state is kept between calls; Instantiate and Destroy are called unqualified through
 * the inherited Object members.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class DoObjectMapping : MonoBehaviour
{

    /// <summary>
    /// Adds one child named myLight with a Light to each matched object. With exactly ten
    /// parameters, Parameter[0] picks the light type and Parameter[1..9] become listNumber[0..8]:
    /// [0..2] red, green and blue, [4] spot angle, [5] intensity, [6..8] an offset that is negated
    /// into the local position. A column that fails to parse keeps its default from listNumber. Any
    /// other count gives a fixed white spot light.
    /// </summary>
    public static void CreateLightObjects(List<GameObject> allLights, CSVConfiguration.CSVObjectMappingEntry map) {
        foreach (GameObject gO in allLights) {
            GameObject g = new GameObject("myLight");
            g.AddComponent<MeshRenderer>();
            // The child is parented before the light's position is set, so the copied world
            // position puts it on the object; the later localPosition assignment replaces that
            // when parameters are given.
            g.transform.SetParent(gO.transform);
            Light light = g.AddComponent<Light>();
            light.transform.localScale = gO.transform.localScale;
            light.transform.position = gO.transform.position;
            // Euler(90, 0, 0) turns the light's forward axis from +Z to straight down, so spot
            // lights shine toward the floor.
            light.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            light.shadows = LightShadows.Soft;
            light.renderMode = LightRenderMode.ForcePixel;

            g.isStatic = true;

            if (map.Parameter.Count == 10) {
                string[] list = { (string)map.Parameter[1], (string)map.Parameter[2], (string)map.Parameter[3], (string)map.Parameter[4], (string)map.Parameter[5], (string)map.Parameter[6], (string)map.Parameter[7], (string)map.Parameter[8], (string)map.Parameter[9] };
                float[] listNumber = { 255, 255, 255, 3, 40, 0.01f, 0, 0, 0 };
                float helper;
                //Convert List to float
                for (int i = 0; i < list.Length; i++) {
                    if (float.TryParse(list[i], NumberStyles.Any, CultureInfo.InvariantCulture, out helper)) {
                        listNumber[i] = helper;
                    }
                }
                // Range uses the world height copied above plus the ninth column divided by 1000:
                // a light at y = 2.5 with column 9 = 300 gets range 2.8. The position change
                // further down does not alter this value.
                float range = light.transform.position.y + listNumber[8] / 1000;

                // Matching is case-sensitive; an unknown or missing type name falls to the default
                // spot light, and Directional ignores range and angle.
                switch (map.Parameter[0] as string) {                    //Light spot, directional, point, area, rectangle
                    case "Spot":
                        light.type = LightType.Spot;
                        light.range = range;
                        light.spotAngle = listNumber[4];
                        break;
                    case "Directional":
                        light.type = LightType.Directional;
                        break;
                    case "Point":
                        light.type = LightType.Point;
                        light.range = range;
                        break;
                    case "Rectangle":
                        light.type = LightType.Rectangle;
                        light.range = range;
                        light.spotAngle = listNumber[4];
                        break;
                    case "Disc":
                        light.type = LightType.Disc;
                        light.range = range;
                        light.spotAngle = listNumber[4];
                        break;
                    default:
                        light.type = LightType.Spot;
                        light.range = range;
                        light.spotAngle = listNumber[4];
                        break;
                }
                light.intensity = listNumber[5];
                // The last three columns are subtracted, so (0.2, 0, 0.5) becomes local position
                // (-0.2, 0, -0.5), measured in the parent object's scaled local space.
                light.transform.localPosition = new Vector3(-listNumber[6], -listNumber[7], -listNumber[8]);
                Color color = new Color(listNumber[0], listNumber[1], listNumber[2], 0);
                light.color = color;
            }
            else {
                light.type = LightType.Spot;
                light.color = Color.white;
                // Without ten parameters the range equals the object's world height, so an object
                // at y = 3 gets range 3.
                light.range = gO.transform.position.y;
                light.spotAngle = 40;
                light.intensity = 0.01f;
            }
        }
    }

    /// <summary>
    /// Places a copy of the named prefab at each matched object, under the same parent. With
    /// exactly ten parameters the first six are parsed: [0..2] a position offset, [3] a yaw in
    /// degrees, [4] a uniform scale factor. bDeleteOrigin chooses between replacing each original
    /// and adding a copy beside it. If the prefab is not found nothing happens.
    /// </summary>
    public static void CreateObjects(List<GameObject> allObjects, CSVConfiguration.CSVObjectMappingEntry map, bool bDeleteOrigin) {
        GameObject prefab = RENDABEXResources.GetGameObjectFromResources(map.Prefab.ToLower());
        if (prefab != null) {
            float[] list = new float[10];
            bool bSuccess = false;
            // Any other parameter count leaves bSuccess false: copies are still made at the
            // original positions but keep the prefab's rotation and scale.
            if (map.Parameter.Count == 10) {
                list = ParseStringListToFloat(map.Parameter, 6);
                bSuccess = true;
            }

            foreach (GameObject gO in allObjects) {
                GameObject g = Instantiate(prefab);
                g.transform.position = gO.transform.position;
                g.transform.parent = gO.transform.parent;
                if (bSuccess) {
                    if (bDeleteOrigin) {
                        // Replacement mode adds the offset in world space: an original at (4, 0,
                        // 2) with offset (0, 0.8, 0) gets its copy at (4, 0.8, 2).
                        g.transform.position = new Vector3(gO.transform.position.x + list[0], gO.transform.position.y + list[1], gO.transform.position.z + list[2]);
                    }
                    else {
                        // Without deletion the offset is a local position under the original's
                        // parent, so the world position copied above is discarded.
                        g.transform.localPosition = new Vector3(list[0], list[1], list[2]);
                    }
                    // 999 stands for a random turn between 0 and 360 degrees about the world up
                    // axis; any other value is used as degrees. Either way the prefab's own
                    // rotation is replaced.
                    if (list[3] == 999) {
                        float randomRotationY = Random.Range(0f, 360f);
                        g.transform.rotation = Quaternion.AngleAxis(randomRotationY, Vector3.up);
                    }
                    else {
                        g.transform.rotation = Quaternion.AngleAxis(list[3], Vector3.up);
                    }

                    float scale = list[4];
                    if(scale == 0) {
                        scale = 1;
                    }

                    // Scaling multiplies the prefab's own scale, so a prefab at (1, 2, 1) with
                    // factor 1.5 ends at (1.5, 3, 1.5); a factor of 0 or an unparsable column
                    // leaves it unchanged.
                    Vector3 oldscale = g.transform.localScale;
                    g.transform.localScale = new Vector3(oldscale[0] * scale, oldscale[1] * scale, oldscale[2]*scale);

                    // Leaving the loop here means that, when adding with parsed parameters, only
                    // the first object in the list receives a copy.
                    if (!bDeleteOrigin) //Quick fix, only first kitchentable fits
                        break;
                }
                if (bDeleteOrigin) {
                    // Originals are destroyed even when parsing did not succeed; Unity carries out
                    // Destroy at the end of the current frame.
                    Destroy(gO);
                }
            }
        }
    }

    /// <summary>
    /// Adds a single copy of the named prefab to the loaded model when the row has exactly ten
    /// parameters, regardless of how many objects matched. Parameter[4] names the node to attach
    /// to; the search covers loadedFbx and its active descendants, and the first match wins. If no
    /// node matches, the copy stays at the scene root and the local position below acts as a world
    /// position.
    /// </summary>
    public static void CreateAdditionalObjects(List<GameObject> allObjects, CSVConfiguration.CSVObjectMappingEntry map, GameObject loadedFbx) {
        GameObject prefab = RENDABEXResources.GetGameObjectFromResources(map.Prefab.ToLower());
        if (prefab != null) {
            float[] list = new float[10];
            if (map.Parameter.Count == 10) {
                // Only the first four columns are numbers, position x, y, z and yaw; the fifth is
                // the node name, read as a string below.
                list = ParseStringListToFloat(map.Parameter, 4);
            }
            else
                return;

            GameObject g = Instantiate(prefab);

            foreach (Transform child in loadedFbx.GetComponentsInChildren<Transform>()) {
                if (child.gameObject.name == (string)map.Parameter[4]) {
                    g.transform.parent = child.gameObject.transform;
                    break;
                }
            }
            g.transform.localPosition = new Vector3(list[0], list[1], list[2]);

            g.transform.rotation = Quaternion.AngleAxis(list[3], Vector3.up);

            // list holds four values here, so the length test fails, scale is 0 and becomes 1, and
            // the prefab keeps its own scale.
            float scale = list.Length > 4 ? list[4] : 0;
            if (scale == 0) {
                scale = 1;
            }

            Vector3 oldscale = g.transform.localScale;
            g.transform.localScale = new Vector3(oldscale[0] * scale, oldscale[1] * scale, oldscale[2] * scale);
        }
    }

    /// <summary>
    /// Replaces every material slot of each object's MeshRenderer with the named material, after
    /// CreateMeshUv has given the mesh UVs in world units. With at least three parameters the first
    /// two are tile sizes along U and V, and their reciprocals become mainTextureScale: a size of 2
    /// gives scale 0.5, one repeat per 2 units. A size of 0 or an unparsable column means 1. If the
    /// material is not found, the objects are left untouched.
    /// </summary>
    public static void ChangeObjectMaterial(List<GameObject> allObjects, CSVConfiguration.CSVObjectMappingEntry map) {
        Material material = RENDABEXResources.GetMaterialFromResources(map.Prefab.ToLower());

        float[] list = new float[2];
        float scaleX = 1f;
        float scaleZ = 1f;
        if (map.Parameter.Count >= 3) {
            list = ParseStringListToFloat(map.Parameter, 2);
            if (list[0] == 0)
            {
                scaleX = 1;
            }
            else
                scaleX = 1 / list[0];

            if (list[1] == 0)
            {
                scaleZ = 1;
            }
            else
                scaleZ = 1 / list[1];
        }

        if (material != null) {
            foreach (GameObject gO in allObjects) {
                CreateMeshUv(gO);

                Material[] mats = gO.GetComponent<MeshRenderer>().materials;
                for (int i = 0; i < mats.Length; i++) {
                    mats[i] = material;
                }
                gO.GetComponent<MeshRenderer>().materials = mats;
                // Reading rend.material gives the renderer its own instance of the material, so
                // the tiling is set per object and the loaded asset keeps its scale.
                Renderer[] renderer = gO.GetComponents<Renderer>();
                foreach (Renderer rend in renderer) {
                    rend.material.mainTextureScale = new Vector2(scaleX, scaleZ);
                }

            }
        }
    }

    /// <summary>
    /// Puts the named texture into _MainTex of each renderer's material and sets tiling from the
    /// first two parameters exactly as ChangeObjectMaterial does. The name is tried as given and
    /// then under Texturen/; if both fail, nothing changes.
    /// </summary>
    public static void AddTextureToObject(List<GameObject> allObjects, CSVConfiguration.CSVObjectMappingEntry map) {
        Texture texture = RENDABEXResources.GetTextureFromResources(map.Prefab.ToLower());

        if (texture == null) {
            texture = RENDABEXResources.GetTextureFromResources("Texturen/" + map.Prefab.ToLower());
        }

        float[] list = new float[2];
        float scaleX = 1f;
        float scaleZ = 1f;
        if (map.Parameter.Count >= 3)
        {
            list = ParseStringListToFloat(map.Parameter, 2);
            if (list[0] == 0)
            {
                scaleX = 1;
            }
            else
                scaleX = 1 / list[0];

            if (list[1] == 0)
            {
                scaleZ = 1;
            }
            else
                scaleZ = 1 / list[1];
        }

        if (texture != null)
        {
            foreach (GameObject gO in allObjects)
            {
                CreateMeshUv(gO);

                Renderer[] renderer = gO.GetComponents<Renderer>();
                for (int i = 0; i < renderer.Length; i++)
                {
                    // material returns a per-renderer instance, so other objects using the
                    // original material are not retextured.
                    renderer[i].material.SetTexture("_MainTex", texture);          //set Template to Texture
                    renderer[i].material.mainTextureScale = new Vector2(scaleX, scaleZ);
                }
            }
        }
    }

    /// <summary>
    /// Gives each object its own new Standard-shader material with a flat color. A Prefab value
    /// other than rgb is matched as a lower-case color word. rgb reads Parameter[0..2] as red,
    /// green and blue in Unity's 0 to 1 range, for example 1, 0.5, 0 for orange, with alpha 1. An
    /// unknown word or any unparsable channel leaves the shader's default color, but the new
    /// material still replaces all of the object's materials.
    /// </summary>
    public static void AddColorToObject(List<GameObject> allObjects, CSVConfiguration.CSVObjectMappingEntry map) {
        string color = map.Prefab;
        bool bEasyColor = (color != "rgb") ? true : false;

        foreach (GameObject gO in allObjects) {
            CreateMeshUv(gO);
            Material setColor = new Material(Shader.Find("Standard"));
            if (setColor != null) {
                if (bEasyColor) {
                    switch (color)                                      //if color is written per word
                    {
                        case "black":
                            setColor.color = Color.black;
                            break;
                        case "blue":
                            setColor.color = Color.blue;
                            break;
                        case "clear":
                            setColor.color = Color.clear;
                            break;
                        case "cyan":
                            setColor.color = Color.cyan;
                            break;
                        case "gray":
                            setColor.color = Color.gray;
                            break;
                        case "green":
                            setColor.color = Color.green;
                            break;
                        case "grey":
                            setColor.color = Color.grey;
                            break;
                        case "magenta":
                            setColor.color = Color.magenta;
                            break;
                        case "red":
                            setColor.color = Color.red;
                            break;
                        case "white":
                            setColor.color = Color.white;
                            break;
                        case "yellow":
                            setColor.color = Color.yellow;
                            break;
                        default:
                            Debug.Log("Unknown color: " + color);
                            break;

                    }                              //if rgb color is written in numbers (not per word)
                }
                else {
                    // rgb rows must supply at least three parameters, since they are indexed
                    // directly here.
                    string[] list = { (string)map.Parameter[0], (string)map.Parameter[1], (string)map.Parameter[2] };
                    float[] listFloat = new float[3];
                    bool bSuccess = true;
                    //Convert List to float
                    for (int i = 0; i < list.Length; i++) {
                        // This parse uses the invariant culture, like the parsing
                        // elsewhere, and the color is only set if all three parse.
                        if (float.TryParse(list[i], NumberStyles.Any, CultureInfo.InvariantCulture, out float helper)) {
                            listFloat[i] = helper;
                        }
                        else {
                            bSuccess = false;
                        }
                    }

                    if (bSuccess) {
                        setColor.color = new Color(listFloat[0], listFloat[1], listFloat[2], 1);
                    }
                }

                Material[] mats = gO.GetComponent<MeshRenderer>().materials;
                for (int j = 0; j < mats.Length; j++) {
                    mats[j] = setColor;
                }
                gO.GetComponent<MeshRenderer>().materials = mats;
            }
        }
    }
    /// <summary>
    /// Only the name mesh_collider, in any letter case, is acted on. The collider is disabled
    /// rather than removed, so it can be enabled again later; other names leave the objects as they
    /// are.
    /// </summary>
    public static void RemoveComponenFromObject(List<GameObject> allObjects, string objToRemove) {
        foreach (GameObject gO in allObjects) {
            if (objToRemove.ToLower() == "mesh_collider") {
                gO.GetComponent<MeshCollider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Replaces the mesh's UVs with planar projections. Each triangle is turned so that its face
    /// normal points along +Z, and the x and y of its turned corners become the UVs, in world
    /// units. The object's own local rotation is zeroed during the work and restored at the end, so
    /// the result depends on its position, scale and parents but not on how the object itself is
    /// turned. Vertices shared by several triangles keep the UV from the last triangle that uses
    /// them.
    /// </summary>
    public static void CreateMeshUv(GameObject gameObject) {
        // Cache the rotation.
        Quaternion rot = gameObject.transform.localRotation;
        // Set to zero.
        Quaternion alt = rot;
        alt.eulerAngles = new Vector3(0, 0, 0);
        gameObject.transform.localRotation = alt;

        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();

        if (meshFilter) {
            try {
                // Accessing meshFilter.mesh gives this object its own copy of a shared mesh, so
                // the changes do not spread to other objects using the same asset.
                Vector2[] uvs = meshFilter.mesh.uv;
                Vector3[] vertices = meshFilter.mesh.vertices;
                int[] triangles = meshFilter.mesh.triangles;

                // A mesh without UVs returns an empty array; a zero-filled array sized to the
                // vertices is needed before writing by index.
                if (uvs.Length != vertices.Length) {
                    uvs = new Vector2[vertices.Length];
                }

                for (int i = 0; i < vertices.Length; ++i) {
                    vertices[i] = gameObject.transform.TransformPoint(vertices[i]);
                }

                for (int i = 0; i < triangles.Length; i += 3) {
                    Vector3 p1 = vertices[triangles[i]];
                    Vector3 p2 = vertices[triangles[i + 1]];
                    Vector3 p3 = vertices[triangles[i + 2]];

                    // The cross product is zero for triangles whose corners coincide or lie on one
                    // line; LookRotation has no direction for them, so they are skipped and their
                    // vertices keep earlier UVs.
                    Vector3 normal = Vector3.Cross(p3 - p1, p2 - p1);

                    if (normal == Vector3.zero) {
                        continue;
                    }

                    // Apply to World space.
                    Quaternion rotation = Quaternion.Inverse(Quaternion.LookRotation(normal));

                    // Assigning the turned Vector3 to a Vector2 keeps x and y and drops the depth
                    // along the normal.
                    uvs[triangles[i]] = rotation * p1;
                    uvs[triangles[i + 1]] = rotation * p2;
                    uvs[triangles[i + 2]] = rotation * p3;
                }

                meshFilter.mesh.uv = uvs;
            }
            catch (System.Exception) {

            }

            // An exception in the projection is swallowed and leaves the UVs as they were;
            // normals, bounds and Optimize still run afterwards.
            meshFilter.mesh.RecalculateNormals();
            meshFilter.mesh.RecalculateBounds();
            meshFilter.mesh.Optimize();
        }

        // Restores the cached rotation, so the object ends as it started in the scene.
        gameObject.transform.localRotation = rot;
    }

    //parses list of objects to list of float (if value is not a float, set to 0)
    public static float[] ParseStringListToFloat(List<object> listIn, int numIn) {
        // Returns exactly numIn values taken from the first numIn items, so listIn must hold at
        // least that many; a null item parses as 0. NumberStyles.Any with the invariant culture
        // accepts 1.5, -2 and 1e3, and it treats a comma as a thousands separator, so 1,5 reads as
        // 15.
        float[] listFloat = new float[numIn];
        for (int i = 0; i < numIn; i++) {
            if (float.TryParse((string)listIn[i], NumberStyles.Any, CultureInfo.InvariantCulture, out float helper)) {
                listFloat[i] = helper;
            }
            else {
                listFloat[i] = 0;
            }
        }

        return listFloat;
    }


}
