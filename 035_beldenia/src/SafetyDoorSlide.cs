/*
 * Builds a sliding safety door at startup by resizing and repositioning the named child transforms
 * of doorPrefab from the public dimensions, then lets it slide open and shut when tagged objects
 * enter or leave its trigger. Start runs Leaf, then Frame, then UpperInlay. Leaf must run first
 * because it sets leafHeight, which the railbar in Frame and the upper inlay both use. The trigger
 * handlers and Update share the leaf transform, leafPosZ, maxTrans, curTrans and the open/close
 * flags. The handlers seed curTrans from the leaf's current position, and Update moves the leaf
 * along local Z at timeCount units per second until the stroke of width is done.
 */
using UnityEngine;

/**
 * Schiebetür, warnende Tür
 */
public class SafetyDoorSlide : MonoBehaviour
{
    public GameObject doorPrefab;
    public Material frameMaterial, leafMaterial;

    /// <summary>
    /// Sign factor for the Z offsets of latch, hinge, handle, railbar and slide direction; -1 swaps
    /// the sides and slides the leaf toward +Z instead of toward 0.
    /// </summary>
    public int mirror = 1;
    public float height = 2.4f;
    public float doorHeight = 1.9f;
    public float width = 1f;
    /// <summary>
    /// Only the value 1 builds the matching side post; any other value leaves that post as the
    /// prefab has it.
    /// </summary>
    public int postHingeFlag = 1;
    public int postLatchFlag = 1;
    public int gridSym = 1;
    public bool doAnimation = true;

    private float frameSize;
    private float frameHeigth;
    private float frameWidth;
    private float leafHeight;
    private float leafWidth;
    private float leafFrameSize;
    private float plateThickness;
    private float floorDistance;
    private float doorProtrusion = 0.05f;
    /// <summary>
    /// Set to 1 in Start when the space above the door is more than four frame sizes; otherwise
    /// UpperInlay hides the upper inlay.
    /// </summary>
    private int upperInlayFlag;
    /// <summary>
    /// Slide speed in local units per second; with width 1 and 1.5, a full stroke takes about 0.67
    /// seconds.
    /// </summary>
    public float timeCount = 1.5f;
    private bool open;
    private bool close;
    private Transform leaf;
    /// <summary>
    /// leafPosZ is the closed Z of the leaf, maxTrans is the stroke length, and curTrans is the
    /// progress of the running stroke.
    /// </summary>
    private float maxTrans, curTrans, leafPosZ;
    // Start is called before the first frame update
    void Start()
    {
        open = false;
        close = false;
        frameSize = 0.06f;
        // With the defaults, frameWidth = 1 + 0.06 = 1.06 and leafWidth = 1 + 0.03 = 1.03.
        frameWidth = width + frameSize;
        leafFrameSize = 0.03f;
        floorDistance = 0.185f;
        leafWidth = width + leafFrameSize;
        maxTrans = width;
        curTrans = 0f;

        // Defaults: 2.4 - 1.9 = 0.5, which exceeds 4 * 0.06 = 0.24, so the upper inlay is shown.
        if (height - doorHeight > 4 * frameSize)
        {
            upperInlayFlag = 1;
        }
        // Find looks only at direct children of doorPrefab, so the child names must match the
        // prefab exactly.
        leaf = doorPrefab.transform.Find("leaf");
        if (leaf != null)
        {
            Leaf(leaf);
        }
        Transform frame = doorPrefab.transform.Find("frame");
        if (frame != null)
        {
            Frame(frame);
        }
        Transform upperInlay = doorPrefab.transform.Find("upper_inlay");
        // Runs after Leaf because its Y position and sizes depend on leafHeight.
        UpperInlay(upperInlay);

        // Collider anpassen
        BoxCollider block = doorPrefab.GetComponent<BoxCollider>();
        if (block != null)
        {
            // The box spans Z from 0 to 2 * width around center Z = width, so it contains the
            // leaf's travel for either sign of mirror; defaults give size (3, 2.4, 2) and center
            // (0, 1.2, 1).
            block.size = new Vector3(width * 3f, height, width * 2f);
            block.center = new Vector3(0, height / 2, width);
        }
    }

    private void Leaf(Transform leaf)
    {
        // The leaf starts floorDistance above the floor; defaults give 1.9 - 0.185 = 1.715.
        leafHeight = doorHeight - floorDistance;

        // The closed leaf sits at Z = width, and Frame and UpperInlay shift their parts by the
        // same width so everything lines up.
        leaf.localPosition = new Vector3(0f, floorDistance, width);
        leafPosZ = width;

        Transform latch = leaf.transform.Find("leaf_frame_latch");
        latch.localScale = new Vector3(leafFrameSize, leafHeight, leafFrameSize);
        // Latch and hinge stiles sit at plus and minus half the width, with the side chosen by
        // mirror.
        latch.localPosition = new Vector3(0f, leafHeight / 2f, width / 2f * mirror);

        Transform hinge = leaf.transform.Find("leaf_frame_hinge");
        hinge.localScale = new Vector3(leafFrameSize, leafHeight, leafFrameSize);
        hinge.localPosition = new Vector3(0f, leafHeight / 2f, -(width / 2) * mirror);

        Transform lower = leaf.transform.Find("leaf_frame_lower");
        lower.localScale =
            new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        lower.localPosition = new Vector3(0f, leafFrameSize / 2f, 0f);

        Transform upper = leaf.transform.Find("leaf_frame_upper");
        upper.localScale =
            new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        upper.localPosition = new Vector3(0f, leafHeight - leafFrameSize / 2f, 0f);

        Transform leafLatch = leaf.transform.Find("latch");
        // The handle is inset one frameSize from the latch stile; with defaults it sits at Z =
        // 0.44 * mirror.
        leafLatch.transform.localPosition = new Vector3(0, leafHeight / 2, (width / 2 - frameSize) * mirror);

        // Frame material
        if (frameMaterial != null)
        {
            // A material is assigned only when a MeshRenderer is found for that part.
            if (lower.GetComponentInParent<MeshRenderer>() != null)
            {
                lower.GetComponent<MeshRenderer>().material = frameMaterial;
            }
            if (upper.GetComponentInParent<MeshRenderer>() != null)
            {
                upper.GetComponent<MeshRenderer>().material = frameMaterial;
            }
            if (hinge.GetComponentInParent<MeshRenderer>() != null)
            {
                hinge.GetComponent<MeshRenderer>().material = frameMaterial;
            }
            if (latch.GetComponentInParent<MeshRenderer>() != null)
            {
                latch.GetComponent<MeshRenderer>().material = frameMaterial;
            }
            if (leafLatch.GetComponentInParent<MeshRenderer>() != null)
            {
                leafLatch.GetComponent<MeshRenderer>().material = frameMaterial;
            }

        }
        //Leaf material
        Transform inlay = leaf.transform.Find("inlay");
        // A 0.01-thick panel inside the leaf frame; defaults give height 1.715 - 0.03 = 1.685 and
        // width 1.03 - 0.015 = 1.015.
        inlay.localScale =
            new Vector3(0.01f, leafHeight - leafFrameSize, leafWidth - leafFrameSize / 2f);
        inlay.localPosition = new Vector3(0f, leafHeight / 2f, 0f);
        if (leafMaterial != null)
        {
            inlay.GetComponent<MeshRenderer>().material = leafMaterial;
        }
    }

    private void UpperInlay(Transform upperInlay)
    {
        // Height of the panel above the door; defaults give 2.4 - 1.9 - 0.06 = 0.44.
        float upperHeight = height - doorHeight - frameSize;

        // Starts just above the leaf's upper rail: 0.185 + 1.715 + 0.03 = 1.93 with defaults.
        float posY = floorDistance + leafHeight + leafFrameSize;
        upperInlay.localPosition =
            new Vector3(upperInlay.localPosition[0], posY, upperInlay.localPosition[2] + width);

        Transform lower = upperInlay.transform.Find("inlay_frame_lower");
        lower.localScale =
            new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        lower.localPosition = new Vector3(0f, leafFrameSize / 2f, 0f);

        Transform upper = upperInlay.transform.Find("inlay_frame_upper");
        upper.localScale =
            new Vector3(leafFrameSize, leafFrameSize, leafWidth);
        // Unlike the leaf, the upper rail's centre is placed at upperHeight, not half a rail below
        // it.
        upper.localPosition = new Vector3(0f, upperHeight, 0f);

        Transform hinge = upperInlay.transform.Find("inlay_frame_hinge");
        hinge.localScale =
            new Vector3(leafFrameSize, upperHeight, leafFrameSize);
        // Side stiles sit half a rail in from the edges of leafWidth, so they stay inside the
        // rails.
        hinge.localPosition =
            new Vector3(0f, upperHeight / 2f, -leafWidth / 2 + leafFrameSize / 2);

        Transform latch = upperInlay.transform.Find("inlay_frame_latch");
        latch.localScale =
            new Vector3(leafFrameSize, upperHeight, leafFrameSize);
        latch.localPosition =
            new Vector3(0f, upperHeight / 2f, leafWidth / 2 - leafFrameSize / 2);

		Transform holderHinge = upperInlay.transform.Find("holder_hinge");
		// The holders sit 0.015 outside each side edge of the panel.
		holderHinge.localPosition = new Vector3(0f, 0f, -leafWidth / 2 - 0.015f);
		// Each holder's child named holder2 is raised to 0.04 below upperHeight.
		holderHinge.transform.Find("holder2").localPosition = new Vector3(0f, upperHeight - 0.04f, 0f);

		Transform holderLatch = upperInlay.transform.Find("holder_latch");
		holderLatch.localPosition = new Vector3(0f, 0f, leafWidth / 2 + 0.015f);
		holderLatch.transform.Find("holder2").localPosition = new Vector3(0f, upperHeight - 0.04f, 0f);



		// Frame material
		if (frameMaterial != null)
        {
            if (lower.GetComponentInParent<MeshRenderer>() != null)
            {
                lower.GetComponent<MeshRenderer>().material = frameMaterial;
            }
            if (upper.GetComponentInParent<MeshRenderer>() != null)
            {
                upper.GetComponent<MeshRenderer>().material = frameMaterial;
            }
            if (hinge.GetComponentInParent<MeshRenderer>() != null)
            {
                hinge.GetComponent<MeshRenderer>().material = frameMaterial;
            }
            if (latch.GetComponentInParent<MeshRenderer>() != null)
            {
                latch.GetComponent<MeshRenderer>().material = frameMaterial;
            }
			if (holderHinge.GetComponentInParent<MeshRenderer>() != null)
			{
				latch.GetComponent<MeshRenderer>().material = frameMaterial;
			}
			if (holderLatch.GetComponentInParent<MeshRenderer>() != null)
			{
				latch.GetComponent<MeshRenderer>().material = frameMaterial;
			}
		}
        //Leaf material
        Transform inlay = upperInlay.transform.Find("inlay");
        inlay.localScale =
            new Vector3(0.01f, upperHeight, leafWidth);
        inlay.localPosition = new Vector3(0f, upperHeight / 2f, 0f);

        // Sizing runs before this check, so a hidden inlay still carries the computed layout.
        if(upperInlayFlag != 1)
        {
            upperInlay.gameObject.SetActive(false);
        }
        if (leafMaterial != null)
        {
            inlay.GetComponent<MeshRenderer>().material = leafMaterial;
        }
    }

    private void Frame(Transform frame)
    {
        // The post on each side is centred (frameWidth - frameSize) / 2 from the middle; defaults
        // give Z = 0.5 on either side.
        frameHeigth = height + frameSize;
        frame.localPosition = new Vector3(frame.localPosition[0], frame.localPosition[1], frame.localPosition[2]+width);

        if (postHingeFlag == 1)
        {
            Transform hingeSide = frame.transform.Find("post_hinge");
            hingeSide.localPosition = new Vector3(0f, 0f, -((frameWidth - frameSize) / 2));
            Transform plate = hingeSide.transform.Find("plate");
            // Plate and lower post heights come from the scales set in the prefab, so only the
            // upper post is resized.
            float plateThickness = plate.localScale[1];
            Transform postLower = hingeSide.transform.Find("post_lower");
            float postLowerThickness = postLower.localScale[1];
            Transform postUpper = hingeSide.transform.Find("post_upper");
            // The upper post fills the rest up to height + frameSize; defaults put its top at
            // 2.46, flush with the top of upper_frame.
            float postUpperHeight = height - plateThickness - postLowerThickness + frameSize;
            postUpper.localScale =
                new Vector3(frameSize, postUpperHeight, frameSize);
            postUpper.localPosition =
                new Vector3(0f, postUpperHeight / 2f + plateThickness + postLowerThickness, 0f);

            // Frame material
            if (frameMaterial != null)
            {
                if (hingeSide.GetComponentInParent<MeshRenderer>() != null)
                {
                    plate.GetComponent<MeshRenderer>().material = frameMaterial;
                }
                postLower.GetComponent<MeshRenderer>().material = frameMaterial;
                postUpper.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }

        if (postLatchFlag == 1)
        {
            Transform latchSide = frame.transform.Find("post_latch");
            latchSide.localPosition = new Vector3(0f, 0f, (frameWidth - frameSize) / 2);
            Transform plate = latchSide.transform.Find("plate");
            float plateThickness = plate.localScale[1];
            Transform postLower = latchSide.transform.Find("post_lower");
            float postLowerThickness = postLower.localScale[1];
            Transform postUpper = latchSide.transform.Find("post_upper");
            float postUpperHeight = height - plateThickness - postLowerThickness + frameSize;
            postUpper.localScale =
                new Vector3(frameSize, postUpperHeight, frameSize);
            postUpper.localPosition =
                new Vector3(0f, postUpperHeight / 2f + plateThickness + postLowerThickness, 0f);

            // Frame material
            if (frameMaterial != null)
            {
                if (latchSide.GetComponentInParent<MeshRenderer>() != null)
                {
                    plate.GetComponent<MeshRenderer>().material = frameMaterial;
                }
                postLower.GetComponent<MeshRenderer>().material = frameMaterial;
                postUpper.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }

        // Frame upper part
        Transform upperFrame = frame.transform.Find("upper_frame");
        if(upperFrame !=null)
            {
            upperFrame.localScale =
                        new Vector3(frameSize, frameSize, frameWidth);
            // Its centre is half a frameSize above height, so it spans from height to height +
            // frameSize.
            upperFrame.localPosition = new Vector3(0f, height + frameSize/2, 0f);

            // Frame material
            if (frameMaterial != null && upperFrame.GetComponentInParent<MeshRenderer>() != null)
            {
                upperFrame.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }

        Transform railbar = frame.transform.Find("railbar");

        if (railbar != null)
        {
            // The rail is 2 * width + frameSize long (2.06 with defaults), covering the closed
            // leaf and its open position.
            railbar.localScale = new Vector3(leafFrameSize, leafFrameSize, 2 * width + frameSize);
            // It is offset half a width plus a rail thickness toward the opening side; defaults
            // give Z = -0.53 * mirror.
            float railbarPosZ = -(width / 2f + leafFrameSize) * mirror;
            // Y equals the top of the leaf's upper rail (1.93 with defaults), and X moves it in
            // front of the frame by 0.045.
            railbar.localPosition = new Vector3(frameSize / 2 + leafFrameSize / 2, leafHeight + leafFrameSize + floorDistance, railbarPosZ);

            // Frame material
            if (frameMaterial != null && railbar.GetComponentInParent<MeshRenderer>() != null)
            {
                railbar.GetComponent<MeshRenderer>().material = frameMaterial;
            }
        }
    }

    /// <summary>
    /// Reacts only to colliders tagged Player or AnimatedObject; other tags leave the door as it
    /// is.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            open = true;
            close = false;
            // curTrans becomes the distance already opened, so an interrupted close reverses from
            // where the leaf is; leaf at Z 0.6 with leafPosZ 1 and mirror 1 gives 0.4.
            curTrans = (leafPosZ - leaf.localPosition.z) * mirror;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" || other.tag == "AnimatedObject")
        {
            close = true;
            open = false;
            // curTrans becomes the distance already closed from the open end, so the closing
            // formula in Update starts at the current position; an opening of 0.4 gives 1 - 0.4 =
            // 0.6.
            curTrans = maxTrans - (leafPosZ - leaf.localPosition.z) * mirror;
        }
    }
    void Update()
    {
        if (doAnimation)
        {
            if (open)
            {
                // Progress grows by timeCount times the frame time, and the leaf is placed at
                // leafPosZ minus that progress in the mirror direction.
                curTrans = curTrans + Time.deltaTime * timeCount;
                if (curTrans < maxTrans)
                {

                    leaf.transform.localPosition = new Vector3(leaf.transform.localPosition[0], leaf.transform.localPosition[1], leafPosZ - curTrans * mirror);
                }
                else
                {
                    // When the stroke ends, the leaf snaps exactly to the end position. curTrans
                    // goes back to 0; the trigger handlers set it from the leaf position anew.
                    open = false;
                    curTrans = 0;
                    leaf.transform.localPosition = new Vector3(leaf.transform.localPosition[0], leaf.transform.localPosition[1], leafPosZ - maxTrans * mirror);
                }
            }
            else if (close)
            {
                curTrans = curTrans + Time.deltaTime * timeCount;
                if (curTrans < maxTrans)
                {
                    // Closing starts from the open position leafPosZ - maxTrans * mirror and adds
                    // progress back toward leafPosZ.
                    leaf.transform.localPosition = new Vector3(leaf.transform.localPosition[0], leaf.transform.localPosition[1], leafPosZ - maxTrans * mirror + curTrans * mirror);
                }
                else
                {
                    close = false;
                    curTrans = 0;
                    // Snaps to the closed position, and curTrans is reset as in the opening
                    // branch.
                    leaf.transform.localPosition = new Vector3(leaf.transform.localPosition[0], leaf.transform.localPosition[1], leafPosZ);
                }
            }
        }
    }
}
