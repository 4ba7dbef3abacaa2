using UnityEngine;

/* This script is intended to reproduce a double door with a specific rotation and speed. If you want to have objects
   in between (e.g. hands, elevators, robots) you have to insert the object/objects as a child of the AnimatedObject group,
   which inherits all transformations of it's parent.*/

public class SafetyDoorDouble : MonoBehaviour
{
    // Three sliders for the main shape
    public int mirror = 1; // mirror flag
    public float height = 2.400f; // height of the door
    public float doorHeight = 1.900f; // display height of the door
    public float width = 1.000f; // width of the door

    public GameObject doorPrefab;
    public Material frameMaterial; // material for frame, posts and leaf frames
    public Material leafMaterial; // material for the inlays

    // Two radiobuttons for first part (post)
    public int postHingeFlag = 1; // flag, if the door has hinges at the post
    public int postLatchFlag = 1; // flag, if the door has a latch at the post

    private int upperInlayFlag;  // flag, if the door has an upper inlay

    // Two sliders for the third part (leafs)
    public float doorWidthLeft = 0.500f; // width of the left leaf

    // Two radiobuttons for fourth part (symmetry)
    public int gridSym = 1; // flag for grid symmetry
    private float doorWidthRight; // width of the right leaf

    // A slider for the fifth part (angle)
    public float openAngle = 90f; // opening angle of the door
    public float angStep = 7f; // stepping angle for animation

    // One checkbox for animation
    public bool doAnimation = true; // flag for animation

    // Internal variables for the shape
    // Frame
    private float frameSize; // width of the frame profile
    private float frameHeigth;
    private float frameWidth;
    // Inlay
    private float hingeSize = 0.025f; // size of the hinges
    private float leafHeight; // height of the leafs
    private float leafFrameSize; // size of the profile for frame around leafs and inlays
    private float doorProtrusion = 0.05f; // distance between leaf and upper inlay
    private float plateThickness; // inlay plate thickness
    private float floorDistance; // distance between floor and frame of leafs

    // Internal variables for animation
    private bool open;
    private bool close;
    private Transform leaf_left;
    private Transform leaf_right;
    private Quaternion currentRotationLeft;
    private Quaternion currentRotationRight;
    private Vector3 fromRotLeft;
    private Vector3 fromRotRight;
    private float endAngleLeft;
    private float endAngleRight;
    private float curAngle;

    private Transform fromLeft;
    private Transform fromRight;
    private Transform toLeft;
    private Transform toRight;
    private Vector3 rotLeft;
    private Vector3 rotRight;
    private float rotAngleLeft;
    private float rotAngleRight;

    // Start is called before the first frame update
    void Start()
    {
        // Set start conditions
        open = false;
        close = false;
        // Initial values for shape generation
        frameSize = 0.06f;
        // The outer width includes one profile, for example 1.0 + 0.06 = 1.06. The posts sit at
        // plus or minus (1.06 - 0.06) / 2 = 0.5.
        frameWidth = width + frameSize;
        leafFrameSize = 0.03f;
        floorDistance = 0.185f;

        // Check whether height-doorHeight is greater than for frame sizes
        if (height - doorHeight > (4 * frameSize))
        {
            // The inlay is kept only when the gap above the leaves is more than 0.24 m, which is
            // four profiles of 0.06. With the defaults, 2.4 - 1.9 = 0.5, so it is kept. Otherwise
            // the flag stays 0 and UpperInlay hides it.
            upperInlayFlag = 1;
        }
        // Find children transforms
        leaf_left = doorPrefab.transform.Find("leaf_left");
        // Leaf uses leafHeight later, and UpperInlay reads it through upperEdge, so the leaves
        // must be processed before UpperInlay runs.
        leaf_right = doorPrefab.transform.Find("leaf_right");
        // Set initial value for angle
        curAngle = 0f;

        // We need the calculation here, because we need additional information from our leaves
        // Calculate width of right leaf
        doorWidthRight = width - doorWidthLeft;

        // Go to the child with the name "leaf_left"
        if (leaf_left != null)
        {
            // Change the child leaf information
            // Give parameters: leaf transform, mirror flag (-1 left, 1 right), leaf width, leaf name
            fromRotLeft = leaf_left.transform.localRotation.eulerAngles;
            // This sign convention mirrors endAngleRight. The end angles are stored here but
            // Update uses curAngle instead.
            rotAngleLeft = -openAngle;
            endAngleLeft = fromRotLeft[1] + rotAngleLeft;
            // The left leaf gets mirror 1 and the right leaf gets -1. Leaf negates the value again
            // for its children, so each leaf's parts extend away from its hinge.
            Leaf(leaf_left, 1, doorWidthLeft, "leaf_left");
        }

        if (leaf_right != null)
        {
            fromRotRight = leaf_right.transform.localRotation.eulerAngles;
            rotAngleRight = openAngle;
            endAngleRight = fromRotRight[1] - rotAngleRight;
            // doorWidthRight is width minus doorWidthLeft. If doorWidthLeft is larger than width,
            // this goes negative and gives negative scales.
            Leaf(leaf_right, -1, doorWidthRight, "leaf_right");
        }

        // Go to the child with the name "frame"
        Transform childFra = doorPrefab.transform.Find("frame");
        if (childFra != null)
        {
            Frame(childFra);
        }

        // Go to the child with the name "upper_inlay"
        Transform childInlay = doorPrefab.transform.Find("upper_inlay");
        // This is called without a null check, unlike the frame and leaves, so the prefab must
        // contain upper_inlay. The inlay is also sized even when it will be deactivated.
        UpperInlay(childInlay);
    }

    // Leaf function
    // (only needed variables for geometry: width "leafWidth", mirror flag "iLeaveMirror", leaf height and depth; 
    //                                      leaf is always open to the same side and same height)
    void Leaf(Transform leaf, int iLeaveMirror, float leafWidth, string leafName)
    {
        // Calculate the leaf height
        leafHeight = doorHeight - floorDistance;
        // Calculate the middle of the leaf (depends on the hinges)
        float middleDoor = leafWidth - 2 * hingeSize + leafFrameSize / 2.0f;
        // Reduce leaf width by the frame width (needed because of symmetric structure around origin of single leaves)
        leafWidth = leafWidth - doorProtrusion / 2.0f;
        // Correct distance between floor and leaf and the leaf width dimensions to the hinges(and shift in width negative if mirror is negative)
        leaf.localPosition = new Vector3(leaf.localPosition[0], floorDistance, middleDoor * iLeaveMirror);
        // Change mirror variable a little bit, since we have the exact opposite behavior compared to the whole door
        iLeaveMirror = iLeaveMirror * (-1);

        // Change the scale and position of child elements
        // Leaf frame lower (longitudinal for 0 and transversal for 1 / lateralZ for 2) direction
        Transform childTrans = leaf.transform.Find("leaf_frame_lower");
        // These Find calls are not null-checked, so the leaf prefab must contain every named
        // child.
        childTrans.localScale = new Vector3(leafFrameSize, leafFrameSize, leafWidth - leafFrameSize);
        childTrans.localPosition = new Vector3(0, leafFrameSize / 2.0f, leafWidth / 2.0f * iLeaveMirror);

        // Leaf frame upper (longitudinal for 0 and transversal for 1) direction
        Transform childTrans2 = leaf.transform.Find("leaf_frame_upper");
        childTrans2.localScale = new Vector3(leafFrameSize, leafFrameSize, leafWidth - leafFrameSize);
        childTrans2.localPosition = new Vector3(0, leafHeight - leafFrameSize / 2.0f, leafWidth / 2.0f * iLeaveMirror);

        // Leaf frame hinge
        Transform childTrans3 = leaf.transform.Find("leaf_frame_hinge");
        childTrans3.localScale = new Vector3(leafFrameSize, leafHeight, leafFrameSize);
        childTrans3.localPosition = new Vector3(0, leafHeight / 2.0f, leafFrameSize * iLeaveMirror);

        // Leaf frame latch
        Transform childTrans4 = leaf.transform.Find("leaf_frame_latch");
        childTrans4.localScale = new Vector3(leafFrameSize, leafHeight, leafFrameSize);
        childTrans4.localPosition = new Vector3(0, leafHeight / 2.0f, (leafWidth - leafFrameSize) * iLeaveMirror);

        // Leaf latch
        Transform childTrans5 = leaf.transform.Find("latch");
        childTrans5.localScale = new Vector3(leafFrameSize, 0.2f, 0.12f);
        // The latch is fixed at a height of 1.0 m and sized 0.2 by 0.12, so it does not follow
        // doorHeight.
        childTrans5.localPosition = new Vector3(0, 1.0f, (middleDoor - 0.06f - leafFrameSize) * iLeaveMirror);

        // Leaf hinges
        Component childComp = leaf.transform.Find("hinge");
        Transform hinge = childComp.transform.Find("hinge1");
        if (hinge != null)
        {
            hinge.localPosition = new Vector3(0, floorDistance, 0);
        }
        Transform hinge2 = childComp.transform.Find("hinge2");
        if (hinge2 != null)
        {
            // The upper hinge is kept floorDistance below the leaf top, mirroring the lower hinge.
            hinge2.localPosition = new Vector3(0, leafHeight - floorDistance, 0);
        }

        // Add frame material only if the correct object exists
        if (frameMaterial != null)
        {
            // Leaf frame lower
            if (childTrans.GetComponentInParent<MeshRenderer>() != null)
            {
                // The check looks for a MeshRenderer on this object or any parent, but the
                // material is set on this object's own renderer. That renderer must therefore
                // exist.
                childTrans.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Leaf frame upper
            if (childTrans2.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans2.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Leaf frame hinge
            if (childTrans3.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans3.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Leaf frame latch
            if (childTrans4.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans4.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Leaf latch
            if (childTrans5.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans5.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }

        // Leaf inlay
        childTrans = leaf.transform.Find("inlay");
        childTrans.localScale = new Vector3(0.01f, leafHeight - 2.0f * leafFrameSize, leafWidth - 2.0f * leafFrameSize);
        // The inlay's height is centered at 1.715 / 2 = 0.8575 above the leaf origin.
        childTrans.localPosition = new Vector3(0, leafHeight / 2.0f, leafWidth / 2.0f * iLeaveMirror);
        if (leafMaterial != null)
        {
            childTrans.GetComponent<MeshRenderer>().material = leafMaterial;
        }
    }

    // Function to program the upper inlay structure
    void UpperInlay(Transform upperInlay)
    {
        // Calculate height of inlay to height of the door frame
        float heightInlay = height - doorHeight - frameSize;
        // Calculate the width of the inlay
        float widthInlay = frameWidth - 2 * (leafFrameSize + doorProtrusion);
        // Calculate the distance of the upper edge of the leaves to the floor
        float upperEdge = floorDistance + leafHeight + leafFrameSize;
        // Correct distance between door and upper inlay
        upperInlay.localPosition = new Vector3(upperInlay.localPosition[0], upperEdge, upperInlay.localPosition[2]);

        // Change the scale and position of child elements
        // Inlay frame lower (longitudinal for 0 and transversal for 1 / lateralZ for 2) direction
        Transform childTrans = upperInlay.transform.Find("inlay_frame_lower");
        childTrans.localScale = new Vector3(leafFrameSize, leafFrameSize, widthInlay);
        childTrans.localPosition = new Vector3(0, leafFrameSize / 2.0f, 0);

        // Inlay frame upper (longitudinal for 0 and transversal for 1) direction
        Transform childTrans2 = upperInlay.transform.Find("inlay_frame_upper");
        childTrans2.localScale = new Vector3(leafFrameSize, leafFrameSize, widthInlay);
        childTrans2.localPosition = new Vector3(0, heightInlay, 0);

        // Inlay frame hinge
        Transform childTrans3 = upperInlay.transform.Find("inlay_frame_hinge");
        childTrans3.localScale = new Vector3(leafFrameSize, heightInlay, leafFrameSize);
        childTrans3.localPosition = new Vector3(0, heightInlay / 2.0f, -(widthInlay / 2.0f - leafFrameSize / 2.0f));

        // Inlay frame latch
        Transform childTrans4 = upperInlay.transform.Find("inlay_frame_latch");
        childTrans4.localScale = new Vector3(leafFrameSize, heightInlay, leafFrameSize);
        childTrans4.localPosition = new Vector3(0, heightInlay / 2.0f, widthInlay / 2.0f - leafFrameSize / 2.0f);

        // Inlay holder hinge
        Transform childTrans5 = upperInlay.transform.Find("holder_hinge");
        // The holders sit 0.015 beyond the inlay edges, on the outside.
        childTrans5.localPosition = new Vector3(0, 0, -widthInlay / 2.0f - 0.015f);
        childTrans5.transform.Find("holder2").localPosition = new Vector3(0.0f, heightInlay - 0.04f, 0f);

        // Inlay holder latch
        Transform childTrans6 = upperInlay.transform.Find("holder_latch");
        childTrans6.localPosition = new Vector3(0, 0, widthInlay / 2.0f + 0.015f);
        childTrans6.transform.Find("holder2").localPosition = new Vector3(0.0f, heightInlay - 0.04f, 0f);

        // Add frame material only if the correct object exists
        if (frameMaterial != null)
        {
            // Inlay frame lower
            if (childTrans.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Inlay frame upper
            if (childTrans2.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans2.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Inlay frame hinge
            if (childTrans3.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans3.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Inlay frame latch
            if (childTrans4.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans4.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Inlay holder hinge
            if (childTrans5.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans5.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // Inlay holder latch
            if (childTrans6.GetComponentInParent<MeshRenderer>() != null)
            {
                childTrans6.GetComponent<MeshRenderer>().material = frameMaterial;
            }

        }

        // Inlay
        childTrans = upperInlay.transform.Find("inlay");
        childTrans.localScale = new Vector3(0.01f, heightInlay, widthInlay);
        childTrans.localPosition = new Vector3(0, heightInlay / 2.0f, 0);

        // Deactivate the upperInlay if there is not enough space for putting something in between
        if (upperInlayFlag != 1)
        {
            // The inlay is deactivated only after sizing, so its geometry stays valid if it is
            // activated later.
            upperInlay.gameObject.SetActive(false);
        }
        if (leafMaterial != null)
        {
            childTrans.GetComponent<MeshRenderer>().material = leafMaterial;
        }
    }

    // Function to program the frame, door post etc.
    void Frame(Transform frame)
    {
        // Dependent on the height
        frameHeigth = height - frameSize;

        // Go to the corresponding children post hinge
        if (postHingeFlag == 1)
        {
            Transform childTrans = frame.transform.Find("post_hinge");
            // This is the same offset as the latch post, negated so the two posts sit on opposite
            // sides.
            childTrans.localPosition = new Vector3(0, 0, -(frameWidth - frameSize) / 2.0f);
            Transform childTrans2 = childTrans.transform.Find("plate");
            float plateOffset = childTrans2.localScale[1];
            Transform childTrans3 = childTrans.transform.Find("post_lower");
            float postLowerOffset = childTrans3.localScale[1];
            Transform childTrans4 = childTrans.transform.Find("post_upper");
            // The upper post fills the remaining height above the plate and lower post, plus one
            // profile. Its scale is read from the prefab's plate and lower post.
            float postUpperHeight = frameHeigth - plateOffset - postLowerOffset + frameSize;
            childTrans4.localScale = new Vector3(frameSize, postUpperHeight, frameSize);
            childTrans4.localPosition = new Vector3(0, postUpperHeight / 2.0f + plateOffset + postLowerOffset, 0);

            // Add frame material only if the correct object exists
            if (frameMaterial != null)
            {
                // Post hinge
                if (childTrans.GetComponentInParent<MeshRenderer>() != null)
                {
                    childTrans2.GetComponent<MeshRenderer>().material = frameMaterial;
                }

                // Post lower
                childTrans3.GetComponent<MeshRenderer>().material = frameMaterial;

                // Post upper
                childTrans4.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }

        // Go to the corresponding children post latch
        if (postLatchFlag == 1)
        {
            Transform childTrans = frame.transform.Find("post_latch");
            childTrans.localPosition = new Vector3(0, 0, (frameWidth - frameSize) / 2.0f);
            Transform childTrans2 = childTrans.transform.Find("plate");
            float plateOffset = childTrans2.localScale[1];
            Transform childTrans3 = childTrans.transform.Find("post_lower");
            float postLowerOffset = childTrans3.localScale[1];
            Transform childTrans4 = childTrans.transform.Find("post_upper");
            float postUpperHeight = frameHeigth - plateOffset - postLowerOffset + frameSize;
            childTrans4.localScale = new Vector3(frameSize, postUpperHeight, frameSize);
            childTrans4.localPosition = new Vector3(0, postUpperHeight / 2.0f + plateOffset + postLowerOffset, 0);

            // Add frame material only if the correct object exists
            if (frameMaterial != null)
            {
                // Post latch
                if (childTrans.GetComponentInParent<MeshRenderer>() != null)
                {
                    childTrans2.GetComponent<MeshRenderer>().material = frameMaterial;
                }

                // Post lower
                childTrans3.GetComponent<MeshRenderer>().material = frameMaterial;

                // Post upper
                childTrans4.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }

        // Go to the corresponding children upper frame	
        Transform childTransFrame = frame.transform.Find("upper_frame");
        if (childTransFrame != null)
        {
            childTransFrame.localScale = new Vector3(frameSize, frameSize, frameWidth);
            // The top frame's center is half a profile above the full height, so it sits on top of
            // the posts.
            childTransFrame.localPosition = new Vector3(0, height + frameSize / 2.0f, 0);

            // Add frame material only if the correct object exists
            if (frameMaterial != null)
            {
                // Upper frame
                if (childTransFrame.GetComponentInParent<MeshRenderer>() != null)
                {
                    childTransFrame.GetComponent<MeshRenderer>().material = frameMaterial;
                }
            }
        }
    }

    // Function to give the trigger start condition for adding objects
    // If object is not appendix, isTrigger has to be checked in box collider --> If it is child, it has to be unchecked (for all children except the one with box collider)
    private void OnTriggerEnter(Collider other)
    {
        // Only colliders tagged Player or AnimatedObject move the door. Objects carried as
        // children of an AnimatedObject take part through their parent's tag.
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            // Clearing close here lets a new entry during closing reverse the swing from the
            // current curAngle instead of jumping.
            open = true;
            close = false;
        }
    }

    // Function to change animation condition "OnTriggerExit"
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            // Any matching exit starts closing, even if another matching collider is still inside
            // the zone.
            close = true;
            open = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // When doAnimation is false the flags still change, but the leaves never rotate.
        if (doAnimation == true)
        {
            if (open == true)
            {
                // Rotate over opening time
                if (curAngle < openAngle)
                {
                    // Each frame adds angStep degrees regardless of frame time, so the swing speed
                    // depends on the frame rate. With the defaults, 90 / 7 gives 13 steps, and the
                    // last one is cut to 6 so that it ends on openAngle.
                    curAngle = Mathf.Min(curAngle + angStep, openAngle); // This is a dangerous animation, goes faster with opening angle, but we want a slow timing
                                         // Change rotations
                    rotLeft = new Vector3(fromRotLeft[0], fromRotLeft[1] + curAngle * mirror, fromRotLeft[2]);
                    currentRotationLeft.eulerAngles = rotLeft;
                    leaf_left.transform.localRotation = currentRotationLeft;
                    rotRight = new Vector3(fromRotRight[0], fromRotRight[1] - curAngle * mirror, fromRotRight[2]);
                    currentRotationRight.eulerAngles = rotRight;
                    leaf_right.transform.localRotation = currentRotationRight;
                }
                else
                {
                    open = false;
                    curAngle = openAngle; // only needed in special cases (privation)
                }
            }

            // Open and close are checked in the same frame, but the trigger handlers always clear
            // one flag when setting the other, so only one branch advances per frame.
            if (close == true)
            {

                // Rotate over opening time
                if (curAngle > 0)
                {
                    // Closing subtracts the same per-frame step and is held at 0, which ends the
                    // loop on the next frame.
                    curAngle = Mathf.Max(curAngle - angStep, 0); // This is a dangerous animation, goes faster with opening angle, but we want a slow timing
                                         // Change rotations
                    rotLeft = new Vector3(fromRotLeft[0], fromRotLeft[1] + curAngle * mirror, fromRotLeft[2]);
                    currentRotationLeft.eulerAngles = rotLeft;
                    leaf_left.transform.localRotation = currentRotationLeft;
                    rotRight = new Vector3(fromRotRight[0], fromRotRight[1] - curAngle * mirror, fromRotRight[2]);
                    currentRotationRight.eulerAngles = rotRight;
                    leaf_right.transform.localRotation = currentRotationRight;
                }
                else
                {
                    close = false;
                    curAngle = 0; // only needed in special cases (privation)
                }
            }

        }
    }
}
