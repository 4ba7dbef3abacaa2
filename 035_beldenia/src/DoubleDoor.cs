/*
 * Sizes and arranges a two-leaf door prefab at Start, then swings the leaves open and shut when a
 * tagged collider enters or leaves its trigger. Start finds leaf_left and leaf_right under
 * doorPrefab and lays each one out through Leaf, which also attaches a handle through DoorHandle.
 * It builds the frame through Frame only when both leaves are found, then sizes the prefab's
 * BoxCollider. The trigger callbacks only set the open and close flags; Update reads them and
 * moves the shared curAngle one step per frame, applying it to both leaves. Leaf writes leafHeight
 * and leafDepth, which DoorHandle then reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoubleDoor : MonoBehaviour
{
    /// <summary>
    /// Start looks up children named leaf_left, leaf_right and frame under this prefab; the frame
    /// is sized only when both leaves are found.
    /// </summary>
    public GameObject doorPrefab;

    public float height = 2f;
    public float width = 2f;
    public float wallThick = 0.25f;
    /// <summary>
    /// Only the value 1 shows the glass leaf; any other value shows the solid leaf.
    /// </summary>
    public int transparency = 0; // 0 == solid door, 1 == glas door
    /// <summary>
    /// A value with no entry in handleTypesDict yields no name, so no handle is instantiated.
    /// </summary>
    public int handleType; // 0 == Doorhandle, 1 == DoorhandleExitBar, 2 == DoorhandleInner, 3 == DoorhandleKnob
    /// <summary>
    /// Degrees each leaf turns: the left leaf's local y angle rises by this amount and the right
    /// leaf's falls by it.
    /// </summary>
    public float openAngle = 90f;
    public float angStep = 7f;
    public float frameWidth = 0.05f;
    public float glasFrameWidth = 0.1f;
    public float handleLen = 0.04f;
    /// <summary>
    /// Width of the right leaf; the left leaf gets width minus this, so the two leaves together
    /// span width. With width 2 and 1.0, each leaf is 1 wide.
    /// </summary>
    public float leafWidthSpecial = 1.0f;
    public Material doorMaterial;
    /// <summary>
    /// When false, the leaves are still laid out but never rotated; the trigger callbacks still
    /// flip the flags.
    /// </summary>
    public bool doAnimation = true;
    
    private float leafHeight;
    private float leafWidth;
    private float leafDepth;
    /// <summary>
    /// Extra height added to each leaf and the small offset used to lift and inset leaf parts; with
    /// 0.01, a door 2 high gets leaves 2.01 high.
    /// </summary>
    private float doorProtrusion = 0.01f;
    private float frameHeigth;
    private float frameDepth;

    // Variables for animation
    private bool open = false;
    /// <summary>
    /// open and close are set oppositely by the trigger callbacks; Update clears each one once
    /// curAngle reaches its end.
    /// </summary>
    private bool close = false;

    private Transform leaf_left;
    private Transform leaf_right;

    private Quaternion currentRotationLeft;
    private Quaternion currentRotationRight;

    private Vector3 fromRotLeft;
    private Vector3 fromRotRight;

    private float endAngleLeft;
    private float endAngleRight;
    /// <summary>
    /// Shared angle of both leaves, held between 0 and openAngle; each leaf is rotated from its
    /// captured closed pose by it.
    /// </summary>
    private float curAngle;

    private Transform fromLeft;
    private Transform fromRight;
    private Transform toLeft;
    private Transform toRight;

    private Vector3 rotLeft;
    private Vector3 rotRight;

    private float rotAngleLeft;
    private float rotAngleRight;

    /// <summary>
    /// Maps handleType to the resource name Leaf loads; it is filled in Start before Leaf runs.
    /// </summary>
    Dictionary<int, string> handleTypesDict = new Dictionary<int, string>();

    /// <summary>
    /// Order matters: Leaf reads handleTypesDict and leafWidth set here, and Update relies on
    /// fromRotLeft and fromRotRight being captured before the leaves ever turn.
    /// </summary>
    void Start()
    {
        open = false;
        close = false;

        handleTypesDict.Add(0, "Doorhandle");
        handleTypesDict.Add(1, "DoorhandleExitBar");
        handleTypesDict.Add(2, "DoorhandleInner");
        handleTypesDict.Add(3, "DoorhandleKnob");

        leaf_left = doorPrefab.transform.Find("leaf_left");
        leaf_right = doorPrefab.transform.Find("leaf_right");

        curAngle = 0;

        // Left leaf width; for example, width 2 and leafWidthSpecial 1.0 give 1.0, the same as the
        // right leaf.
        leafWidth = width - leafWidthSpecial;

        // Animations will only work if leaf_left (and leaf_right) exists
        if (leaf_left != null)
        {
            // Closed pose of the left leaf; Update adds curAngle to its y.
            fromRotLeft = leaf_left.transform.localRotation.eulerAngles;
            rotAngleLeft = -openAngle;
            endAngleLeft = fromRotLeft.y + rotAngleLeft;

            // mirror 1 places the left leaf at +width/2 on x.
            Leaf(leaf_left, 1, leafWidth, "doorleaf_left", "glasleaf_left");
        }
        if (leaf_right != null)
        {
            fromRotRight = leaf_right.transform.localRotation.eulerAngles;
            rotAngleRight = openAngle;
            endAngleRight = fromRotRight.y - rotAngleRight;

            // mirror -1 places the right leaf at -width/2 and flips the sign of its mirrored
            // offsets.
            Leaf(leaf_right, -1, leafWidthSpecial, "doorleaf_right", "glasleaf_right");
        }

        Transform frame;

        frame = doorPrefab.transform.Find("frame");
        // The frame is sized only for a complete pair; with a single leaf, the prefab's frame
        // keeps its own sizes.
        if ((leaf_left != null) && (leaf_right != null))
        {
            Frame(frame);
        }

        BoxCollider boxColl = doorPrefab.GetComponent<BoxCollider>();
        if (boxColl != null)
        {
            // With width 2 and wallThick 0.25, the box is 3 wide, 2 high and 4.5 deep, raised to
            // half height, so it reaches 2.25 to either side of the door plane.
            boxColl.size = new Vector3(width + width/2, height, (width + wallThick) * 2);
            boxColl.center = new Vector3(0.0f, height / 2, 0.0f);
        }
    }

    /// <summary>
    /// Lays out one leaf under its hinge transform. leafWidth here is the parameter, which hides
    /// the field, so each leaf uses its own width; mirror is 1 for left and -1 for right.
    /// </summary>
    private void Leaf(Transform leaf, int mirror, float leafWidth, string leafname, string glasleafname)
    {
        leafHeight = height + doorProtrusion;
        leafDepth = 0.05f;

        // Inset from the wall face: a 0.25 wall and 0.01 protrusion give z = 0.115.
        float leafPos = wallThick / 2 - doorProtrusion;
        leaf.localPosition = new Vector3(width / 2 * mirror, height / 2, leafPos);

        Transform doorleaf = leaf.transform.Find(leafname);
        Transform glasleaf = leaf.transform.Find(glasleafname);

        if (glasleaf != null)
        {
            // Keeps the glass leaf's x from the prefab and only lifts it; a name containing right
            // then moves it to -leafWidth*mirror, which is +leafWidth for the right leaf.
            glasleaf.localPosition = new Vector3(glasleaf.localPosition[0], doorProtrusion/2, 0f);
            if (glasleaf.name.ToLower().Contains("right"))
            {
                glasleaf.localPosition = new Vector3(-leafWidth * mirror, doorProtrusion/2, 0f);
            }
            // Lower frame
            Transform frame_lower = glasleaf.transform.Find("frame_lower");
            frame_lower.localScale = new Vector3(leafWidth, glasFrameWidth, leafDepth);
            // The bars sit at the leaf's edges: with leafHeight 2.01 and glasFrameWidth 0.1, the
            // lower bar centre is at -0.945 and the upper at 0.975. Depth is pushed back half a
            // leaf depth, on the side set by mirror.
            frame_lower.localPosition = new Vector3((leafWidth / 2) * mirror, -leafHeight / 2 + glasFrameWidth/2 + doorProtrusion, -leafDepth/2 * mirror);
            // Upper frame
            Transform frame_upper = glasleaf.transform.Find("frame_upper");
            frame_upper.localScale = new Vector3(leafWidth, glasFrameWidth, leafDepth);
            frame_upper.localPosition = new Vector3((leafWidth / 2) * mirror, leafHeight/2 - glasFrameWidth/2 + 2*doorProtrusion, -leafDepth/2 * mirror);
            // Inner vertical frame
            Transform frame_inner = glasleaf.transform.Find("frame_inner");
            frame_inner.localScale = new Vector3(glasFrameWidth, leafHeight, leafDepth);
            frame_inner.localPosition = new Vector3((glasFrameWidth / 2) * mirror, doorProtrusion, -leafDepth/2 * mirror);
            // Outer vertical frame
            Transform frame_outer = glasleaf.transform.Find("frame_outer");
            frame_outer.localScale = new Vector3(glasFrameWidth, leafHeight, leafDepth);
            frame_outer.localPosition = new Vector3((leafWidth - glasFrameWidth/2) * mirror, doorProtrusion, -leafDepth/2 * mirror);

            // Set doorMaterial to door parts if exist:
            if (doorMaterial != null)
            {
                // Lower (horizontal) wooden frame
                if (frame_lower.GetComponentInParent<MeshRenderer>() != null)
                {
                    // Applied only if a MeshRenderer is found on the part or an ancestor; the
                    // material goes onto the part's own renderer.
                    frame_lower.GetComponent<MeshRenderer>().material = doorMaterial;
                }
                // Upper (horizontal) wooden frame
                if (frame_upper.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_upper.GetComponent<MeshRenderer>().material = doorMaterial;
                }
                // Inner (vertikal) wooden frame
                if (frame_inner.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_inner.GetComponent<MeshRenderer>().material = doorMaterial;
                }
                // Outer (verikal) wooden frame
                if (frame_outer.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_outer.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }

            // Glass
            Transform glas = glasleaf.transform.Find("glas");
            // The pane fills the space inside the four bars: a leaf 1 by 2.01 with 0.1 bars gives
            // a pane 0.8 by 1.81.
            glas.localScale = new Vector3(leafWidth - 2 * glasFrameWidth, leafHeight - 2 * glasFrameWidth, 0.01f);
            glas.localPosition = new Vector3(leafWidth / 2 * mirror, 2 * doorProtrusion, -leafDepth/2 * mirror);
        }

        if (doorleaf != null)
        {
            doorleaf.localScale = new Vector3(leafWidth, leafHeight, leafDepth);
            // Unlike the glass parts, x here is not multiplied by mirror, so the solid leaf
            // extends toward +x from its pivot on both sides.
            doorleaf.localPosition = new Vector3((leafWidth / 2), 2 * doorProtrusion, -leafDepth/2 * mirror);
            // Set doorMaterial if door leaf doesn't have a parent object for this material
            if (doorMaterial != null)
            {
                if (doorleaf.GetComponentInParent<MeshRenderer>() != null)
                {
                    doorleaf.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }

        // Hide door leaf or glass leaf
        if (transparency == 1)
        {
            // Make door leaf invisible (only the glass leaf should be visible)
            if (doorleaf != null)
                doorleaf.gameObject.SetActive(false);
        }
        else
        {
            // Make glass leaf invisible (only the door leaf should be visible)
            if (glasleaf != null)
                glasleaf.gameObject.SetActive(false);
        }

        string handleTypeName;
        // Leaves handleTypeName null when handleType has no entry, which skips the handle below.
        handleTypesDict.TryGetValue(handleType, out handleTypeName);

        // Load doorhandles from outside the bundle (= resources) and to instantiate them by the door
        if (handleTypeName != null)
        {
            GameObject resourceObj = RENDABEXResources.GetGameObjectFromResources(handleTypeName);
            if (resourceObj == null)
            {
                // Falls back to a Doors subfolder when the name is not found at the top level.
                resourceObj = RENDABEXResources.GetGameObjectFromResources(System.IO.Path.Combine("Doors", handleTypeName));
            }
            if (resourceObj != null)
            {
                // Parented to the leaf so that the handle swings with it.
                GameObject doorhandle_instance = Instantiate(resourceObj, leaf);
                if (doorhandle_instance != null)
                {
                    DoorHandle(doorhandle_instance, mirror, leafWidth);
                }
            }
        }

        // middle hinge
        Transform hinge_middle = leaf.transform.Find("hinge2");
        // The middle hinge sits at the leaf's pivot, which Leaf placed at height/2.
        if (hinge_middle != null)
            hinge_middle.localPosition = new Vector3(0, 0, 0);
        // upper hinge
        Transform hinge_upper = leaf.transform.Find("hinge3");
        if (hinge_upper != null)
            hinge_upper.localPosition = new Vector3(0, leafHeight / 2 - 2 * doorProtrusion, 0);
    }
    
    private void Frame(Transform frame)
    {
        // The posts rise frameWidth above the opening so that the head fits on top: 2 + 0.05 =
        // 2.05.
        frameHeigth = height + frameWidth;
        frameDepth = wallThick; // Die Rahmentiefe ist die der Wand
        
        // Die Rahmen werden eingesetzt.
        Transform frame_left = frame.transform.Find("frame_left");
        if (frame_left != null)
        {
            frame_left.localScale = new Vector3(frameWidth, frameHeigth, frameDepth);
            // Each post is centred half a post beyond the opening edge, at half its height: (2 +
            // 0.05)/2 = 1.025 for both.
            frame_left.localPosition = new Vector3((width + frameWidth) / 2, frameHeigth / 2, 0);
            if (doorMaterial != null)
            {
                if (frame_left.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_left.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }
        
        Transform frame_right = frame.transform.Find("frame_right");
        if (frame_right != null)
        {
            frame_right.localScale = new Vector3(frameWidth, frameHeigth, frameDepth);
            frame_right.localPosition = new Vector3(-(width + frameWidth) / 2, frameHeigth/2, 0);
            if (doorMaterial != null)
            {
                if (frame_right.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_right.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }
        
        Transform frame_upper = frame.transform.Find("frame_upper");
        if (frame_upper != null)
        {
            frame_upper.localScale = new Vector3(width, frameWidth, frameDepth);
            // The head spans the opening width and rests on top of it, centred at 2 + 0.025.
            frame_upper.localPosition = new Vector3(0, height + frameWidth / 2, 0);
            if (doorMaterial != null)
            {
                if (frame_upper.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_upper.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }
    }
    
    /// <summary>
    /// Places an instantiated handle on a leaf according to handleType, using the leafDepth already
    /// set by Leaf.
    /// </summary>
    private void DoorHandle(GameObject handle, int mirror, float leafWidth)
    {
        float shortenedWidth = leafWidth - 0.1f;
        float lenPlate2;

        float offset = 0f;

        if (mirror == 1)
        {
            // Only the left leaf's handle is pulled back by the leaf depth; case 1 resets this to
            // 0.
            offset = -leafDepth;
        }
        
        switch (handleType)
        {
            case 0:
                // Lever 0.025 in from the leaf's outer edge. Both plate1 and plate2 get a
                // handlebar of height handleLen, with Cylinder1 and Cylinder3 at ±(handleLen/2 +
                // 0.01), which is ±0.03 for 0.04.
                handle.transform.localPosition = new Vector3(leafWidth - 0.025f, -0.03f, offset);
                for (int i = 1; i < 3; ++i)
                {
                    Transform plate = handle.transform.Find("plate" + i);
                    if (plate != null)
                    {
                        Transform handlebar = plate.transform.Find("handlebar");
                        if (handlebar !=null)
                        {
                            handlebar.transform.localScale = new Vector3(handlebar.transform.localScale[0], handleLen, handlebar.transform.localScale[2]);
                            handlebar.transform.localPosition = new Vector3(handlebar.transform.localPosition[0], 0, handlebar.transform.localPosition[2]);
                        }
                        Transform cylinder1 = plate.transform.Find("Cylinder1");
                        if (cylinder1 != null)
                        {
                            cylinder1.transform.localPosition = new Vector3(cylinder1.transform.localPosition[0], - handleLen/2 - 0.01f, cylinder1.transform.localPosition[2]);
                        }
                        cylinder1 = plate.transform.Find("Cylinder3");
                        if (cylinder1 != null)
                        {
                            cylinder1.transform.localPosition = new Vector3(cylinder1.transform.localPosition[0], handleLen / 2 + 0.01f, cylinder1.transform.localPosition[2]);
                        }
                    }
                }
            break;

            case 1:
                offset = 0;
                // Exit bar centred across the leaf.
                handle.transform.localPosition = new Vector3(leafWidth / 2, -0.03f, offset);
                Transform knob = handle.transform.Find("knob");
                if (knob != null)
                {
                    // The knob ends up at leafWidth - 0.075 in leaf space (handle at leafWidth/2
                    // plus this), 0.08 off the face for a depth of 0.05, on the side given by
                    // mirror.
                    knob.transform.localPosition = new Vector3(leafWidth / 2 - 0.075f, 0, (-leafDepth - 0.03f) * mirror);

                    Debug.Log("Knob: " + knob.transform.localPosition);
                }

                // Length added at each side of the bar: a leaf 1 wide gives (1 - 0.77)/2 = 0.115,
                // and leaves narrower than 0.77 give a negative value.
                lenPlate2 = (leafWidth - 0.77f) / 2;
                Transform exit_handle = handle.transform.Find("exit_handle");
                if (exit_handle != null)
                {
                    if (mirror == -1)
                    {
                        Vector3 oldEuler = exit_handle.transform.eulerAngles;
                        // Turns the right leaf's bar 180 degrees about y in world space; z comes
                        // from rotRight, which is still 0 because Update has not run yet while
                        // Start builds the door.
                        exit_handle.transform.eulerAngles = new Vector3(oldEuler[0], oldEuler[1] + 180f, rotRight[2]);
                    }
                    Transform exit_handle_left = exit_handle.transform.Find("exit_handle_left");
                    Transform exit_handle_right = exit_handle.transform.Find("exit_handle_right");

                    Transform cylinder1 = exit_handle.transform.Find("Cylinder");

                    if (exit_handle_left != null && exit_handle_right != null)
                    {
                        // Because mirror is 1 or -1, both branches end with exit_handle_left at
                        // +lenPlate2 and exit_handle_right at -lenPlate2.
                        if (mirror == 1)
                        {
                            exit_handle_left.localPosition = new Vector3((lenPlate2) * mirror, 0, 0);
                            exit_handle_right.localPosition = new Vector3((-lenPlate2) * mirror, 0, 0);
                        }
                        else
                        {
                            exit_handle_left.localPosition = new Vector3((-lenPlate2) * mirror, 0, 0);
                            exit_handle_right.localPosition = new Vector3((lenPlate2) * mirror, 0, 0);
                        }
                            
                    }
                    if (cylinder1 != null)
                    {
                        Vector3 oldScale = cylinder1.localScale;
                        // Lengthens the bar's cylinder along its local y by lenPlate2.
                        cylinder1.localScale = new Vector3(oldScale[0], oldScale[1] + lenPlate2, oldScale[2]);
                    }
                }
                break;

            default:
                // Types 2 and 3 sit 0.1 in from the leaf's outer edge.
                handle.transform.localPosition = new Vector3(shortenedWidth, -0.03f, offset);
            break;
        }
    }
    
    /// <summary>
    /// Sets open and clears close, so a door that is closing reverses from its current curAngle
    /// instead of restarting.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if ((other.tag == "Player") || (other.tag == "AnimatedObject"))
        {
            open = true;
            close = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Any tagged collider leaving starts the close; no count is kept of colliders still
        // inside.
        if ((other.tag == "Player") || (other.tag == "AnimatedObject"))
        {
            close = true;
            open = false;
        }
    }
    
    /// <summary>
    /// The angle steps by angStep per frame, so the speed depends on frame rate. curAngle is held
    /// between 0 and openAngle, so the last step may be shorter: with 90 and 7 it is 6. Both
    /// leaves must exist when doAnimation is set.
    /// </summary>
    void Update()
    {
        if (doAnimation)
        {
            if (open)
            {
                if (curAngle < openAngle)
                {
                    // Turns the left leaf by +curAngle and the right leaf by -curAngle from their
                    // closed poses, so they swing in opposite directions; the frame after reaching
                    // openAngle clears open.
                    curAngle = Mathf.Min(curAngle + angStep, openAngle);
                    rotLeft = new Vector3(fromRotLeft.x, fromRotLeft.y + curAngle, fromRotLeft.z);
                    currentRotationLeft.eulerAngles = rotLeft;
                    leaf_left.transform.localRotation = currentRotationLeft;

                    rotRight = new Vector3(fromRotRight.x, fromRotRight.y - curAngle, fromRotRight.z);
                    currentRotationRight.eulerAngles = rotRight;
                    leaf_right.transform.localRotation = currentRotationRight;
                }
                else
                {
                    open = false;
                    curAngle = openAngle;
                }
            }
            if (close)
            {
                // Mirrors the opening branch, stepping down toward 0.
                if (curAngle > 0)
                {
                    curAngle = Mathf.Max(curAngle - angStep, 0);
                    rotLeft = new Vector3(fromRotLeft.x, fromRotLeft.y + curAngle, fromRotLeft.z);
                    currentRotationLeft.eulerAngles = rotLeft;
                    leaf_left.transform.localRotation = currentRotationLeft;

                    rotRight = new Vector3(fromRotRight.x, fromRotRight.y - curAngle, fromRotRight.z);
                    currentRotationRight.eulerAngles = rotRight;
                    leaf_right.transform.localRotation = currentRotationRight;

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
