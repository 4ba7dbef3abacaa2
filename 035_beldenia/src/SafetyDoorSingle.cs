/*
 * Sizes and places the parts of a single-leaf safety door prefab from the public dimensions, then
 * swings the leaf open and shut when tagged colliders enter or leave a trigger. Start fills the
 * shared private dimensions, then calls Leaf, Frame and UpperInlay in that order; UpperInlay reads
 * leafHeight, which only Leaf sets, so it must run after Leaf. Every part is looked up by child
 * name under doorPrefab and rescaled and moved in local space. OnTriggerEnter and OnTriggerExit
 * only set the open and close flags, and Update turns the leaf step by step toward the matching
 * angle.
 */
using UnityEngine;

public class SafetyDoorSingle : MonoBehaviour
{
    /// <summary>
    /// Sign applied to every z offset inside the leaf, so 1 and -1 give mirror-image layouts; -1
    /// also switches Leaf to a different leafTransZ formula.
    /// </summary>
    public int mirror = 1;
    public float height = 2.4f; 
    public float doorHeight = 1.9f;
    public float width = 1.0f;
    public int postHingeFlag = 1;   //  1 = present, 0 = not present
    public int postLatchFlag = 1;   //  1 = present, 0 = not present
    public int gridSym = 1;         //  symmetrical grid inlays

    // Loaded Objects
    public GameObject doorPrefab;       // = none;

    //materials
    public Material frameMaterial;  // = none;
    public Material leafMaterial;   // = none;

    //Internal dimensions
    private float frameSize;     //  Size (width) of frame profiles
    /// <summary>
    /// Set in Frame to height plus frameSize (2.46 with the defaults) and used to size the upper
    /// posts.
    /// </summary>
    private float frameHeigth;
    private float frameWidth;
    private float leafHeight;
    private float leafWidth;
    private float leafFrameSize; //  Size (width) of leaf frame profiles
    private float leafTransZ;    //  Leaf z-position
    private float hingeSize;     //  hinge dimensions
    private float plateThickness;  //  plate dimensions of upper post and latch
    private float floorDistance; //  distance of first hinge and latch from floor
    /// <summary>
    /// Makes the leaf narrower than the opening and pulls the latch inward by the same amount.
    /// </summary>
    private float doorProtrusion = 0.05f; // 5cm door protrusion on latch side

    /// <summary>
    /// Set to 1 by Start only when the space above the door is tall enough; while it stays at 0,
    /// UpperInlay hides the whole inlay.
    /// </summary>
    private int upperInlayFlag;  //   1: yes, 0: no

    /// <summary>
    /// open and close are kept mutually exclusive by the trigger handlers; Update clears each one
    /// once its target angle is reached.
    /// </summary>
    private bool open;
    private bool close;
    public float openAngle = 90f;
    public float angStep = 7f;  // angle step per frame
    /// <summary>
    /// Stays null when doorPrefab has no "leaf" child, and Update then does no animation.
    /// </summary>
    private Transform leaf;

    public bool doAnimation = true;
    /// <summary>
    /// Receives a fresh euler rotation each animation step, so its starting value is never used.
    /// </summary>
    private Quaternion currentRotation;
    private Vector3 rot;    
    /// <summary>
    /// Pose of the leaf in Start; every animation step is measured from it, so repeated opening and
    /// closing never adds up rotation error.
    /// </summary>
    private Vector3 fromRot;  
    private float rotAngle;
    private float startAngle;
    private float endAngle;
    /// <summary>
    /// Degrees the leaf is currently opened past fromRot, kept between 0 and openAngle.
    /// </summary>
    private float curAngle;

    // Start is called before the first frame update
    void Start()
    {

        
        
        // Both flags start cleared, so the door stays at its prefab pose until a trigger fires.
        open = false;
        close = false;

        //Internal dimensions
        frameSize      =  0.06f;    //  Size (width) of frame profiles
        // With the default width of 1.0 this gives 1.06, the outer span of the frame including
        // both half profiles.
        frameWidth     =  width + frameSize;
        leafFrameSize  =  0.03f;  //  Size (width) of leaf frame profiles
        hingeSize      =  0.025f;   //  hinge dimensions
        floorDistance  =  0.185f;  //  distance of first hinge and latch from floor
        // With the defaults, 1.0 - 0.05 - 0.06 = 0.89.
        leafWidth      =  width - doorProtrusion - frameSize; // value decreases with larger doorProtrusion


        // dimensions for flexibility:
        if ((height - doorHeight) > 4 * frameSize) {
            upperInlayFlag = 1;
        }


//    ##########   Leaf 1  ##########     //
    
        leaf = doorPrefab.transform.Find("leaf");
        if (leaf != null)
        {
            // Leaf must run first because it fixes leafHeight, which UpperInlay later uses for its
            // y position.
            Leaf(leaf);
            fromRot = leaf.transform.localRotation.eulerAngles;
            startAngle = fromRot[1];
            curAngle = 0;
            rotAngle = openAngle;
            // Opening angle and start yaw are read only once, here at Start.
            endAngle = fromRot[1] + rotAngle;
        }

//    ##########   Frame   ##########     //

        Transform frame = doorPrefab.transform.Find("frame");
        if (frame != null)
        {
            Frame(frame);
        }

// ##########   Upper Inlay   ##########   //

        Transform upperInlay = doorPrefab.transform.Find("upper_inlay");
        UpperInlay(upperInlay);


// ##########   Box Collider   ##########   //

        BoxCollider boxCollider = doorPrefab.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
           // With width 1.0 the box is 2.5 x 2.4 x 1.5, centred at z = 1.0, which matches the
           // +width z shift that Frame and UpperInlay give their parts.
           boxCollider.size = new Vector3(width * 2.5f, height, width + width/2);
           boxCollider.center = new Vector3(0f, height / 2, width);
        }

    }   // end of start

    /// <summary>
    /// Lays out the leaf frame, latch, hinges and glazing inlay from doorHeight, leafWidth and the
    /// fixed profile sizes, and sets leafHeight for later use.
    /// </summary>
    void Leaf(Transform leaf)
    {
        // With the defaults, 1.9 - 0.185 = 1.715; the leaf starts at floorDistance, so its top
        // ends at doorHeight.
        leafHeight  =  doorHeight - floorDistance;
        // Defaults give (1.06 + 0.025) / 2 = 0.5425; with mirror -1 the formula below gives 0.4575
        // + 1.0 = 1.4575, moving the hinge side across the opening.
        leafTransZ  =  (frameWidth + hingeSize) / 2;
        if (mirror == -1) {
            leafTransZ  =  (leafWidth +hingeSize) / 2 + frameWidth - frameSize;
        }

        leaf.localPosition = new Vector3(0, floorDistance, leafTransZ);

        // latch frame
        Transform latchFrame = leaf.transform.Find("leaf_frame_latch");
        latchFrame.localScale = new Vector3(leafFrameSize, leafHeight, leafFrameSize);
        // The latch profile centre is offset by hingeSize like every other part; with the defaults
        // it sits at 0.89 - 0.015 + 0.025 = 0.9 times mirror.
        latchFrame.localPosition =  new Vector3(0f, leafHeight / 2, (leafWidth - leafFrameSize / 2 + hingeSize) * mirror);

        // hinge frame
        Transform hingeFrame = leaf.transform.Find("leaf_frame_hinge");
        hingeFrame.localScale = new Vector3(leafFrameSize, leafHeight, leafFrameSize);
        hingeFrame.localPosition =  new Vector3(0f, leafHeight / 2, hingeSize * mirror);

        // lower frame
        Transform lowerFrame = leaf.transform.Find("leaf_frame_lower");
        lowerFrame.localScale = new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        lowerFrame.localPosition =  new Vector3(0f, leafFrameSize / 2, (leafWidth / 2 + hingeSize) * mirror);

        // upper frame
        Transform upperFrame = leaf.transform.Find("leaf_frame_upper");
        upperFrame.localScale = new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        // Defaults give y = 1.715 - 0.015 = 1.7, so the top profile sits flush with the top of the
        // leaf.
        upperFrame.localPosition =  new Vector3(0f, leafHeight - leafFrameSize / 2, (leafWidth / 2 + hingeSize) * mirror);

        // latch
        Transform latch = leaf.transform.Find("latch");
        // Defaults give z = 0.89 - 0.015 - 0.05 = 0.825 times mirror, inset from the latch profile
        // by doorProtrusion.
        latch.transform.localPosition = new Vector3(0f, leafHeight / 2, (leafWidth - leafFrameSize/2 - doorProtrusion) * mirror);

        // hinge 
        Component hinge = leaf.transform.Find("hinge");
        Transform hinge1 = hinge.transform.Find("hinge1");
        if(hinge1 != null) {
            // Hinges are optional here; the lower one sits floorDistance up the leaf, and hinge2
            // mirrors it at the same distance below the top (1.53 with the defaults).
            hinge1.localPosition = new Vector3(0f, floorDistance, 0);
        }

        Transform hinge2 = hinge.transform.Find("hinge2");
        if(hinge2 != null) {
            hinge2.localPosition = new Vector3(0f, leafHeight-floorDistance, 0);
        }


        // Without frameMaterial, every part keeps the material set in the prefab.
        if (frameMaterial != null)
        {
            // lower frame material
            if (lowerFrame.GetComponentInParent<MeshRenderer>() != null) {
                lowerFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // upper frame material
            if (upperFrame.GetComponentInParent<MeshRenderer>() != null) {
                upperFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // hinge frame material
            if (hingeFrame.GetComponentInParent<MeshRenderer>() != null) {
                hingeFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // latch frame material
            if (latchFrame.GetComponentInParent<MeshRenderer>() != null) {
                latchFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // latch material
            if (latch.GetComponentInParent<MeshRenderer>() != null) {
                latch.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }

        Transform inlay = leaf.transform.Find("inlay");
        // The 0.01 depth makes a thin panel; the defaults give 1.685 high and 0.875 wide, centred
        // at z = 0.475 times mirror.
        inlay.localScale = new Vector3(0.01f, leafHeight - leafFrameSize, leafWidth - leafFrameSize/2);
        inlay.localPosition =  new Vector3(0f, leafHeight / 2, (leafWidth / 2 + leafFrameSize) * mirror);
        if (leafMaterial != null) {
            inlay.GetComponent<MeshRenderer>().material = leafMaterial;
        }
    }


    /// <summary>
    /// Sizes the fixed panel between the top of the leaf and the upper frame, its four profiles,
    /// and the two holders that stick out past its sides.
    /// </summary>
    void UpperInlay(Transform upperInlay)
    {
        // Defaults give 2.4 - 1.9 - 0.06 = 0.44.
        float upperInlayHeight  =  height - doorHeight - frameSize;
        // This works out to doorHeight + leafFrameSize (1.93 with the defaults), and it depends on
        // leafHeight already being set by Leaf.
        float upperInlayTransY  =  floorDistance + leafHeight + leafFrameSize;

        // The z shift by width matches the one Frame applies, so panel and frame stay aligned.
        upperInlay.localPosition = new Vector3(upperInlay.localPosition[0], upperInlayTransY, upperInlay.localPosition[2]+width);

        // lower frame
        Transform lowerFrame = upperInlay.transform.Find("inlay_frame_lower");
        lowerFrame.localScale = new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        lowerFrame.localPosition =  new Vector3(0f, leafFrameSize / 2, 0f);

        // upper frame
        Transform upperFrame = upperInlay.transform.Find("inlay_frame_upper");
        upperFrame.localScale = new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        upperFrame.localPosition =  new Vector3(0f, upperInlayHeight, 0);

        // hinge frame
        Transform hingeFrame = upperInlay.transform.Find("inlay_frame_hinge");
        hingeFrame.localScale = new Vector3(leafFrameSize, upperInlayHeight, leafFrameSize);
        // The inlay's own parts are centred on z = 0 and do not use mirror; with the defaults the
        // side profiles land at -0.43 and +0.43.
        hingeFrame.localPosition =  new Vector3(0, upperInlayHeight / 2, - leafWidth / 2 + leafFrameSize / 2);

        // latch frame
        Transform latchFrame = upperInlay.transform.Find("inlay_frame_latch");
        latchFrame.localScale = new Vector3(leafFrameSize, upperInlayHeight, leafFrameSize);
        latchFrame.localPosition =  new Vector3(0, upperInlayHeight / 2, leafWidth / 2 - leafFrameSize / 2);

        // hinge holder
        Transform hingeHolder = upperInlay.transform.Find("holder_hinge");
        // With the defaults the holders sit at -0.46 and +0.46, with their upper parts 0.4 up,
        // 0.04 below the inlay top.
        hingeHolder.localPosition =  new Vector3(0, 0, - leafWidth/2 - 0.015f); // 1.5 cm protrusion
        Transform hinge2 = hingeHolder.transform.Find("holder2");
        hinge2.localPosition =  new Vector3(0, upperInlayHeight - 0.04f, 0);

        // latch holder
        Transform latchHolder = upperInlay.transform.Find("holder_latch");
        latchHolder.localPosition =  new Vector3(0, 0, leafWidth/2 + 0.015f); // 1.5 cm protrusion
        Transform hinge3 = latchHolder.transform.Find("holder2");
        hinge3.localPosition =  new Vector3(0, upperInlayHeight - 0.04f, 0);


        
        if (frameMaterial != null)
        {
            // lower frame material
            if (lowerFrame.GetComponentInParent<MeshRenderer>() != null) {
                lowerFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // upper frame material
            if (upperFrame.GetComponentInParent<MeshRenderer>() != null) {
                upperFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // hinge frame material
            if (hingeFrame.GetComponentInParent<MeshRenderer>() != null) {
                hingeFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // latch frame material
            if (latchFrame.GetComponentInParent<MeshRenderer>() != null) {
                latchFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // hinge material
            if (hingeHolder.GetComponentInParent<MeshRenderer>() != null) {
                latchFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

            // latch material
            if (latchHolder.GetComponentInParent<MeshRenderer>() != null) {
                latchFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }

        }
        
        Transform inlay = upperInlay.transform.Find("inlay");
        inlay.localScale = new Vector3(0.01f, upperInlayHeight, leafWidth);
        inlay.localPosition =  new Vector3(0f, upperInlayHeight / 2, 0);

        // Sizing still runs above, so a hidden inlay already has valid dimensions.
        if (upperInlayFlag != 1) { // 1:yes, 0:no
            upperInlay.gameObject.SetActive(false);
        }

        if (leafMaterial != null) {
            inlay.GetComponent<MeshRenderer>().material = leafMaterial;
        }
    }

    /// <summary>
    /// Places the two posts and the top rail; the upper post lengths come from the plate and lower
    /// post heights already set on the prefab.
    /// </summary>
    void Frame(Transform frame)
    {
        frameHeigth  =  height + frameSize;

        // Moves the frame by width along z from its prefab position, the same offset as the
        // collider centre.
        frame.localPosition = new Vector3(frame.localPosition[0], frame.localPosition[1], frame.localPosition[2]+width);


        if (postHingeFlag == 1) {
            Transform postHinge = frame.transform.Find("post_hinge");
            // Defaults give z = -(1.06 - 0.06) / 2 = -0.5, with the latch post at +0.5, so the
            // 0.06 profiles reach out to 0.53, half of frameWidth.
            postHinge.localPosition = new Vector3(0, 0, -(frameWidth - frameSize)/2);
            Transform plate = postHinge.transform.Find("plate");
            float plateHeigth = plate.localScale[1];
            Transform postLower = postHinge.transform.Find("post_lower");
            float postLowerHeight = postLower.localScale[1];
            Transform postUpper = postHinge.transform.Find("post_upper");
            // This always puts the top of the post at height + 2 * frameSize. For example, with a
            // 0.01 plate and a 0.2 lower post it is 2.46 - 0.01 - 0.2 + 0.06 = 2.31 long, centred
            // at 1.365, and reaches 2.52.
            float postUpperHeight = frameHeigth - plateHeigth - postLowerHeight + frameSize;
            postUpper.localScale = new Vector3(frameSize, postUpperHeight, frameSize);
            postUpper.localPosition = new Vector3(0, postUpperHeight / 2 + plateHeigth + postLowerHeight, 0);           

                if (frameMaterial != null)
                {
                    if (postHinge.GetComponentInParent<MeshRenderer>() != null) {
                        plate.GetComponent<MeshRenderer>().material = frameMaterial;
                    }
                    postLower.GetComponent<MeshRenderer>().material = frameMaterial;
                    postUpper.GetComponent<MeshRenderer>().material = frameMaterial;
                }
        }
        
        
        // The same layout as the hinge post, mirrored to +z.
        if (postLatchFlag == 1 ) {
            Transform postLatch = frame.transform.Find("post_latch");
            postLatch.localPosition = new Vector3(0f, 0f, (frameWidth - frameSize)/2);
            Transform plate2 = postLatch.transform.Find("plate");
            float plateHeigth2 = plate2.localScale[1];
            Transform postLower2 = postLatch.transform.Find("post_lower");
            float postLowerHeight2 = postLower2.localScale[1];
            Transform postUpper2 = postLatch.transform.Find("post_upper");
            float postUpperHeight2 = frameHeigth - plateHeigth2 - postLowerHeight2 + frameSize;
            postUpper2.localScale = new Vector3(frameSize, postUpperHeight2, frameSize);
            postUpper2.localPosition = new Vector3(0, postUpperHeight2 / 2 + plateHeigth2 + postLowerHeight2, 0);

            if (frameMaterial != null)
            {
                if (postLatch.GetComponentInParent<MeshRenderer>() != null) {
                    plate2.GetComponent<MeshRenderer>().material = frameMaterial;
                }
                postLower2.GetComponent<MeshRenderer>().material = frameMaterial;
                postUpper2.GetComponent<MeshRenderer>().material = frameMaterial;
            }

        }

        Transform upperFrame = frame.transform.Find("upper_frame");
        if (upperFrame != null)
        {
            upperFrame.localScale = new Vector3(frameSize, frameSize, frameWidth);
            // Defaults give y = 2.43, so the rail fills 2.4 to 2.46 and spans frameWidth, resting
            // between the posts.
            upperFrame.localPosition = new Vector3(0f, height + frameSize/2, 0f);

            if (frameMaterial != null)
            {
                if (upperFrame.GetComponentInParent<MeshRenderer>() != null) {
                    upperFrame.GetComponent<MeshRenderer>().material = frameMaterial;
                }
            }

        }
    }


    /// <summary>
    /// Player and AnimatedObject have the same effect; setting open also clears close, so a door
    /// that is closing turns back from the angle it has reached.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            open = true;
            close = false;
        }
        if (other.tag == "AnimatedObject") {
            open = true;
            close = false;
        }
    }

    /// <summary>
    /// Leaving starts closing from whatever curAngle the opening reached.
    /// </summary>
    void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            close = true;
            open = false;
        }
        if (other.tag == "AnimatedObject") {
            close = true;
            open = false;
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Each call moves the leaf by at most angStep degrees, so the swing speed depends on the
        // frame rate.
        if ((leaf != null) && (doAnimation == true))
        {
            // mirror is used here only for the sign of the rotation; the layout in Start has
            // already used the inspector value.
            mirror = -1; // is important for GUI import -> mirror has to be set before prefab is initialised which happends in awake, after that the global parameters will be set in Start(), otherwise mirror would not be correctly set
            if (open)
            {
                // Mathf.Min stops the last step at openAngle, so the leaf never swings past it.
                if (curAngle < openAngle)
                {
                    curAngle = Mathf.Min(curAngle + angStep, openAngle);
                    // With mirror forced to -1, the leaf yaw is fromRot.y + curAngle. With the
                    // default angStep of 7 and openAngle of 90, curAngle runs 7, 14, ..., 84, 90.
                    rot = new Vector3(fromRot[0], fromRot[1] - curAngle * mirror, fromRot[2]);
                    currentRotation.eulerAngles = rot;
                    leaf.transform.localRotation = currentRotation;
                }
                else
                {
                    // This runs one frame after the target is reached and stops further open
                    // processing.
                    open = false;
                    curAngle = openAngle;
                }
            }

            if (close)
            {
                // Because curAngle is shared with the open branch, a close that starts partway
                // through opening steps down from the current angle with no jump.
                if (curAngle > 0)
                {
                    // From 90 the values run 83, ..., 6, 0, so the leaf ends at its start pose.
                    curAngle = Mathf.Max(curAngle - angStep, 0);
                    rot = new Vector3(fromRot[0], fromRot[1] - curAngle * mirror, fromRot[2]);
                    currentRotation.eulerAngles = rot;
                    leaf.transform.localRotation = currentRotation;
                }
                else
                {
                    // curAngle is set to exactly 0 so the next opening starts from the closed
                    // pose.
                    close = false;
                    curAngle = 0;
                }
            }
        }
    }
    
}
