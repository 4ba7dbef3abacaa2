/*
 * Builds a parametric door at start by resizing and placing the children of doorPrefab, then
 * swings its leaf as tagged objects enter or leave its trigger. Start sizes the leaf as a solid
 * panel or a framed glass pane, adds the handle prefab picked by handleType, sets the frame pieces
 * and resizes the trigger BoxCollider. The trigger handlers only set the open and close flags.
 * Update turns the leaf by angStep degrees per frame toward openAngle or back to 0. mirror works
 * as a sign, 1 or -1: it is multiplied into x positions and into the swing direction.
 */
using Microsoft.MixedReality.Toolkit.Input;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static UnityEngine.GraphicsBuffer;

public class SingleDoor : MonoBehaviour
{

    /// <summary>
    /// Children named leaf and frame are reshaped when present, and a BoxCollider on it is resized.
    /// </summary>
    public GameObject doorPrefab;
    public int mirror = 1;
    public float height = 2f;
    public float width = 1f;
    public float wallThick = 0.25f;
    public float openAngle = 90f;    
    /// <summary>
    /// Degrees per frame, not per second, so the swing speed depends on frame rate. For example,
    /// openAngle 90 at step 7 takes 13 frames to open.
    /// </summary>
    public float angStep = 7f;
    public float frameWidth = 0.05f;
    public float glasFrameWidth = 0.1f;
    /// <summary>
    /// A value of 1 selects the glass leaf, and any other value selects the solid leaf.
    /// </summary>
    public int transparency;
    public float handleLen = 0.03f;
    /// <summary>
    /// Key into handleTypesDict; values outside 0 to 3 add no handle.
    /// </summary>
    public int handleType;
    public Material doorMaterial;
    public bool doAnimation = true;

    /// <summary>
    /// How far the leaf overhangs the opening on each side, also used as a small vertical offset.
    /// </summary>
    private float doorProtrusion = 0.01f;
    private float leafHeight, leafWidth, leafDepth;
    private float frameHeigth, frameDepth;    
    private bool open, close;
    private Transform leaf;
    private Quaternion currentRotation;
    private Vector3 rot, fromRot;
    private float rotAngle;
    private float startAngle, endAngle, curAngle;
    /// <summary>
    /// Maps handleType to the prefab name loaded from resources.
    /// </summary>
    private Dictionary<int, string> handleTypesDict = new Dictionary<int, string>();

    private void Start()
    {
        open = false;
        close = false;

        // Filled before Leaf runs, because Leaf looks up the handle prefab here.
        handleTypesDict.Add(0, "Doorhandle");
        handleTypesDict.Add(1, "DoorhandleExitBar");
        handleTypesDict.Add(2, "DoorhandleInner");
        handleTypesDict.Add(3, "DoorhandleKnob");

        leaf = doorPrefab.transform.Find("leaf");
        if (leaf != null)
        {
            Leaf(leaf);

            // fromRot records the closed pose. Update rebuilds the rotation from it each frame by
            // subtracting curAngle times mirror from the y angle.
            fromRot = leaf.transform.localRotation.eulerAngles;
            startAngle = fromRot[1];
            curAngle = 0;
            if (mirror == -1)
            {
                rotAngle = openAngle;
                endAngle = fromRot[1] - rotAngle;
            }
            else
            {
                rotAngle = openAngle * -1;
                endAngle = fromRot[1] + rotAngle;
            }
        }

        Transform frame = doorPrefab.transform.Find("frame");
        if (frame != null)
        {
            Frame(frame);
        }

        BoxCollider boxCollider = doorPrefab.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            // The trigger box is 1.5 times the door width wide, as tall as the door and 2.5 times
            // (width + wallThick) deep, centred at half height so it starts at the floor. For
            // example, width 1, wallThick 0.25 and height 2 give size (1.5, 2, 3.125) and centre y
            // 1.
            boxCollider.size = new Vector3(width + width/2, height, (width + wallThick) * 2.5f);
            boxCollider.center = new Vector3(0, height / 2, 0);
        }
    }

    private void Leaf(Transform leaf)
    {
        // The leaf is doorProtrusion taller and 2 times doorProtrusion wider than the opening; for
        // example, width 1 and height 2 give 1.02 by 2.01.
        leafHeight = height + doorProtrusion;
        leafWidth = width + 2 * doorProtrusion;
        leafDepth = 0.05f;
        // Sits just inside the wall's front face; for example, wallThick 0.25 gives 0.125 - 0.01 =
        // 0.115.
        float leafZPos = wallThick / 2 - doorProtrusion;

        var pos = leaf.localPosition;
        // The leaf pivot goes half a leaf width toward the side opposite mirror, at half the door
        // height. The children are laid out from there toward +x times mirror, so rotating the
        // leaf swings it about its hinge edge.
        leaf.localPosition = new Vector3(leafWidth / 2 * -mirror, height / 2, leafZPos);

        Transform doorleaf = leaf.transform.Find("doorleaf");
        Transform glasleaf = leaf.transform.Find("glasleaf");
        // The glass layout is used only when transparency is 1 and a glasleaf child exists.
        // Otherwise glasleaf is hidden and the solid leaf is sized.
        if (transparency == 1 && glasleaf != null)
        {
            if (doorleaf != null)
            {
                doorleaf.gameObject.SetActive(false);
            }
            doorleaf.localScale = new Vector3(leafWidth, leafHeight, leafDepth);
            doorleaf.localPosition = new Vector3(width / 2 * mirror, 2 * doorProtrusion, -leafDepth / 2);

            // Four bars, each glasFrameWidth thick, frame the pane. Lower and upper span the full
            // leaf width, inner runs up the hinge side and outer runs up the far side.
            Transform frame1 = glasleaf.transform.Find("frame_lower");
            frame1.localScale = new Vector3(leafWidth, glasFrameWidth, leafDepth);
            // For example, leafHeight 2.01, glasFrameWidth 0.1 and doorProtrusion 0.01 put the
            // lower bar at y = -1.005 + 0.05 + 0.01 = -0.945.
            frame1.localPosition = new Vector3(leafWidth / 2 * mirror, -leafHeight / 2 + glasFrameWidth / 2 + doorProtrusion, -leafDepth / 2);
            Transform frame2 = glasleaf.transform.Find("frame_upper");
            frame2.localScale = new Vector3(leafWidth, glasFrameWidth, leafDepth);
            frame2.localPosition = new Vector3(leafWidth / 2 * mirror, leafHeight / 2 - glasFrameWidth / 2 + 2 * doorProtrusion, -leafDepth / 2);
            Transform frame3 = glasleaf.transform.Find("frame_inner");
            frame3.localScale = new Vector3(glasFrameWidth, leafHeight, leafDepth);
            frame3.localPosition = new Vector3(glasFrameWidth / 2 * mirror, doorProtrusion, -leafDepth / 2);
            Transform frame4 = glasleaf.transform.Find("frame_outer");
            frame4.localScale = new Vector3(glasFrameWidth, leafHeight, leafDepth);
            frame4.localPosition = new Vector3((leafWidth - glasFrameWidth / 2) * mirror, doorProtrusion, -leafDepth / 2);

            if (doorMaterial != null)
            {
                if (frame1.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame1.GetComponent<MeshRenderer>().material = doorMaterial;
                }
                if (frame2.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame2.GetComponent<MeshRenderer>().material = doorMaterial;
                }
                if (frame3.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame3.GetComponent<MeshRenderer>().material = doorMaterial;
                }
                if (frame4.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame4.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }

            Transform glas = glasleaf.transform.Find("glas");
            // The pane fills the space inside the bars, one bar width smaller on each side, so
            // 1.02 by 2.01 with 0.1 bars gives 0.82 by 1.81, 0.01 thick.
            glas.localScale = new Vector3(leafWidth - 2 * glasFrameWidth, leafHeight - 2 * glasFrameWidth, 0.01f);
            glas.localPosition = new Vector3(leafWidth / 2 * mirror, 2 * doorProtrusion, 0);
        }
        else
        {
            if (glasleaf != null)
            {
                glasleaf.gameObject.SetActive(false);
            }
            doorleaf.localScale = new Vector3(leafWidth, leafHeight, leafDepth);
            doorleaf.localPosition = new Vector3(width / 2 * mirror, 2 * doorProtrusion, -leafDepth / 2);

            if (doorMaterial != null)
            {
                if (doorleaf.GetComponentInParent<MeshRenderer>() != null)
                {
                    doorleaf.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }

        string name;
        // An unknown handleType leaves name null, and no handle is added.
        handleTypesDict.TryGetValue(handleType, out name);
        if (name != null)
        {
            GameObject handlePrefab = RENDABEXResources.GetGameObjectFromResources(name);
            if (handlePrefab == null)
            {
                // If the bare name is not found, the same name is tried under a Doors path.
                handlePrefab = RENDABEXResources.GetGameObjectFromResources(Path.Combine("Doors", name));
            }
            if (handlePrefab != null)
            {
                // Parented to the leaf so the handle swings with it.
                GameObject handle = GameObject.Instantiate(handlePrefab, leaf);
                if (handle != null)
                {
                    DoorHandle(handle);
                }
            }
        }


        Transform hinge = leaf.transform.Find("hinge");
        // A child named hinge is expected here; hinge2 and hinge3 are optional. The hinge moves
        // 0.01 toward the side opposite mirror and keeps its y and z.
        float hingeXPos = 0.01f * -mirror;
        hinge.transform.localPosition = new Vector3(hingeXPos, hinge.transform.localPosition[1], hinge.transform.localPosition[2]);

        Transform hinge2 = leaf.transform.Find("hinge2");
        if (hinge2 != null)
        {
            // hinge2 sits at half the leaf height, and hinge3 sits 2 times doorProtrusion below
            // the leaf height.
            hinge2.localPosition = new Vector3(0, leafHeight / 2, hinge2.transform.localPosition[2]);
        }

        Transform hinge3 = leaf.transform.Find("hinge3");
        if (hinge3 != null)
        {
            hinge3.localPosition = new Vector3(0, leafHeight - 2 * doorProtrusion, hinge.transform.localPosition[2]);
        }
    }

    private void DoorHandle(GameObject handle)
    {
        // The handle sits at the edge far from the hinge, inset by half a glass-frame width,
        // slightly below the leaf pivot and leafDepth in front of it. For example, leafWidth 1.02,
        // glasFrameWidth 0.1 and mirror 1 give x 0.97.
        float xPos = (leafWidth - glasFrameWidth/2) * mirror;
        handle.transform.localPosition = new Vector3(xPos, -0.03f, -leafDepth);

        switch (handleType)
        {
            case 0:
                // The loop visits plate1 and plate2. In each, the bar's y scale becomes handleLen
                // / 2 and its y becomes 0. Cylinder1 moves to -handleLen/2 + 0.05 and Cylinder3 to
                // handleLen/2 - 0.05.
                for (int i = 1; i < 3; i++)
                {
                    Transform plate = handle.transform.Find("plate" + i.ToString());
                    if (plate != null)
                    {
                        Transform handlebar = plate.transform.Find("handlebar");
                        if (handlebar != null)
                        {
                            handlebar.transform.localScale = new Vector3(handlebar.transform.localScale[0], handleLen / 2, handlebar.transform.localScale[2]);
                            handlebar.transform.localPosition = new Vector3(handlebar.transform.localPosition[0], 0.0f, handlebar.transform.localPosition[2]);
                        }
                        Transform cyl1 = plate.transform.Find("Cylinder1");
                        if (cyl1 != null)
                        {
                            cyl1.transform.localPosition = new Vector3(cyl1.transform.localPosition[0], -handleLen / 2 + 0.05f, cyl1.transform.localPosition[2]);
                        }
                        Transform cyl3 = plate.transform.Find("Cylinder3");
                        if (cyl3 != null)
                        {
                            cyl3.transform.localPosition = new Vector3(cyl3.transform.localPosition[0], handleLen / 2 - 0.05f, cyl3.transform.localPosition[2]);
                        }
                    }
                }
                break;
            case 1:
                // The exit bar is recentred at mid-leaf, placed frameWidth in front and turned 180
                // degrees about y.
                handle.transform.localPosition = new Vector3(leafWidth / 2 * mirror, -0.03f, -frameWidth);
                handle.transform.localEulerAngles = new Vector3(handle.transform.localEulerAngles[0], handle.transform.localEulerAngles[1] + 180, handle.transform.localEulerAngles[2]);

                Transform knob = handle.transform.Find("knob");
                if (knob != null)
                {
                    knob.transform.localPosition = new Vector3((leafWidth / 2 - 0.05f) * -mirror, 0.0f, -leafDepth - 0.03f);
                    Debug.Log("Knob: " + knob.transform.localPosition);
                }

                // Half of what the leaf width exceeds 0.77; for example, leafWidth 1.02 gives
                // 0.125. The bar ends move out to plus and minus that amount, and the Cylinder's y
                // scale grows by the same amount.
                float barHalf = (leafWidth - 0.77f) / 2;
                Transform exitHandle = handle.transform.Find("exit_handle");
                if (exitHandle != null)
                {
                    Transform exitLeft = exitHandle.transform.Find("exit_handle_left");
                    Transform exitRight = exitHandle.transform.Find("exit_handle_right");
                    Transform cyl = exitHandle.transform.Find("Cylinder");

                    if (exitLeft != null || exitRight != null)
                    {
                        exitLeft.localPosition = new Vector3(barHalf, 0.0f, 0);
                        exitRight.localPosition = new Vector3(-barHalf, 0.0f, 0);
                    }

                    if (cyl != null)
                    {
                        Vector3 scl = cyl.localScale;
                        cyl.localScale = new Vector3(scl[0], scl[1] + barHalf, scl[2]);
                    }
                }
                break;
            case 2:
                for (int i = 1; i < 3; i++)
                {
                    Transform plate = handle.transform.Find("plate" + i.ToString());
                    if (plate != null)
                    {
                        Transform handlebar = plate.transform.Find("Cylinder2");
                        if (handlebar != null)
                        {
                            // Multiplying by mirror mirrors each plate's Cylinder2 across x when
                            // the door opens the other way; with mirror 1 it is unchanged.
                            handlebar.transform.localPosition = new Vector3(handlebar.transform.localPosition[0] * mirror, handlebar.transform.localPosition[1], handlebar.transform.localPosition[2]);
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    private void Frame(Transform frame)
    {
        // The side posts are frameWidth taller than the opening so they reach the top of the upper
        // bar. Their depth equals wallThick so the frame fills the wall.
        frameHeigth = height + frameWidth;
        frameDepth = wallThick;

        Transform leftFrame = frame.transform.Find("frame_left");
        if (leftFrame != null)
        {
            leftFrame.localScale = new Vector3(frameWidth, frameHeigth, frameDepth);
            // The posts stand just outside the opening, centred at (width + frameWidth) / 2 on
            // each side, for example 0.525 for width 1 and frameWidth 0.05, with their base at y
            // 0.
            leftFrame.localPosition = new Vector3(-(width + frameWidth) / 2, frameHeigth / 2, 0f);
            if (doorMaterial != null)
            {
                if (leftFrame.GetComponentInParent<MeshRenderer>() != null)
                {
                    leftFrame.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }

        Transform rightFrame = frame.transform.Find("frame_right");
        if (rightFrame != null)
        {
            rightFrame.localScale = new Vector3(frameWidth, frameHeigth, frameDepth);
            rightFrame.localPosition = new Vector3((width + frameWidth) / 2, frameHeigth / 2, 0f);
            if (doorMaterial != null)
            {
                if (rightFrame.GetComponentInParent<MeshRenderer>() != null)
                {
                    rightFrame.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }

        Transform upperFrame = frame.transform.Find("frame_upper");
        if (upperFrame != null)
        {
            // The upper bar spans only the opening width, fitting between the posts, with its
            // centre at height + frameWidth / 2, for example 2.025.
            upperFrame.localScale = new Vector3(width, frameWidth, frameDepth);
            upperFrame.localPosition = new Vector3(0, height + frameWidth / 2, 0f);
            if (doorMaterial != null)
            {
                if (upperFrame.GetComponentInParent<MeshRenderer>() != null)
                {
                    upperFrame.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }
    }


    void OnTriggerEnter(Collider other)
    {
        // Only objects tagged Player or AnimatedObject count. Enter and exit set opposite flags,
        // so the latest event wins, even mid-swing.
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            open = true;
            close = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            close = true;
            open = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves when doAnimation is false or no leaf child was found, though the flags
        // still change.
        if (leaf != null && doAnimation)
        {
            if (open)
            {
                // curAngle moves in steps of angStep and is held between 0 and openAngle, so the
                // last step may be shorter.
                if (curAngle < openAngle)
                {
                    curAngle = Mathf.Min(curAngle + angStep, openAngle);
                    // The rotation is rebuilt from fromRot each frame instead of being added to
                    // the current rotation, so no drift builds up over the steps.
                    rot = new Vector3(fromRot[0], fromRot[1] - curAngle * mirror, fromRot[2]);
                    currentRotation.eulerAngles = rot;
                    leaf.transform.localRotation = currentRotation;
                }
                else
                {
                    // Once the angle reaches openAngle, this frame clears open, so Update stops
                    // writing the rotation.
                    open = false;
                    curAngle = openAngle;
                }

            }
            else if (close)
            {
                if (curAngle > 0)
                {
                    // Closing reverses the steps; for example, from 90 with step 7 the angle goes
                    // 83, 76 and so on down to 6, then 0.
                    curAngle = Mathf.Max(curAngle - angStep, 0);
                    rot = new Vector3(fromRot[0], fromRot[1] - curAngle * mirror, fromRot[2]);
                    currentRotation.eulerAngles = rot;
                    leaf.transform.localRotation = currentRotation;
                }
                else
                {
                    close = false;
                    curAngle = 0;
                }
            }

        }
    }
}
