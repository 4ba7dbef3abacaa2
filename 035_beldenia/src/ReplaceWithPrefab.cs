/*
 * Replaces a placeholder object with a door or gate prefab loaded from resources, then adds and
 * sets up the matching door component from a list of string parameters. ReplacePrefab first stores
 * three material picks from the placeholder's renderer in static fields. It then instantiates the
 * prefab at the placeholder's position and yaw, picks a Create method by the prefab name, and
 * finally destroys the placeholder. Each Create method parses numbers by fixed list index through
 * IntFromString and FloatFromString, scales lengths by 0.001, and copies them and the shared
 * materials onto the new component. A prefabBehavior of "1" turns animation off.
 */
using RENDABEXDebug;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class ReplaceWithPrefab : MonoBehaviour
{
    /// <summary>
    /// Shared between ReplacePrefab and the Create methods: these fields are set from the
    /// placeholder at the start of each ReplacePrefab call and read by the Create method it then
    /// calls. They hold only the latest placeholder's picks.
    /// </summary>
    static Material material;
    static Material materialTransparency;
    static Material[] materialList;

    public static void ReplacePrefab(GameObject gameObject, string prefab, List<string> paramList, string prefabBehavior)
    {
        GameObject replace_prefab = RENDABEXResources.GetGameObjectFromResources(prefab);
        DebugLog.LogMess(string.Format("  ReplacePrefab: {0}, {1}", prefab, paramList.Count));
        // The materials are read here, before the Destroy at the end, because the Create methods
        // need them from the placeholder. Each pick assumes the placeholder has a Renderer
        // component.
        material = GetMaterialforPrefab(gameObject);
        materialTransparency = GetMaterialsforTransparency(gameObject);
        materialList = GetMaterialsforPrefab(gameObject);

        // If the prefab can't be loaded, nothing is instantiated and the placeholder stays in the
        // scene.
        if (replace_prefab != null)
        {
            GameObject _gameObject = Instantiate(replace_prefab);
            _gameObject.transform.parent = gameObject.transform.parent;
            _gameObject.transform.position = new Vector3(gameObject.transform.position.x,
                gameObject.transform.position.y,
                gameObject.transform.position.z);
            // Only the placeholder's yaw is kept and tilt about X and Z is dropped, e.g. Euler
            // (10, 45, 5) becomes (0, 45, 0).
            _gameObject.transform.rotation = Quaternion.Euler(0,
                gameObject.transform.rotation.eulerAngles[1], 0);
            DebugLog.LogMess("  Prefab Loaded");
            // With an empty list no component is added, so the prefab keeps only what it was
            // authored with. Names not in the switch pass through the same way.
            if (paramList.Count > 0)
            {
                switch (prefab)
                {
                    case "door_single":
                        CreateSingleDoor(_gameObject, paramList, prefabBehavior);
                        break;
                    case "door_double":
                        CreateDoubleDoor(_gameObject, paramList, prefabBehavior);
                        break;

                    case "rolling_gate":
                        CreateRollingGate(_gameObject, paramList, prefabBehavior);
                        break;

                    case "door_revolving":
                        CreateDoorRevolving(_gameObject, paramList, prefabBehavior);
                        break;

                    case "safety_door_single":
                        CreateSafetyDoorSingle(_gameObject, paramList, prefabBehavior);
                        break;

                    case "safety_door_double":
                        CreateSafetyDoorDouble(_gameObject, paramList, prefabBehavior);
                        break;

                    case "safety_door_slide":
                        CreateSafetyDoorSlide(_gameObject, paramList, prefabBehavior);
                        break;

                    case "door_slide_single":
                        CreateSlideDoorSingle(_gameObject, paramList, prefabBehavior);
                        break;

                    case "door_slide_double":
                        CreateSlideDoorDouble(_gameObject, paramList, prefabBehavior);
                        break;
                }

            }
            // Unity's Destroy removes the object at the end of the frame, so its name can still be
            // read for the log line below.
            Destroy(gameObject);
            DebugLog.LogMess("  REPLACED: " + gameObject.name + ", (" + prefab + ")");
        }
    }

    /// <summary>
    /// Needs at least 10 parameters, and with fewer no SingleDoor is added. Index 7 is not read,
    /// and openAngle is fixed at 90 degrees.
    /// </summary>
    private static void CreateSingleDoor(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        int mirror = 1;
        int transparency = 0;
        int handleType = 0;
        float height = 2.0f;
        float width = 1.0f;
        float wallThickness = 0.24f;
        float frameWidth = 0.05f;
        float glasFrameWidth = 0.01f;
        float handleLength = 0.03f;
        float openAngle = 90f;
        bool doAnimation = true;

        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }
        if (paramList.Count > 9)
        {
            // A value that fails to parse does not keep its default: TryParse writes 0 to the out
            // variable, so an empty height string gives a height of 0.
            IntFromString(paramList[0], out mirror);
            FloatFromString(paramList[1], out height);
            FloatFromString(paramList[2], out width);
            FloatFromString(paramList[3], out frameWidth);
            // Index 5 is the glass frame width and index 4 the wall thickness, so these two reads
            // go out of index order.
            FloatFromString(paramList[5], out glasFrameWidth);
            FloatFromString(paramList[4], out wallThickness);
            FloatFromString(paramList[6], out handleLength);
            IntFromString(paramList[8], out transparency);
            IntFromString(paramList[9], out handleType);
            SingleDoor singleDoor = doorObject.AddComponent<SingleDoor>();
            singleDoor.doorPrefab = doorObject;
            singleDoor.mirror = mirror;
            // Lengths are scaled by 0.001, e.g. a height of "2100" becomes 2.1.
            singleDoor.height = height * 0.001f;
            singleDoor.width = width * 0.001f;
            singleDoor.wallThick = wallThickness * 0.001f;
            singleDoor.openAngle = openAngle;
            singleDoor.frameWidth = frameWidth * 0.001f;
            singleDoor.glasFrameWidth = glasFrameWidth * 0.001f;
            singleDoor.transparency = transparency;
            singleDoor.handleType = handleType;
            singleDoor.handleLen = handleLength * 0.001f;
            singleDoor.doAnimation = doAnimation;
            singleDoor.doorMaterial = material;
        }
    }

    /// <summary>
    /// Needs at least 11 parameters. Index 0 is not read, so no mirror is set, and index 7 is
    /// skipped. Index 9 is the left leaf width and index 10 the handle type.
    /// </summary>
    private static void CreateDoubleDoor(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        int transparency = 0;
        int handleType = 0;
        float height = 2f;
        float width = 1.0f;
        float wallThickness = 0.25f;
        float frameWidth = 0.05f;
        float glasFrameWidth = 0.01f;
        float handleLength = 0.04f;
        float openAngle = 90f;
        // This starting value comes from the default width, before any width is parsed.
        float doorWidthLeft = width / 2;
        bool doAnimation = true;

        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }
        if (paramList.Count > 10)
        {
            FloatFromString(paramList[1], out height);
            FloatFromString(paramList[2], out width);
            FloatFromString(paramList[3], out frameWidth);
            FloatFromString(paramList[5], out glasFrameWidth);
            FloatFromString(paramList[4], out wallThickness);
            FloatFromString(paramList[6], out handleLength);
            IntFromString(paramList[8], out transparency);
            FloatFromString(paramList[9], out doorWidthLeft);
            // A left width of 0, whether given or from a failed parse, falls back to half the
            // parsed width, e.g. width "1800" gives 900, stored as 0.9.
            if (doorWidthLeft == 0)
            {
                doorWidthLeft = width / 2;
            }
            IntFromString(paramList[10], out handleType);
            DoubleDoor doubleDoor = doorObject.AddComponent<DoubleDoor>();
            doubleDoor.doorPrefab = doorObject;
            doubleDoor.height = height * 0.001f;
            doubleDoor.width = width * 0.001f;
            doubleDoor.wallThick = wallThickness * 0.001f;
            doubleDoor.openAngle = openAngle;
            doubleDoor.frameWidth = frameWidth * 0.001f;
            doubleDoor.glasFrameWidth = glasFrameWidth * 0.001f;
            doubleDoor.transparency = transparency;
            doubleDoor.handleType = handleType;
            doubleDoor.handleLen = handleLength * 0.001f;
            doubleDoor.leafWidthSpecial = doorWidthLeft * 0.001f;
            doubleDoor.doAnimation = doAnimation;
            doubleDoor.doorMaterial = material;
        }
    }

    /// <summary>
    /// Needs at least 6 parameters. Indices 1 to 5 are height, width, thickness, wheel diameter and
    /// wall thickness, and index 0 is not read.
    /// </summary>
    private static void CreateRollingGate(GameObject gateObject, List<string> paramList, string prefabBehavior)
    {
        float height = 2f;
        float width = 2.5f;
        float thickness = 0.03f;
        float wheelDiameter = 0.15f;
        float wallThickness = 0f;
        bool doAnimation = true;
        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }

        DebugLog.LogMess(string.Format("  CreateRollingGate: {0}, {1}", gateObject.name, paramList.Count));
        if (paramList.Count > 5)
        {
            FloatFromString(paramList[1], out height);
            FloatFromString(paramList[2], out width);
            FloatFromString(paramList[3], out thickness);
            FloatFromString(paramList[4], out wheelDiameter);
            FloatFromString(paramList[5], out wallThickness);
            RollingGate rollingGate = gateObject.AddComponent<RollingGate>();
            rollingGate.gatePrefab = gateObject;
            rollingGate.height = height * 0.001f;
            rollingGate.width = width * 0.001f;
            rollingGate.thickness = thickness * 0.001f;
            rollingGate.wheelDiameter = wheelDiameter * 0.001f;
            rollingGate.wallThickness = wallThickness * 0.001f;
            rollingGate.doAnimation = doAnimation;
            // RollingGate applies this opaque material to its frame posts and shutter box.
            rollingGate.doorMaterial = material;
        }
    }

    /// <summary>
    /// The check Count &gt;= 10 matches the &gt; 9 used elsewhere. Indices 1 to 9 are read and
    /// index 0 is not. The wing count and both transparency values pass through unscaled.
    /// </summary>
    private static void CreateDoorRevolving(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        float height = 2.2f;
        float diameter = 2.5f;
        int iWings = 3;
        float frameThick = 0.05f;
        float frameWidth = 0.12f;
        int doorTransparency = 0;
        float wallThick = 0.24f;
        int drumTransparency = 1;
        float roofThick = 0.2f;
        bool doAnimation = true;

        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }
        DebugLog.LogMess(string.Format("  CreateDoorRevolving: {0}, {1}", doorObject.name, paramList.Count));
        if (paramList.Count >= 10)
        {
            FloatFromString(paramList[1], out height);
            FloatFromString(paramList[2], out diameter);
            IntFromString(paramList[3], out iWings);
            FloatFromString(paramList[4], out frameThick);
            FloatFromString(paramList[5], out frameWidth);
            IntFromString(paramList[6], out doorTransparency);
            FloatFromString(paramList[7], out wallThick);
            IntFromString(paramList[8], out drumTransparency);
            FloatFromString(paramList[9], out roofThick);
            DoorRevolving revolDoor = doorObject.AddComponent<DoorRevolving>();
            revolDoor.doorPrefab = doorObject;
            revolDoor.height = height * 0.001f;
            revolDoor.diameter = diameter * 0.001f;
            revolDoor.iWings = iWings;
            revolDoor.frameThick = frameThick * 0.001f;
            revolDoor.frameWidth = frameWidth * 0.001f;
            revolDoor.doorTransparency = doorTransparency;
            revolDoor.wallThick = wallThick * 0.001f;
            revolDoor.drumTransparency = drumTransparency;
            revolDoor.roofThick = roofThick * 0.001f;
            revolDoor.doAnimation = doAnimation;
            revolDoor.doorMaterial = material;
        }
    }

    /// <summary>
    /// Index 4 maps to the latch post and index 5 to the hinge post. The check only requires 6
    /// parameters; index 6 is read only when present.
    /// </summary>
    private static void CreateSafetyDoorSingle(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        int mirror = 1;
        float height = 2.4f;
        float doorHeight = 1.9f;
        float width = 1.0f;
        int gridSym = 1;
        int postHingeFlag = 1;
        int postLatchFlag = 1;
        float openAngle = 90f;
        bool doAnimation = true;

        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }
        if (paramList.Count > 5)
        {
            IntFromString(paramList[0], out mirror);
            FloatFromString(paramList[1], out height);
            FloatFromString(paramList[2], out doorHeight);
            FloatFromString(paramList[3], out width);
            IntFromString(paramList[5], out postHingeFlag);
            IntFromString(paramList[4], out postLatchFlag);
            if (paramList.Count > 6) IntFromString(paramList[6], out gridSym);
            SafetyDoorSingle safetyDoor = doorObject.AddComponent<SafetyDoorSingle>();
            safetyDoor.doorPrefab = doorObject;
            safetyDoor.mirror = mirror;
            safetyDoor.height = height * 0.001f;
            safetyDoor.doorHeight = doorHeight * 0.001f;
            safetyDoor.width = width * 0.001f;
            safetyDoor.openAngle = openAngle;
            safetyDoor.postHingeFlag = postHingeFlag;
            safetyDoor.postLatchFlag = postLatchFlag;
            safetyDoor.gridSym = gridSym;
            safetyDoor.frameMaterial = material;
            safetyDoor.leafMaterial = materialTransparency;
            safetyDoor.doAnimation = doAnimation;
        }
    }

    /// <summary>
    /// Index 4 is the latch post flag and index 5 the hinge post flag, as in the single variant.
    /// The frame gets the opaque pick and the leaf the transparency pick.
    /// </summary>
    private static void CreateSafetyDoorDouble(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        int mirror = 1;
        float height = 2.4f;
        float doorHeight = 1.9f;
        float width = 2.0f;
        int gridSym = 1;
        int postHingeFlag = 1;
        int postLatchFlag = 1;
        float doorWidthLeft = width / 2;
        float openAngle = 90f;
        bool doAnimation = true;

        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }
        // Indices 6 and 7 are optional and are read only when present.
        if (paramList.Count > 5)
        {
            IntFromString(paramList[0], out mirror);
            FloatFromString(paramList[1], out height);
            FloatFromString(paramList[2], out doorHeight);
            FloatFromString(paramList[3], out width);
            IntFromString(paramList[5], out postHingeFlag);
            IntFromString(paramList[4], out postLatchFlag);
            if (paramList.Count > 6) FloatFromString(paramList[6], out doorWidthLeft);
            // A left leaf width of 0, or none given, splits the two leaves evenly.
            if (paramList.Count < 7 || doorWidthLeft == 0)
            {
                doorWidthLeft = width / 2;
            }
            // gridSym is read only with 8 or more parameters, so with exactly 7 the left width is
            // read but gridSym stays 1.
            if (paramList.Count > 7) IntFromString(paramList[7], out gridSym);
            SafetyDoorDouble safetyDoor = doorObject.AddComponent<SafetyDoorDouble>();
            safetyDoor.doorPrefab = doorObject;
            safetyDoor.mirror = mirror;
            safetyDoor.height = height * 0.001f;
            safetyDoor.doorHeight = doorHeight * 0.001f;
            safetyDoor.width = width * 0.001f;
            safetyDoor.openAngle = openAngle;
            safetyDoor.postHingeFlag = postHingeFlag;
            safetyDoor.postLatchFlag = postLatchFlag;
            safetyDoor.doorWidthLeft = doorWidthLeft * 0.001f;
            safetyDoor.gridSym = gridSym;
            safetyDoor.frameMaterial = material;
            // The transparency pick can itself be opaque, in which case frame and leaf share one
            // material.
            safetyDoor.leafMaterial = materialTransparency;
            safetyDoor.doAnimation = doAnimation;
        }
    }

    /// <summary>
    /// Uses the same index layout and 6-parameter minimum as the single safety door, but no
    /// openAngle is assigned.
    /// </summary>
    private static void CreateSafetyDoorSlide(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        int mirror = 1;
        float height = 2.4f;
        float doorHeight = 1.9f;
        float width = 1.0f;
        int gridSym = 1;
        int postHingeFlag = 1;
        int postLatchFlag = 1;
        bool doAnimation = true;

        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }
        if (paramList.Count > 5)
        {
            IntFromString(paramList[0], out mirror);
            FloatFromString(paramList[1], out height);
            FloatFromString(paramList[2], out doorHeight);
            FloatFromString(paramList[3], out width);
            IntFromString(paramList[5], out postHingeFlag);
            IntFromString(paramList[4], out postLatchFlag);
            if (paramList.Count > 6) IntFromString(paramList[6], out gridSym);
            SafetyDoorSlide safetyDoor = doorObject.AddComponent<SafetyDoorSlide>();
            safetyDoor.doorPrefab = doorObject;
            safetyDoor.mirror = mirror;
            safetyDoor.height = height * 0.001f;
            safetyDoor.doorHeight = doorHeight * 0.001f;
            safetyDoor.width = width * 0.001f;
            safetyDoor.postHingeFlag = postHingeFlag;
            safetyDoor.postLatchFlag = postLatchFlag;
            safetyDoor.gridSym = gridSym;
            safetyDoor.frameMaterial = material;
            safetyDoor.leafMaterial = materialTransparency;
            safetyDoor.doAnimation = doAnimation;
        }
    }

    /// <summary>
    /// The component is added whatever the parameter count, and values that are not read keep the
    /// defaults below.
    /// </summary>
    private static void CreateSlideDoorSingle(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        int mirror = 1;
        float width = 1.0f;
        float height = 2f;
        float doorThickness = 0.245f;
        float widthAddRight = 0.445f;
        float widthAddLeft = 0.445f;
        float heightAdd = 0.405f;
        float profileWidth = 0.125f;
        float wallThick = 0.25f;
        int glassGridSym = 7;
        float switchboxWidth = 0f;
        float switchboxHeight = 0f;
        float switchHeight = 0f;
        bool doAnimation = true;
        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }

        if (paramList.Count > 9)
        {
            IntFromString(paramList[0], out mirror);
            FloatFromString(paramList[1], out width);
            FloatFromString(paramList[2], out height);
            FloatFromString(paramList[3], out doorThickness);
            FloatFromString(paramList[4], out widthAddRight);
            FloatFromString(paramList[5], out widthAddLeft);
            FloatFromString(paramList[6], out heightAdd);
            FloatFromString(paramList[7], out profileWidth);
            FloatFromString(paramList[8], out wallThick);
            IntFromString(paramList[9], out glassGridSym);
        }
        // The switch box values sit at indices 10 to 12 and need at least 13 parameters, so a list
        // of 10 to 12 entries leaves them at 0.
        if (paramList.Count > 12)
        {
            FloatFromString(paramList[10], out switchboxWidth);
            FloatFromString(paramList[11], out switchboxHeight);
            FloatFromString(paramList[12], out switchHeight);
        }
        DoorSlideSingle doorSlideSingle = doorObject.AddComponent<DoorSlideSingle>();
        doorSlideSingle.doorPrefab = doorObject;
        // A switch box width of 0 marks the door as not electric, which is the case whenever
        // indices 10 to 12 are absent.
        doorSlideSingle.bElectric = (switchboxWidth != 0);
        doorSlideSingle.doAnimation = doAnimation; ;
        // Takes the second opaque material. materialList is sized to the placeholder's material
        // count, so with fewer than two materials the frame gets null. Slots that were
        // not filled stay null.
        doorSlideSingle.frameMaterial = materialList.Length > 1 ? materialList[1] : null;
        doorSlideSingle.leafMaterial = materialTransparency;
        doorSlideSingle.mirror = mirror;
        doorSlideSingle.width = width * 0.001f;
        doorSlideSingle.height = height * 0.001f;
        doorSlideSingle.doorThickness = doorThickness * 0.001f;
        doorSlideSingle.widthAddRight = widthAddRight * 0.001f;
        doorSlideSingle.widthAddLeft = widthAddLeft * 0.001f;
        doorSlideSingle.heightAdd = heightAdd * 0.001f;
        doorSlideSingle.profileWidth = profileWidth * 0.001f;
        doorSlideSingle.wallThick = wallThick * 0.001f;
        doorSlideSingle.switchboxWidth = switchboxWidth * 0.001f;
        doorSlideSingle.switchboxHeight = switchboxHeight * 0.001f;
        doorSlideSingle.switchHeight = switchHeight * 0.001f;
    }

    /// <summary>
    /// Laid out like the single slide door but with one widthAdd at index 4, so every later index
    /// shifts down by one. The main block needs 9 parameters and the switch box block (indices 9 to
    /// 11) needs 12.
    /// </summary>
    private static void CreateSlideDoorDouble(GameObject doorObject, List<string> paramList, string prefabBehavior)
    {
        int mirror = 1;
        float width = 1.0f;
        float height = 2f;
        float doorThickness = 0.245f;
        float widthAdd = 0.445f;
        float heightAdd = 0.405f;
        float profileWidth = 0.125f;
        float wallThick = 0.25f;
        int glassGridSym = 7;
        float switchboxWidth = 0f;
        float switchboxHeight = 0f;
        float switchHeight = 0f;
        bool doAnimation = true;
        if (prefabBehavior == "1")
        {
            doAnimation = false;
        }

        if (paramList.Count > 8)
        {
            IntFromString(paramList[0], out mirror);
            FloatFromString(paramList[1], out width);
            FloatFromString(paramList[2], out height);
            FloatFromString(paramList[3], out doorThickness);
            FloatFromString(paramList[4], out widthAdd);
            FloatFromString(paramList[5], out heightAdd);
            FloatFromString(paramList[6], out profileWidth);
            FloatFromString(paramList[7], out wallThick);
            IntFromString(paramList[8], out glassGridSym);
        }
        if (paramList.Count > 11)
        {
            FloatFromString(paramList[9], out switchboxWidth);
            FloatFromString(paramList[10], out switchboxHeight);
            FloatFromString(paramList[11], out switchHeight);
        }
        DoorSlideDouble doorSlideDouble = doorObject.AddComponent<DoorSlideDouble>();
        doorSlideDouble.doorPrefab = doorObject;
        doorSlideDouble.bElectric = (switchboxWidth != 0);
        doorSlideDouble.doAnimation = doAnimation;
        // Same second-opaque-material pick as the single slide door.
        doorSlideDouble.frameMaterial = materialList.Length > 1 ? materialList[1] : null;
        doorSlideDouble.leafMaterial = materialTransparency;
        doorSlideDouble.mirror = mirror;
        doorSlideDouble.width = width * 0.001f;
        doorSlideDouble.height = height * 0.001f;
        doorSlideDouble.doorThickness = doorThickness * 0.001f;
        doorSlideDouble.widthAdd = widthAdd * 0.001f;
        doorSlideDouble.heightAdd = heightAdd * 0.001f;
        doorSlideDouble.profileWidth = profileWidth * 0.001f;
        doorSlideDouble.wallThick = wallThick * 0.001f;
        doorSlideDouble.switchboxWidth = switchboxWidth * 0.001f;
        doorSlideDouble.switchboxHeight = switchboxHeight * 0.001f;
        doorSlideDouble.switchHeight = switchHeight * 0.001f;
    }
    /// <summary>
    /// Parses with NumberStyles.Any and the invariant culture, so "1,000" reads as 1000. On failure
    /// it returns false and val is 0. The callers in this class ignore the return value.
    /// </summary>
    private static bool IntFromString(string strVal, out int val)
    {
        NumberStyles styles;

        styles = NumberStyles.Any;
        var provider = CultureInfo.InvariantCulture;

        if (int.TryParse(strVal, styles, provider, out val))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Follows the same rules for floats. The invariant culture makes "." the decimal separator on
    /// any machine locale, so "0.5" is one half.
    /// </summary>
    private static bool FloatFromString(string strVal, out float val)
    {
        NumberStyles styles;

        styles = NumberStyles.Any;
        var provider = CultureInfo.InvariantCulture;

        if (float.TryParse(strVal, styles, provider, out val))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first material whose colour is not pure black and is fully opaque (alpha at
    /// least 1), or null if none qualifies. E.g. for black, half-transparent red and opaque blue it
    /// returns blue.
    /// </summary>
    private static Material GetMaterialforPrefab(GameObject gameObject)
    {
        var myMaterialList = gameObject.GetComponent<Renderer>().materials;

        foreach (Material myMat in myMaterialList)
        {
            Color myColor = myMat.color;
            if (myColor.r > 0f || myColor.g > 0f || myColor.b > 0f)
            {
                if (myColor.a >= 1f)
                {
                    return myMat;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Packs every non-black opaque material into the front of an array as long as the renderer's
    /// material list and leaves the rest null. E.g. black, opaque red, glass with alpha 0.5 and
    /// opaque blue give red, blue, null, null, so materialList[1] is blue.
    /// </summary>
    private static Material[] GetMaterialsforPrefab(GameObject gameObject)
    {
        var myMaterialList = gameObject.GetComponent<Renderer>().materials;
        Material[] mat_list = new Material[myMaterialList.Length];
        int cnt = 0;

        foreach (Material myMat in myMaterialList)
        {
            Color myColor = myMat.color;
            if (myColor.r > 0f || myColor.g > 0f || myColor.b > 0f)
            {
                if (myColor.a >= 1f)
                {
                    mat_list[cnt] = myMat;
                    cnt++;
                }
            }
        }
        return mat_list;
    }

    /// <summary>
    /// Returns the first non-black material with any alpha above 0, or null. This includes opaque
    /// ones, so an opaque material listed before a transparent one is returned instead.
    /// </summary>
    private static Material GetMaterialsforTransparency(GameObject gameObject)
    {
        var myMaterialList = gameObject.GetComponent<Renderer>().materials;

        foreach (Material myMat in myMaterialList)
        {
            Color myColor = myMat.color;
            if (myColor.r > 0f || myColor.g > 0f || myColor.b > 0f)
            {
                if (myColor.a > 0f)
                {
                    return myMat;
                }
            }
        }
        return null;
    }
}
