/*
 * Sizes and places a one-leaf sliding door built from named child objects of doorPrefab, then
 * slides the leaf sideways while a "Player" or "AnimatedObject" collider is inside the trigger and
 * back once it leaves. Start lays out the leaf and rail and then shows either a switchbox or a
 * grip, with mirror choosing which side the leaf slides towards. The trigger handlers set the open
 * or close flag and seed curTrans from the leaf's current offset, and Update moves the leaf by
 * curTrans until it reaches maxTrans.
 */
using UnityEngine;

public class DoorSlideSingle : MonoBehaviour
{
    /// <summary>
    /// Start finds children named leaf, rail and switchbox, and the leaf needs frame_left,
    /// frame_right, frame_upper and inlet; grip and switchbox are null-checked, leaf and the frame
    /// parts are not.
    /// </summary>
    public GameObject doorPrefab;
    public Material frameMaterial;
    public Material leafMaterial;
    public bool bElectric;

    public float width;
    public float height;
    public float doorThickness;
    public float widthAddRight;
    public float widthAddLeft;
    public float heightAdd;
    public float profileWidth;
    public float wallThick;
    public float switchboxWidth;
    public float switchboxHeight;
    public float switchHeight;
    /// <summary>
    /// 1 slides the leaf towards +X, -1 towards -X; rail, switchbox, grip and leaf positions are
    /// all multiplied by it.
    /// </summary>
    public int mirror = 1;

    bool open;
    bool close;
    Transform leaf;
    Transform grip;
    Transform switchbox;
    /// <summary>
    /// Slide distance, the full opening plus one profile, so the leaf clears the opening: width 1
    /// and profileWidth 0.05 give 1.05.
    /// </summary>
    float maxTrans;
    float curTrans;

    /// <summary>
    /// Read after Leaf, which sets the leaf's local X to 0.
    /// </summary>
    float leafPosX;
    public bool doAnimation = true;
    public float timeCount = 1.5f;


    void Start()
    {
        open = false;
        close = false;
        maxTrans = (width + profileWidth);

        leaf = doorPrefab.transform.Find("leaf");
        if (leaf != null)
        {
            Leaf(leaf);
            leafPosX = leaf.transform.localPosition[0];
        }

        Transform rail = doorPrefab.transform.Find("rail");
        if (rail != null)
        {
            Rail(rail);
        }
               
        grip = leaf.transform.Find("grip");
        switchbox = doorPrefab.transform.Find("switchbox");

        if (bElectric)
        {
            if (grip != null)
                grip.gameObject.SetActive(false);

            if (switchbox != null)
                Switchbox(switchbox);
        }
        else
        {
            if (switchbox != null)
                switchbox.gameObject.SetActive(false);

            if (grip != null)
                Grip(grip);
        }

        BoxCollider collider = doorPrefab.GetComponent<BoxCollider>();
        if (collider != null)
        {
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


    void Leaf(Transform leaf)
    {
        //LocalPosition
        leaf.transform.localPosition = new Vector3(0.0f, 0.0f, -wallThick);

        Transform left = leaf.transform.Find("frame_left");
        left.localScale = new Vector3(profileWidth, height + profileWidth, doorThickness);
        // Side frames stand at ±(width + profileWidth) / 2, just outside the width-wide inlet;
        // width 1 and profileWidth 0.05 give ±0.525.
        left.localPosition = new Vector3(-(width + profileWidth) / 2.0f, (height + profileWidth) / 2.0f, 0.0f);

        Transform right = leaf.transform.Find("frame_right");
        right.localScale = new Vector3(profileWidth, height + profileWidth, doorThickness);
        right.localPosition = new Vector3((width + profileWidth) / 2.0f, (height + profileWidth) / 2.0f, 0.0f);

        Transform upper = leaf.transform.Find("frame_upper");
        upper.localScale = new Vector3(width, profileWidth, doorThickness);
        upper.localPosition = new Vector3(0.0f, height + (profileWidth / 2.0f), 0.0f);

        Transform inlet = leaf.transform.Find("inlet");
        inlet.localScale = new Vector3(width, height, doorThickness);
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
        // Rail covers the opening, the space the leaf slides into, and the two extra lengths:
        // width 1 with 0.1 on each side gives 2.2.
        float railLength = (width * 2.0f) + widthAddRight + widthAddLeft;
        rail.transform.localScale = new Vector3(railLength, heightAdd - profileWidth, profileWidth);

        // Shifting the centre by width / 2 towards the slide side makes that example rail span
        // -0.6 to 1.6 for mirror 1.
        float railPosX = (width / 2.0f) * mirror;
        float railPosXY = height + profileWidth + (heightAdd - profileWidth) / 2.0f;
        rail.transform.localPosition = new Vector3(railPosX, railPosXY, -(wallThick - (profileWidth / 2.0f)));

        if (frameMaterial != null)
        {
            if (rail.GetComponentInParent<MeshRenderer>() != null)
                rail.GetComponent<MeshRenderer>().material = frameMaterial;
        }
    }

    void Switchbox(Transform switchbox)
    {
        switchbox.transform.localScale = new Vector3(switchboxWidth, switchboxHeight, 0.008f);

        // Placed one width away on the side opposite the slide direction, e.g. -1 for width 1 and
        // mirror 1.
        float sboxPosX = -width * mirror;
        float sboxPosZ = -wallThick;
        switchbox.transform.localPosition = new Vector3(sboxPosX, switchHeight, sboxPosZ);
    }

    void Grip(Transform grip)
    {
        // With width 1 and mirror 1 the grip sits at -0.4, 0.1 inside the leaf edge opposite the
        // slide direction.
        float gripPosX = -((width / 2.0f) - 0.1f) * mirror;
        float gripPosZ = -doorThickness / 2.0f;
        grip.transform.localPosition = new Vector3(gripPosX, 1.0f, gripPosZ);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            // Multiplying by mirror turns the position into a positive opened distance on either
            // side, so reopening continues from the current spot.
            curTrans = leaf.transform.localPosition[0] * mirror - leafPosX;
            open = true;
            close = false;
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            // Remaining distance to close, measured the same mirrored way as in OnTriggerEnter.
            curTrans = maxTrans - (leaf.transform.localPosition[0] * mirror - leafPosX);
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
                curTrans += Time.deltaTime * timeCount;
                if (curTrans < maxTrans)
                {
                    // Offset is applied along the mirrored direction; at mirror -1 and curTrans
                    // 0.5 the leaf is at -0.5.
                    leaf.transform.localPosition = new Vector3((leafPosX + curTrans) * mirror, leaf.transform.localPosition[1], leaf.transform.localPosition[2]);
                }
                else
                {
                    // Overshoot is clamped by snapping to the fully open position and ending the
                    // run.
                    open = false;
                    curTrans = 0.0f;
                    leaf.transform.localPosition = new Vector3((leafPosX + maxTrans) * mirror, leaf.transform.localPosition[1], leaf.transform.localPosition[2]);
                }

                if (grip != null)
                {
                    // The grip is turned to 90 * mirror degrees on every opening frame and stays
                    // turned until a closing run completes.
                    Vector3 newRot = new Vector3(0, 0, 90 * mirror);
                    Quaternion quaternion = grip.transform.localRotation;
                    quaternion.eulerAngles = newRot;
                    grip.transform.localRotation = quaternion;
                }
            }


            if (close)
            {
                // OnTriggerExit sets curTrans from the leaf's position, so a reversal mid-travel
                // continues from where the leaf is.
                curTrans += Time.deltaTime * timeCount;
                if (curTrans < maxTrans)
                {
                    // Counts down from fully open: curTrans 0 leaves the leaf at maxTrans,
                    // curTrans equal to maxTrans brings it back to leafPosX.
                    leaf.transform.localPosition = new Vector3((leafPosX + maxTrans - curTrans) * mirror, leaf.transform.localPosition[1], leaf.transform.localPosition[2]);
                }
                else
                {
                    close = false;
                    curTrans = 0.0f;
                    leaf.transform.localPosition = new Vector3(leafPosX, leaf.transform.localPosition[1], leaf.transform.localPosition[2]);

                    if (grip != null)
                    {
                        Vector3 newRot = new Vector3(0, 0, 0);
                        Quaternion quaternion = grip.transform.localRotation;
                        quaternion.eulerAngles = newRot;
                        grip.transform.localRotation = quaternion;
                    }
                }
            }
        }
    }
}
