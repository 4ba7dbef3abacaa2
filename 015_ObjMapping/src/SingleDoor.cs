using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// This class generate a single door with or without animation.
/// Rotation of the door is about the Y axis.
/// All lengths are in meter (width, height, depth), angles in degrees
/// The leaf of the door have at the center of the hinge side with y=0 the origin of the object.
/// </summary>

public class SingleDoor : MonoBehaviour
{
    /// <summary>
    /// Start reads the "leaf" and "frame" children of this prefab and its BoxCollider, so the
    /// generated parts are taken from it and not from the object carrying this script.
    /// </summary>
    public GameObject doorPrefab;                               // the prefab for the generated door, must be a Unity prefab
    /// <summary>
    /// Only -1 is tested for in Start; every other value takes the +1 branch there, but Leaf and
    /// Update multiply by the raw value.
    /// </summary>
    public int         mirror         = 1;                      // -1: change the handle side and rotation
    public float       height         = 2.0f;                   // door height
    public float       width          = 1.0f;                   // door width
    public float       wallThick      = 0.25f;                  // depth of the door frame
    public float       openAngle      = 90.0f;                  // the rotation angle of the door leaf
    /// <summary>
    /// Applied once per Update call, so the swing speed depends on the frame rate. Example: 90
    /// degrees at 7 per frame takes 13 frames, the last of them a step of 6.
    /// </summary>
    public float       angStep        = 7.0f;                   // rotation angle per frame

    public float       frameWidth     = 0.05f;                  // width of the door frame
    public float       glasFrameWidth = 0.1f;                   // width of the frame for glas door
    public bool        doAnimation    = true;  

    public float       handleLen      = 0.03f;
    /// <summary>
    /// Any value other than 1 keeps the ordinary leaf.
    /// </summary>
    public int         transparency   = 0;                      // 1: use the glas door leaf instead of the ordinary leaf
    /// <summary>
    /// Keys 0 to 3 are registered in Start; any other value finds no entry and no handle is
    /// created.
    /// </summary>
    public int         handleType     = 0;                      // select the type of the door handle
    public Material    doorMaterial;                            // material for the door frame and leaf

    private float             leafHeight;
    private float             leafWidth;
    private float             leafDepth;
    private float             frameHeigth;
    private float             frameDepth;
    /// <summary>
    /// Gap added around the leaf. With the default width of 1.0 the leaf is 1.02 wide and 2.01
    /// high.
    /// </summary>
    private float             doorProtrusion = 0.01f;

    private bool              open;
    private bool              close;
    private Transform         leaf;
    private Quaternion        currentRotation;
    private Vector3           rot;
    private Vector3           fromRot;
    private float             rotAngle;

    private float             startAngle;
    private float             endAngle;
    private float             curAngle;

    private Dictionary<int, string> handleTypesDict = new Dictionary<int, string>();

    /// <summary>
    /// initialize the dictionary with all possible system handles
    /// search the door leaf in the door prefab container an initialize it
    /// search the door frame in the door prefab container an initialize it
    /// if there is a box collider set start point and width
    /// </summary>
    void Start()
    {
        open  = false;
        close = false;

        // Add throws on a duplicate key, so Start must run only once per instance.
        handleTypesDict.Add(0, "Doorhandle");
        handleTypesDict.Add(1, "DoorhandleExitBar");
        handleTypesDict.Add(2, "DoorhandleInner");
        handleTypesDict.Add(3, "DoorhandleKnob");

        // doorPrefab must be assigned, or this line throws before the frame and collider are set
        // up.
        leaf = doorPrefab.transform.Find("leaf");
        if (leaf != null)
        {
            Leaf(leaf);
            // Captured after Leaf has run, so it is the rest rotation that Update offsets from.
            fromRot    = leaf.transform.localRotation.eulerAngles;
            startAngle = fromRot[1];
            curAngle   = 0.0f;
            if (mirror == -1)
            {
                rotAngle = openAngle;
                // startAngle, endAngle and rotAngle are only stored here; Update swings by
                // curAngle from fromRot.
                endAngle = fromRot[1] - rotAngle;
            }
            else
            {
                rotAngle = openAngle * -1.0f;
                endAngle = fromRot[1] + rotAngle;
            }
        }

        Transform frame = doorPrefab.transform.Find("frame");
        if (frame != null)
        {
            Frame(frame);
        }

        BoxCollider boxColl = doorPrefab.GetComponent<BoxCollider>();
        if (boxColl!= null)
        {
            // Trigger volume that starts the swing. For width 1.0 and wallThick 0.25 it is 1.5
            // wide and 3.125 deep, centred on the opening.
            boxColl.size   = new Vector3(width + width / 2.0f, height, (width + wallThick) * 2.5f);
            // The door origin is at floor level, so the box is lifted by half its height to sit on
            // the floor.
            boxColl.center = new Vector3(0.0f, height / 2.0f, 0.0f);
        }
    }

    /// <summary>
    /// Alter the position of the leaf depending on mirror and set the glas or the ordinary leaf visible
    /// </summary>
    /// <param name="leaf"></param>
    void Leaf(Transform leaf)
    {
        leafHeight = height + doorProtrusion;
        leafWidth  = width  + 2.0f * doorProtrusion;
        leafDepth  = 0.05f;

        // Sets the leaf back from the centre of the wall by half the wall depth, less the
        // protrusion.
        float dZPos   = wallThick / 2.0f - doorProtrusion;
        // Moves the pivot by half the leaf width to the side opposite the handle, so the leaf
        // turns about the hinge edge.
        leaf.localPosition = new Vector3(leafWidth / 2.0f * -mirror, height / 2.0f, dZPos);

        // if transparency == 1 use the transparent glas door otherwise the default door leaf
        Transform doorleaf = leaf.transform.Find("doorleaf");
        Transform glasleaf = leaf.transform.Find("glasleaf");
        if (transparency == 1 && glasleaf != null)
        {
            if (doorleaf != null)
            {
                doorleaf.gameObject.SetActive(false);
            }

            // Only the active state of doorleaf depends on the null check above. The sizing here
            // and below still requires the doorleaf child and each named glass part to exist.
            doorleaf.localScale = new Vector3(leafWidth, leafHeight, leafDepth);
            doorleaf.localPosition = new Vector3(width / 2.0f * mirror, 2.0f * doorProtrusion, -leafDepth / 2.0f);

            Transform frame_lower = glasleaf.transform.Find("frame_lower");
            frame_lower.localScale    = new Vector3(leafWidth, glasFrameWidth, leafDepth);
            frame_lower.localPosition = new Vector3(leafWidth / 2.0f * mirror, -leafHeight / 2.0f + glasFrameWidth / 2.0f + doorProtrusion, -leafDepth / 2.0f);

            Transform frame_upper = glasleaf.transform.Find("frame_upper");
            frame_upper.localScale    = new Vector3(leafWidth, glasFrameWidth, leafDepth);
            frame_upper.localPosition = new Vector3(leafWidth / 2.0f * mirror, leafHeight / 2.0f - glasFrameWidth / 2.0f + 2.0f * doorProtrusion, -leafDepth / 2.0f);

            Transform frame_inner = glasleaf.transform.Find("frame_inner");
            frame_inner.localScale    = new Vector3(glasFrameWidth, leafHeight, leafDepth);
            frame_inner.localPosition = new Vector3(glasFrameWidth / 2.0f * mirror, doorProtrusion, -leafDepth / 2.0f);

            Transform frame_outer = glasleaf.transform.Find("frame_outer");
            frame_outer.localScale    = new Vector3(glasFrameWidth, leafHeight, leafDepth);
            frame_outer.localPosition = new Vector3((leafWidth - glasFrameWidth / 2.0f) * mirror, doorProtrusion, -leafDepth / 2.0f);
 
            if (doorMaterial != null)
            {
                // The check looks in parents, but the material is set on the part's own renderer.
                if (frame_lower.GetComponentInParent<MeshRenderer>() != null) frame_lower.GetComponent<MeshRenderer>().material = doorMaterial;
                if (frame_upper.GetComponentInParent<MeshRenderer>() != null) frame_upper.GetComponent<MeshRenderer>().material = doorMaterial;
                if (frame_inner.GetComponentInParent<MeshRenderer>() != null) frame_inner.GetComponent<MeshRenderer>().material = doorMaterial;
                if (frame_outer.GetComponentInParent<MeshRenderer>() != null) frame_outer.GetComponent<MeshRenderer>().material = doorMaterial;
            }

            Transform glas = glasleaf.transform.Find("glas");
            // The pane fills the space inside the glass frame. Example: 1.02 - 2*0.1 = 0.82 wide.
            glas.localScale    = new Vector3(leafWidth - 2.0f * glasFrameWidth, leafHeight - 2.0f * glasFrameWidth, 0.01f);
            glas.localPosition = new Vector3(leafWidth / 2.0f * mirror, 2.0f * doorProtrusion, 0.0f);
        }
        else
        {
            if (glasleaf != null)
            {
                glasleaf.gameObject.SetActive(false);
            }
            doorleaf.localScale = new Vector3(leafWidth, leafHeight, leafDepth);
            doorleaf.localPosition = new Vector3(width / 2.0f * mirror, 2.0f * doorProtrusion, -leafDepth / 2.0f);
            if (doorMaterial != null)
            {
                if (doorleaf.GetComponentInParent<MeshRenderer>() != null) 
                {
                    doorleaf.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }

        // get the handle for this door type from resources, instantiate and set the position
        string handle_path   = null;
        // TryGetValue leaves handle_path null for an unknown type, which skips the handle.
        handleTypesDict.TryGetValue(handleType, out handle_path);
        if (handle_path != null)
        {
            GameObject           door_handle = RENDABEXResources.GetGameObjectFromResources(handle_path);
            if (door_handle == null)
            {
                // Looks first at the top level of the resources, then in the Doors subfolder.
                door_handle = RENDABEXResources.GetGameObjectFromResources(Path.Combine("Doors", handle_path));
            }
            if (door_handle != null)
            {
                // Made a child of the leaf so the handle swings with it.
                GameObject plate = UnityEngine.Object.Instantiate(door_handle, leaf);
                if (plate != null)
                {
                    DoorHandle(plate);
                }
            }
        }

        // adjust the position of the hinges
        Transform hinge    = leaf.transform.Find("hinge");
        // The first hinge must exist; hinge2 and hinge3 are optional.
        float     hingeX  = 0.01f * -mirror;
        hinge.transform.localPosition = new Vector3(hingeX, hinge.transform.localPosition[1], hinge.transform.localPosition[2]);
        Transform hinge2 = leaf.transform.Find("hinge2");
        if (hinge2 != null)
        {
            hinge2.localPosition = new Vector3(0.0f, 0.0f, hinge2.transform.localPosition[2]);

        }
        Transform hinge3 = leaf.transform.Find("hinge3");
        if (hinge3 != null)
        {
            hinge3.localPosition = new Vector3(0.0f, leafHeight / 2.0f - 2.0f * doorProtrusion, hinge.transform.localPosition[2]);
        }
    }

    /// <summary>
    /// Alter the position and the rotation of the doorhandle'
    /// </summary>
    void DoorHandle(GameObject handle)
    {
        // Places the handle half a glass frame width in from the free edge, even on a solid leaf.
        // Example: (1.02 - 0.05) = 0.97 for mirror 1.
        float handleX = (leafWidth - glasFrameWidth / 2.0f) * mirror;
        handle.transform.localPosition = new Vector3(handleX, -0.03f, -leafDepth);
        switch (handleType)
        {
            case 0:
                // Handle plates are named plate1 and plate2, one for each side of the leaf.
                for (int p = 1; p < 3; p++)
                {
                    Transform plate = handle.transform.Find("plate" + p.ToString());
                    if (plate != null)
                    {
                        Transform handlebar = plate.transform.Find("handlebar");
                        if (handlebar != null)
                        {
                            handlebar.transform.localScale    = new Vector3(handlebar.transform.localScale[0], handleLen / 2.0f, handlebar.transform.localScale[2]);
                            handlebar.transform.localPosition = new Vector3(handlebar.transform.localPosition[0], 0.0f, handlebar.transform.localPosition[2]);
                        }
                        Transform cylinder = plate.transform.Find("Cylinder1");
                        if (cylinder != null)
                        {
                            cylinder.transform.localPosition = new Vector3(cylinder.transform.localPosition[0], -handleLen / 2.0f + 0.05f, cylinder.transform.localPosition[2]);
                        }
                        cylinder = plate.transform.Find("Cylinder3");
                        if (cylinder != null)
                        {
                            cylinder.transform.localPosition = new Vector3(cylinder.transform.localPosition[0], handleLen / 2.0f - 0.05f, cylinder.transform.localPosition[2]);
                        }
                    }

                }
                break;

            case 1:
                handle.transform.localPosition    = new Vector3((leafWidth / 2.0f) * mirror, -0.03f, -frameWidth);
                // The exit bar is turned 180 degrees and moved to the leaf centre, replacing the
                // default placement.
                handle.transform.localEulerAngles = new Vector3(handle.transform.localEulerAngles[0], handle.transform.localEulerAngles[1] + 180, handle.transform.localEulerAngles[2]);
                Transform knob = handle.transform.Find("knob");
                if (knob != null)
                {
                    knob.transform.localPosition = new Vector3((leafWidth / 2.0f - 0.05f) * -mirror, 0.0f, -leafDepth - 0.03f);
                    Debug.Log("Knob: " + knob.transform.localPosition.ToString());
                }
                // 0.77 is the leaf width the bar parts are built for; only the width beyond it
                // stretches the bar. Example: leaf 1.02 gives 0.125.
                float extra = (leafWidth - 0.77f) / 2.0f;
                Transform exit_handle = handle.transform.Find("exit_handle");
                if (exit_handle != null)
                {
                    Transform exit_left  =  exit_handle.transform.Find("exit_handle_left");
                    Transform exit_right = exit_handle.transform.Find("exit_handle_right");
                    Transform exit_tube  =  exit_handle.transform.Find("Cylinder");
                    if (exit_left != null && exit_right != null)
                    {
                        exit_left.localPosition =  new  Vector3( extra, 0.0f, 0.0f);
                        exit_right.localPosition = new  Vector3(-extra, 0.0f, 0.0f);
                    }
                    if (exit_tube != null)
                    {
                        Vector3 exitTubePos   =  exit_tube.localScale;
                        exit_tube.localScale = new Vector3(exitTubePos[0], exitTubePos[1] + extra , exitTubePos[2]);
                    }
                }
                break;

            case 2:
                for (int p = 1; p < 3; p++)
                {
                    Transform plate = handle.transform.Find("plate" + p.ToString());
                    if (plate != null)
                    {
                        Transform cylinder =  plate.transform.Find("Cylinder2");
                        if (cylinder != null)
                        {
                            // Flips the cylinder's side offset with the mirror value.
                            cylinder.transform.localPosition = new Vector3(cylinder.transform.localPosition[0] * mirror, cylinder.transform.localPosition[1], cylinder.transform.localPosition[2]);
                        }
                    }

                }
                break;
        }
    }

    /// <summary>
    /// Alter the position of the parts of the door frame
    /// </summary>
    /// <param name="frame"></param>
    void Frame(Transform frame) 
    {
        // The posts rise one frame width above the opening so the top bar sits between them.
        frameHeigth        = height + frameWidth;
        frameDepth         = wallThick;
        Transform frame_left = frame.transform.Find("frame_left");
        if (frame_left != null) 
        {
            frame_left.localScale    = new Vector3(frameWidth, frameHeigth, frameDepth);
            // The posts sit outside the opening, centred half a frame width beyond each edge.
            frame_left.localPosition = new Vector3(-(width + frameWidth) / 2.0f, frameHeigth / 2.0f, 0.0f);

            if (doorMaterial != null)
            {
                if (frame_left.GetComponentInParent<MeshRenderer>() != null) frame_left.GetComponent<MeshRenderer>().material = doorMaterial;
            }
        }
        Transform frame_right = frame.transform.Find("frame_right");
        if (frame_right != null) 
        {
            frame_right.localScale    = new Vector3(frameWidth, frameHeigth, frameDepth); ;
            frame_right.localPosition = new Vector3((width + frameWidth) / 2.0f, frameHeigth / 2.0f, 0.0f);
            if (doorMaterial != null)
            {
                if (frame_right.GetComponentInParent<MeshRenderer>() != null) frame_right.GetComponent<MeshRenderer>().material = doorMaterial;
            }
        }
        Transform frame_upper = frame.transform.Find("frame_upper");
        if (frame_upper != null) 
        {
            frame_upper.localScale    = new Vector3(width, frameWidth, frameDepth);
            frame_upper.localPosition = new Vector3(0.0f, height + frameWidth / 2.0f, 0.0f);
            if (doorMaterial != null)
            {
                if (frame_upper.GetComponentInParent<MeshRenderer>() != null) frame_upper.GetComponent<MeshRenderer>().material = doorMaterial;
            }
        }
    }


    /// <summary>
    /// set the door animation flag
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        // Only objects tagged Player or AnimatedObject start the swing.
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            open  = true;
            close = false;
        }
    }

    /// <summary>
    /// reset the door animation flag
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            close = true;
            open  = false;
        }
    }
    /// <summary>
    /// if the animation flag is set the door open, if the animation flag is reset the door close
    /// </summary>
    void Update()
    {
        if (leaf != null && doAnimation)
        {
            if (open)
            {
                // curAngle moves in steps of angStep and is held between 0 and openAngle, so the
                // last step may be shorter.
                if (curAngle < openAngle)
                {
                    curAngle = Mathf.Min(curAngle + angStep, openAngle);
                    // Same formula for opening and closing, so the leaf always returns to fromRot
                    // when curAngle reaches zero.
                    rot = new Vector3(fromRot[0], fromRot[1] - curAngle * mirror, fromRot[2]);
                    currentRotation.eulerAngles = rot;
                    leaf.transform.localRotation = currentRotation;
                }
                else
                {
                    // Clearing open lets a later exit set close; leaving both flags false holds
                    // the door still.
                    open         = false;
                    curAngle     = openAngle;
                }
                
            }
            else
            {
                if (close)
                {
                    if (curAngle > 0.0f)
                    {
                        curAngle = Mathf.Max(curAngle - angStep, 0.0f);
                        rot = new Vector3(fromRot[0], fromRot[1] - curAngle * mirror, fromRot[2]);
                        currentRotation.eulerAngles = rot;
                        leaf.transform.localRotation = currentRotation;
                    }
                    else
                    {
                        close    = false;
                        curAngle = 0.0f;
                    }
                }
            }
        }
    }
}
