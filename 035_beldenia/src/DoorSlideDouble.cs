/*
 * Sizes and places a two-leaf sliding door built from named child objects of doorPrefab, then
 * slides the leaves apart while a "Player" or "AnimatedObject" collider is inside the trigger and
 * back together once it leaves. Start runs Leaf, Rail and then either Switchbox or Grip on the
 * found children, and records each leaf's closed X position. The trigger handlers set the open or
 * close flag and seed curTrans from where the right leaf currently is. Update advances curTrans
 * each frame and moves both leaves by the same amount in opposite directions until maxTrans is
 * reached.
 */
using UnityEngine;

public class DoorSlideDouble : MonoBehaviour
{
    /// <summary>
    /// Start finds children by name: leaf_right, leaf_left, rail, switchbox_right and
    /// switchbox_left, and each leaf needs grip, frame_left, frame_right, frame_upper and inlet;
    /// grips, switchboxes and frame parts are used without null checks.
    /// </summary>
    public GameObject doorPrefab;
    public Material frameMaterial;
    public Material leafMaterial;
    /// <summary>
    /// When true the switchboxes are shown and the grips hidden; when false the reverse.
    /// </summary>
    public bool bElectric;

    /// <summary>
    /// Full clear opening; each leaf's inlet is width / 2 wide.
    /// </summary>
    public float width;
    public float height;
    public float doorThickness;
    public float widthAdd;
    public float heightAdd;
    public float profileWidth;
    public float wallThick;
    public float switchboxWidth;
    public float switchboxHeight;
    public float switchHeight;
    public int mirror = 1;

    /// <summary>
    /// The trigger handlers set at most one of these two at a time, and Update clears the active
    /// one when travel ends.
    /// </summary>
    bool open;
    bool close;
    Transform leafRight;
    Transform leafLeft;
    Transform gripRight;
    Transform gripLeft;
    Transform switchboxRight;
    Transform switchboxLeft;
    /// <summary>
    /// Distance each leaf slides, width / 2 + profileWidth; with width 2 and profileWidth 0.05 this
    /// is 1.05.
    /// </summary>
    float maxTrans;
    /// <summary>
    /// Distance travelled in the current open or close run; Update resets it to 0 at the end of
    /// travel.
    /// </summary>
    float curTrans;

    /// <summary>
    /// Closed X positions, read in Start after Leaf has placed the leaves; all movement is an
    /// offset from these.
    /// </summary>
    float leafRightPosX;
    float leafLeftPosX;
    public bool doAnimation = true;
    /// <summary>
    /// Slide speed in units per second; with maxTrans 1.05 and 1.5, a full run takes 0.7 s.
    /// </summary>
    public float timeCount = 1.5f;


    void Start()
    {
        open = false;
        close = false;
        maxTrans = (width / 2.0f) + profileWidth;

        leafRight = doorPrefab.transform.Find("leaf_right");
        if (leafRight != null)
        {
            Leaf(leafRight, 1);
            // Read after Leaf so it holds the laid-out closed position, e.g. 0.55 for width 2 and
            // profileWidth 0.05.
            leafRightPosX = leafRight.transform.localPosition[0];
        }
        leafLeft = doorPrefab.transform.Find("leaf_left");
        if (leafLeft != null)
        {
            Leaf(leafLeft, -1);
            leafLeftPosX = leafLeft.transform.localPosition[0];
        }

        Transform rail = doorPrefab.transform.Find("rail");
        if (rail != null)
        {
            Rail(rail);
        }

        // Used without null checks, so leaf_right and leaf_left must exist for Start to finish.
        gripRight = leafRight.transform.Find("grip");
        gripLeft = leafLeft.transform.Find("grip");
        switchboxRight = doorPrefab.transform.Find("switchbox_right");
        switchboxLeft = doorPrefab.transform.Find("switchbox_left");

        if (bElectric)
        {
            gripRight.gameObject.SetActive(false);
            gripLeft.gameObject.SetActive(false);

            Switchbox(switchboxRight, 1);
            Switchbox(switchboxLeft, -1);
        }
        else
        {
            switchboxRight.gameObject.SetActive(false);
            switchboxLeft.gameObject.SetActive(false);

            Grip(gripRight, 1);
            Grip(gripLeft, -1);
        }

        BoxCollider collider = doorPrefab.GetComponent<BoxCollider>();
        if (collider != null)
        {
            // The trigger is twice the opening wide, 5 units deep and centred at half height, so
            // it fires before anything reaches the leaves.
            collider.size = new Vector3(width * 2.0f, height, 5.0f);
            collider.center = new Vector3(0.0f, height / 2.0f, 0.0f);
        }


        //Mirror for one side DoorSlide: 
        if (mirror == -1)
        {
            Vector3 newRot = doorPrefab.transform.localEulerAngles;
            newRot[0] += 180;
            Quaternion quaternion = doorPrefab.transform.localRotation;
            quaternion.eulerAngles = newRot;
        }
    }


    void Leaf(Transform leaf, int iLeafMirror)
    {
        //LocalPosition
        leaf.transform.localPosition = new Vector3(((width / 4.0f) + profileWidth) * iLeafMirror, 0.0f, -wallThick);

        Transform left = leaf.transform.Find("frame_left");
        left.localScale = new Vector3(profileWidth, height + profileWidth, doorThickness);
        // Side frames stand at ±(width / 2 + profileWidth) / 2 from the leaf centre, -0.525 here,
        // just outside the width / 2 inlet, and are profileWidth taller so they reach the upper
        // frame's top.
        left.localPosition = new Vector3(-(width / 2.0f + profileWidth) / 2.0f, (height + profileWidth) / 2.0f, 0.0f);

        Transform right = leaf.transform.Find("frame_right");
        right.localScale = new Vector3(profileWidth, height + profileWidth, doorThickness);
        right.localPosition = new Vector3((width / 2.0f + profileWidth) / 2.0f, (height + profileWidth) / 2.0f, 0.0f);

        Transform upper = leaf.transform.Find("frame_upper");
        upper.localScale = new Vector3(width / 2.0f, profileWidth, doorThickness);
        // The upper frame lies on top of the inlet, centred half a profile above height.
        upper.localPosition = new Vector3(0.0f, height + (profileWidth / 2.0f), 0.0f);

        Transform inlet = leaf.transform.Find("inlet");
        inlet.localScale = new Vector3(width / 2.0f, height, doorThickness);
        inlet.localPosition = new Vector3(0.0f, height / 2.0f, 0.0f);

        if (frameMaterial != null)
        {
            if (left.GetComponentInParent<MeshRenderer>() != null)
                left.GetComponent<MeshRenderer>().material = frameMaterial;
            if (right.GetComponentInParent<MeshRenderer>() != null)
                right.GetComponent<MeshRenderer>().material = frameMaterial;
            if (upper.GetComponentInParent<MeshRenderer>() != null)
                upper.GetComponent<MeshRenderer>().material = frameMaterial;
        }

        if (leafMaterial != null)
        {
            if (inlet.GetComponentInParent<MeshRenderer>() != null)
                inlet.GetComponent<MeshRenderer>().material = leafMaterial;
        }
    }

    
    void Rail(Transform rail)
    {
        // Rail runs across both leaf spans plus widthAdd on each side: width 2 and widthAdd 0.1
        // give 4.2.
        float railLength = (width * 2.0f) + (widthAdd * 2.0f);
        rail.transform.localScale = new Vector3(railLength, heightAdd - profileWidth, profileWidth);

        // Rail fills the band from the frame top (height + profileWidth) up to height + heightAdd;
        // with height 2.1, profileWidth 0.05 and heightAdd 0.25 its centre is 2.25 and it spans
        // 2.15 to 2.35.
        float railPosXY = height + profileWidth + (heightAdd - profileWidth) / 2.0f;
        rail.transform.localPosition = new Vector3(0.0f, railPosXY, -(wallThick - (profileWidth / 2.0f)));

        if (frameMaterial != null)
        {
            if (rail.GetComponentInParent<MeshRenderer>() != null)
                rail.GetComponent<MeshRenderer>().material = frameMaterial;
        }
    }

    void Switchbox(Transform switchbox, int iSwitchMirror)
    {
        switchbox.transform.localScale = new Vector3(switchboxWidth, switchboxHeight, 0.008f);

        // iSwitchMirror picks the side: width 2, widthAdd 0.1 and switchboxHeight 0.1 place the
        // boxes at ±2.2.
        float sboxPosX = (width + widthAdd + switchboxHeight) * iSwitchMirror;
        float sboxPosZ = -wallThick;
        switchbox.transform.localPosition = new Vector3(sboxPosX, switchHeight, sboxPosZ);
    }

    void Grip(Transform grip, int iGripMirror)
    {
        // Sign is opposite to the leaf's side, so with width 2 the right leaf's grip sits at -0.4
        // in leaf space, near the edge where the leaves meet.
        float gripPosX = -((width / 4.0f) - 0.1f) * iGripMirror;
        float gripPosZ = -doorThickness / 2.0f;
        grip.transform.localPosition = new Vector3(gripPosX, 1.0f, gripPosZ);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            // Distance the right leaf has already opened, so a new opening run continues from
            // there instead of jumping back to closed.
            curTrans = leafRight.transform.localPosition[0] - leafRightPosX;
            open = true;
            close = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            // Distance still to close, measured from the right leaf's current offset.
            curTrans = maxTrans - (leafRight.transform.localPosition[0] - leafRightPosX);
            close = true;
            open = false;
        }
    }

    void Update()
    {
        if(doAnimation)
        {
            if (open)
            {
                // curTrans is shared by opening and closing; the trigger handlers set it from the
                // leaf's position, so a reversal continues from where the leaves are.
                curTrans += Time.deltaTime * timeCount;
                // Both leaves move by the same curTrans in opposite directions, so they stay
                // symmetric about the centre.
                if (curTrans < maxTrans)
                {
                    leafRight.transform.localPosition = new Vector3(leafRightPosX + curTrans, leafRight.transform.localPosition[1], leafRight.transform.localPosition[2]);
                    leafLeft.transform.localPosition = new Vector3(leafLeftPosX - curTrans, leafLeft.transform.localPosition[1], leafLeft.transform.localPosition[2]);
                }
                else
                {
                    // Overshoot is clamped by snapping both leaves to exactly maxTrans from their
                    // closed positions.
                    open = false;
                    curTrans = 0.0f;
                    leafRight.transform.localPosition = new Vector3(leafRightPosX + maxTrans, leafRight.transform.localPosition[1], leafRight.transform.localPosition[2]);
                    leafLeft.transform.localPosition = new Vector3(leafLeftPosX - maxTrans, leafLeft.transform.localPosition[1], leafLeft.transform.localPosition[2]);
                }

                // Grips are turned to ±90 degrees on every opening frame and stay turned until a
                // closing run completes.
                Vector3 newRot = new Vector3(0, 0, 90);
                Quaternion quaternion = gripRight.transform.localRotation;
                quaternion.eulerAngles = newRot;
                gripRight.transform.localRotation = quaternion;

                newRot = new Vector3(0, 0, -90);
                quaternion = gripLeft.transform.localRotation;
                quaternion.eulerAngles = newRot;
                gripLeft.transform.localRotation = quaternion;
            }


            if (close)
            {
                curTrans += Time.deltaTime * timeCount;
                if (curTrans < maxTrans)
                {
                    // Position counts down from fully open: at curTrans 0 a leaf is at maxTrans,
                    // at maxTrans it is closed.
                    leafRight.transform.localPosition = new Vector3(leafRightPosX + maxTrans - curTrans, leafRight.transform.localPosition[1], leafRight.transform.localPosition[2]);
                    leafLeft.transform.localPosition = new Vector3(leafLeftPosX - maxTrans + curTrans, leafLeft.transform.localPosition[1], leafLeft.transform.localPosition[2]);

                }
                else
                {
                    close = false;
                    curTrans = 0.0f;
                    // Snaps both leaves back to their recorded closed X and returns the grips to 0
                    // degrees.
                    leafRight.transform.localPosition = new Vector3(leafRightPosX, leafRight.transform.localPosition[1], leafRight.transform.localPosition[2]);
                    leafLeft.transform.localPosition = new Vector3(leafLeftPosX, leafLeft.transform.localPosition[1], leafLeft.transform.localPosition[2]);

                    Vector3 newRot = new Vector3(0, 0, 0);
                    Quaternion quaternion = gripRight.transform.localRotation;
                    quaternion.eulerAngles = newRot;
                    gripRight.transform.localRotation = quaternion;

                    quaternion = gripLeft.transform.localRotation;
                    quaternion.eulerAngles = newRot;
                    gripLeft.transform.localRotation = quaternion;
                }
            }
        }
    }
}
