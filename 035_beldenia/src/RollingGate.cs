/*
 * Builds and animates a roll-up gate on an instantiated prefab. Start sizes the gate and its frame
 * children from the public dimensions, which ReplaceWithPrefab assigns right after AddComponent
 * and so before Start runs, and it also fits the BoxCollider. Trigger enter and exit from objects
 * tagged Player or AnimatedObject set the open or close flag. Update then shrinks or regrows the
 * gate's visible height each frame while keeping its top edge fixed.
 */
using UnityEngine;
using RENDABEXDebug;

public class RollingGate : MonoBehaviour
{
    public GameObject gatePrefab;
    public float height = 2.0f;
    public float width = 2.0f;
    public float thickness = 0.03f;
    public float wheelDiameter = 0.15f;
    /// <summary>
    /// Rate of change of the open height in local units per second, so at 2 a gate of height 2
    /// opens in about one second.
    /// </summary>
    public float timeCount = 2f;
    public float wallThickness = 0f;
    public bool doAnimation = true;
    public Material doorMaterial;

    private float gateHeight;
    private float gateWidth;
    private float frameHeigth;
    private float frameDepth;
    /// <summary>
    /// The two flags are kept exclusive, since each trigger handler sets one and clears the other.
    /// Both start false, so the gate stays still until the first contact.
    /// </summary>
    private bool open, close;
    /// <summary>
    /// Current visible gate height: equal to height when closed, and 0.001 once fully open.
    /// </summary>
    private float gateOpenHeight;
 
    Transform gate, rollingGate;
    Material material;
    Vector2 texScale;

    // Use this for initialization
    	void Start()
	{
        open = false;
        close = false;
        // Update relies on rollingGate and material from Gate(), so animation needs a
        // gate/rolling_gate child in the prefab.
        gate = gatePrefab.transform.Find("gate");
        if (gate != null)
        {
            rollingGate = gate.transform.Find("rolling_gate");
            if (rollingGate != null)
            {
                Gate();
            }
        }

        Transform frame_mesh = gatePrefab.transform.Find("frame");

        if (frame_mesh != null)
        {
            Frame(frame_mesh);
        }
        BoxCollider collider = gatePrefab.GetComponent<BoxCollider>();
        if (collider != null)
        {
            // The trigger volume is 1.5 × width across, height tall and 2 × width deep, rising
            // from the ground. E.g. width 2 and height 2.5 give 3 by 2.5 by 4, centred at y 1.25.
            collider.size = new Vector3((width + width/2), height, width*2);
            collider.center = new Vector3(0, height / 2, 0);
        }
    }
    void Gate()
    {
        gateHeight = height;
        gateWidth = width;
        gateOpenHeight = height;
        // The gate cube is centred at half height so it spans 0 to height. texScale keeps the
        // authored X tiling for Update.
        rollingGate.localPosition = new Vector3(0, height / 2, 0);
        rollingGate.localScale = new Vector3(width,height, thickness);

        material = rollingGate.GetComponent<Renderer>().material;
        texScale = material.mainTextureScale;
    }
    void Frame(Transform frame)
    {
        frameHeigth = height;
        frameDepth = 0.1f;
        float radius = wheelDiameter + thickness;
        // The posts sit just outside the opening: width 2 and depth 0.1 give hw 1.05, so the posts
        // are centred at ±1.051 with inner faces at ±1.001.
        float hw = (width + frameDepth) / 2;

        Transform frame_left = frame.transform.Find("frame_left");
        if (frame_left != null)
        {
            frame_left.localScale = new Vector3(frameDepth, frameHeigth, frameDepth);
            frame_left.localPosition = new Vector3( hw+0.001f, frameHeigth / 2, 0);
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
            frame_right.localScale = new Vector3(frameDepth, frameHeigth, frameDepth);
            frame_right.localPosition = new Vector3(-hw-0.001f, frameHeigth / 2, 0);
            if (doorMaterial != null)
            {
                if (frame_right.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_right.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }
        Transform frame_box = frame.transform.Find("shutter_box");
        if (frame_box != null)
        {
            // The box matches the posts' outer span and has a square cross-section of side
            // wheelDiameter + thickness. It sits above the opening and is set back by half its
            // depth.
            frame_box.localScale = new Vector3(width + 2f*frameDepth, radius, radius);
            frame_box.localPosition = new Vector3(0, height + wheelDiameter/2, -radius/2);
            if (doorMaterial != null)
            {
                if (frame_box.GetComponentInParent<MeshRenderer>() != null)
                {
                    frame_box.GetComponent<MeshRenderer>().material = doorMaterial;
                }
            }
        }
    }
    private void OnTriggerEnter(Collider other)
    {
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
            open = false;
            close = true;
        }
    }

    // Update is called once per frame
    void Update ()
	{
        if (doAnimation)
        {
            if (open)
            {
                if (gateOpenHeight > 0)
                {
                    // The top edge stays fixed at height because y = height - h/2, e.g. height 2
                    // and h 0.5 give y 1.75, spanning 1.5 to 2. A height below 0 is clamped to
                    // 0.001, so the scale never reaches zero or goes negative.
                    gateOpenHeight = gateOpenHeight - Time.deltaTime * timeCount;
                    if (gateOpenHeight < 0)
                    {
                        gateOpenHeight = 1f / 1000;
                    }
                    Vector3 size = rollingGate.localScale;
                    rollingGate.transform.localScale = new Vector3(size[0], gateOpenHeight, size[2]);
 
                    float _y = height - gateOpenHeight / 2;
                    rollingGate.transform.localPosition = new Vector3(0, _y, 0);

                    // The texture's Y tiling follows the visible height, so the pattern keeps its
                    // density as the gate shrinks.
                    material.mainTextureScale = new Vector2(texScale[0], gateOpenHeight);
                }
            }
            else if (close)
            {
                // Regrows at the same rate until the open height is no longer below height.
                if (gateOpenHeight < height)
                {
                    gateOpenHeight = gateOpenHeight + Time.deltaTime * timeCount;
                    Vector3 size = rollingGate.localScale;
                    rollingGate.transform.localScale = new Vector3(size[0], gateOpenHeight, size[2]);
                    float _y = height - gateOpenHeight / 2;
                    rollingGate.transform.localPosition = new Vector3(0, _y, 0);

                    material.mainTextureScale = new Vector2(texScale[0], gateOpenHeight);
                }
            }
        }
	}
}
