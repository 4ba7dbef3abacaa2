/*
 * Builds and animates a revolving door from a prefab whose children are named center, roof, drum
 * and wings. Start sizes the center post and roof from height, diameter, roofThick and frameThick,
 * fills the drum with two copies of a loaded drum part, and creates iWings wing instances from a
 * DoorRevWing prefab, each sized through its named frame and glass children and turned by an equal
 * share of 360 degrees. The wings are parented under the wings child, so Update rotates only that
 * transform, and only while a Player or AnimatedObject collider is inside this object's trigger.
 * Sizes are applied once in Start.
 */
using System.IO;
using UnityEngine;


public class DoorRevolving : MonoBehaviour
{
    //door size
    public float height = 2.2f;
    public float diameter = 2.5f;
    /// <summary>
    /// Must be at least 1, since Start divides 360 by it.
    /// </summary>
    public int iWings = 3;
    public float frameThick = 0.05f;
    public float frameWidth = 0.12f;

    public GameObject doorPrefab;
    /// <summary>
    /// 0 puts the glas material on each wing's pane; any other value leaves the prefab's pane
    /// material.
    /// </summary>
    public int doorTransparency = 1;
    public int drumTransparency = 0;        //if 0 use glass material
    public Material doorMaterial;

    //
    public float wallThick = 0.24f;
    float glasThick;
    public float roofThick = 0.1f;
    //
    float angleWings;
    /// <summary>
    /// Degrees added per frame while rotating, so speed follows the frame rate: 0.3 at 60 frames
    /// per second is 18 degrees per second.
    /// </summary>
    public float angStep = 0.3f;
    float rotAngle;
    public bool doAnimation = true;
    Quaternion currentRotation;
    /// <summary>
    /// Starting Euler angles of the center child, used as base yaw for the wings and for the
    /// rotation in Update; zero when there is no center.
    /// </summary>
    Vector3 fromRot;
    Vector3 rot;
    /// <summary>
    /// Accumulated rotation; it is not reset on trigger exit, so the wings resume from where they
    /// stopped.
    /// </summary>
    float curAngle;
    float doorProtrusion = 0.01f;
    /// <summary>
    /// diameter plus frameThick, set in Start: 2.5 + 0.05 = 2.55 by default.
    /// </summary>
    float outerDia;

    Transform center;
    Transform roof;
    Transform doorWings;

    bool doRotation;

    void Start()
    {
        //initilize stuff
        doRotation = false;
        doorWings = null;
        outerDia = diameter + frameThick;
        // Integer division: 3 wings give 120 degrees, but 7 wings give 51 rather than 51.43.
        angleWings = 360 / iWings;
        fromRot = new Vector3(0, 0, 0);
        Vector3 currentPos = doorPrefab.transform.localPosition;
        // Raises the door prefab by half its height, 1.1 for the default 2.2, relative to its
        // current local position.
        doorPrefab.transform.localPosition = new Vector3(currentPos[0], currentPos[1] + height/2, currentPos[2]);
        //center part
        center = doorPrefab.transform.Find("center");
        if (center != null)
        {
            fromRot = center.transform.localRotation.eulerAngles;
            curAngle = 0;
            DoorCenter(center);
        }

        roof = doorPrefab.transform.Find("roof");
        if (roof != null)
        {
            DoorRoof(roof);
        }
        Transform drum = doorPrefab.transform.Find("drum");
        if (drum != null)
        {
            DrumPrefabs(drum);
        }

        //wings
        doorWings = doorPrefab.transform.Find("wings");
        Wings();
    }

    void DoorCenter(Transform center) {
        // Both the post's scale and its height equal half the door height less half the roof: 2.2
        // / 2 - 0.1 / 2 = 1.05 with the defaults.
        float cH = height / 2 - roofThick / 2;                           //height is same as height of wings
        center.localScale = new Vector3(frameThick, cH, frameThick);
        center.localPosition = new Vector3(0, cH, 0);

        if (doorMaterial != null)
        {
            if (center.GetComponentInParent<MeshRenderer>() != null)
            {
                center.GetComponent<MeshRenderer>().material = doorMaterial;
            }
        }
    }

    void DoorRoof(Transform roof) {

        // With the defaults the roof sits at y = 2.2 - 0.05 = 2.15 and is scaled to (2.5, 0.05,
        // 2.55); its depth relies on Start having set outerDia first.
        float rH = height - roofThick/2;

        roof.localScale = new Vector3(diameter, roofThick / 2, outerDia);
        roof.localPosition = new Vector3(0, rH, 0);

        if (doorMaterial != null) {
            if (roof.GetComponentInParent<MeshRenderer>() != null)
            {
                roof.GetComponent<MeshRenderer>().material = doorMaterial;
            }
        }
    }

    /// <summary>
    /// Puts two instances of Doors/DRUMPART under the drum child, each scaled to diameter, diameter
    /// and the wall height height - roofThick (2.1 by default), with the second turned half a turn.
    /// The material is glas when drumTransparency is 0 and it loads, otherwise doorMaterial,
    /// otherwise the part's own.
    /// </summary>
    void DrumPrefabs(Transform drum) {
        GameObject prefab = RENDABEXResources.GetGameObjectFromResources(Path.Combine("Doors", "DRUMPART"));
        Material drumMaterial = null;
        if (drumTransparency == 0)                                      //if transparency is defined
        {
            drumMaterial = RENDABEXResources.GetMaterialFromResources("glas");
        }
        for (int i = 1; i <= 2; i++) {
            GameObject d = Object.Instantiate(prefab, drum);
            d.transform.localScale = new Vector3(diameter, diameter, height - roofThick);
            d.transform.localPosition = new Vector3(0, 0, 0);
            d.name = "drum" + i.ToString();
            if (i == 2) {   //rotate second half of drum +180 degree
                // Rotate takes Euler degrees in world space; the first two values passed are
                // quaternion components between -1 and 1, so the turn is mostly the 180 degrees
                // about the world z axis.
                d.transform.Rotate(d.transform.localRotation[0], d.transform.localRotation[1], d.transform.localRotation[2] + 180, Space.World);

            }
            if (d.GetComponentInChildren<MeshRenderer>() != null)
            {
                if (drumMaterial != null)
                {
                    //set glass material
                    d.GetComponentInChildren<MeshRenderer>().material = drumMaterial;
                }
                else if (doorMaterial != null) {
                    d.GetComponentInChildren<MeshRenderer>().material = doorMaterial;
                }
            }
        }
    }

    void Drums(Transform drum) {
        //draw drum with 0.25*0.25m glas pieces
        GameObject drum1, drumPart, glass;
        Material drumMaterial = null;
        float f = (angleWings / 180 * Mathf.PI * outerDia / 2) / 0.25f; //180 is half the drum -> 90° PI is for length
        if (drumTransparency == 0)                                      //if transparency is defined
        {
            drumMaterial = RENDABEXResources.GetMaterialFromResources("glas");
        }

        // Create two drums
        for (int i = 0; i < 2; i++){
            float rot = 180 * i;
            Quaternion rotation;
            rotation = new Quaternion();
            rotation.eulerAngles = new Vector3(0, rot + fromRot[1], 0);
            
            drum1 = new GameObject("drum" + i.ToString());
            drum1.transform.parent = drum;
            float prevRot = 0;
            for (int k = 1; k < f; k++) {                               //iterate through all drum parts -> draw small parts
                drumPart = new GameObject("drumpart" + k.ToString());
                drumPart.transform.parent = drum1.transform;
                glass = GameObject.CreatePrimitive(PrimitiveType.Cube);
                glass.name = "segment";
                glass.transform.parent = drumPart.transform;
                glass.transform.localScale = new Vector3(frameThick, height-roofThick, outerDia/10);
                glass.transform.localPosition = new Vector3(outerDia/2 - frameThick, (height - roofThick) / 2, 0);
                
                if (drumMaterial != null) {
                    //set glass material
                    if (glass.GetComponentInParent<MeshRenderer>() != null)
                    {
                        glass.GetComponent<MeshRenderer>().material = drumMaterial;
                    }
                }
                else if (doorMaterial != null) {
                    if (glass.GetComponentInParent<MeshRenderer>() != null)
                    {
                        glass.GetComponent<MeshRenderer>().material = doorMaterial;
                    }
                }
                
                drumPart.transform.localEulerAngles = new Vector3(0, prevRot , 0);
                prevRot += outerDia / 5 * 10;
            }
            drum1.transform.localRotation = rotation;
            drum1.transform.localPosition = new Vector3(0,0,0);

        }
        Quaternion rotation2;
        rotation2 = new Quaternion();
        rotation2.eulerAngles = new Vector3(0, -22.5f, 0);
        drum.localRotation = rotation2;
    }

    /// <summary>
    /// Wing length dL is half the diameter less two frame thicknesses and the protrusion: 1.25 -
    /// 0.1 - 0.01 = 1.14 by default. Wing height wH is 2.2 - 0.02 - 0.1 = 2.08. The prefab is
    /// looked up by its bare name first, then under Doors, and its children frame_lower,
    /// frame_upper, frame_inner, frame_outer and glas must exist.
    /// </summary>
    void Wings() {
        GameObject w;
        GameObject prefab = RENDABEXResources.GetGameObjectFromResources("DoorRevWing");
        if (prefab == null)
        {
            prefab = RENDABEXResources.GetGameObjectFromResources(Path.Combine("Doors", "DoorRevWing"));
        }
        float dL = diameter / 2 - frameThick*2 - doorProtrusion;
        float wH = height - 2 * doorProtrusion - roofThick;
        if (prefab != null) {    //prefab found
            for (int i = 1; i <= iWings; i++) {
                float rot = angleWings * i;
                // Created under the door prefab, then moved under the wings child so that the
                // single rotation in Update turns every wing together.
                w = Object.Instantiate(prefab, doorPrefab.transform);
                w.transform.parent = doorWings;

                //narrowings
                if (w != null) {    //wing found
                    //frame
                    Transform lower = w.transform.Find("frame_lower");
                    // Horizontal bars span the wing less one frame width, 1.14 - 0.12 = 1.02, and
                    // are centred at z = 0.06 + 0.57 = 0.63 from the axis.
                    lower.localScale = new Vector3(frameThick, frameWidth, dL - frameWidth);
                    lower.localPosition = new Vector3(0, -wH / 2 + frameWidth / 2 + doorProtrusion, frameWidth / 2 + dL / 2);

                    Transform upper = w.transform.Find("frame_upper");
                    upper.localScale = new Vector3(frameThick, frameWidth, dL - frameWidth);
                    upper.localPosition = new Vector3(0, wH / 2 - frameWidth / 2, frameWidth / 2 + dL / 2);

                    Transform inner = w.transform.Find("frame_inner");
                    inner.localScale = new Vector3(frameThick, wH - 2 * doorProtrusion, frameWidth);
                    inner.localPosition = new Vector3(0, doorProtrusion, frameWidth / 2);

                    Transform outer = w.transform.Find("frame_outer");
                    outer.localScale = new Vector3(frameThick, wH - 2 * doorProtrusion, frameWidth);
                    
                    outer.localPosition = new Vector3(0, doorProtrusion, dL);

                    if (doorMaterial != null)
                    {
                        //add Material to Wings
                        if (lower.GetComponentInParent<MeshRenderer>() != null)
                        {
                            lower.GetComponent<MeshRenderer>().material = doorMaterial;
                        }
                        if (upper.GetComponentInParent<MeshRenderer>() != null)
                        {
                            upper.GetComponent<MeshRenderer>().material = doorMaterial;
                        }
                        if (inner.GetComponentInParent<MeshRenderer>() != null)
                        {
                            inner.GetComponent<MeshRenderer>().material = doorMaterial;
                        }
                        if (outer.GetComponentInParent<MeshRenderer>() != null)
                        {
                            outer.GetComponent<MeshRenderer>().material = doorMaterial;
                        }
                    }

                    //glass
                    Transform glass = w.transform.Find("glas");
                    // The pane has the same 1.02 depth and is centred at 0.51 + 0.12 = 0.63,
                    // matching the bars; its height leaves one frame width at the top and bottom.
                    float win = dL - frameWidth;

                    glass.localScale = new Vector3(0.02f, wH - 2 * frameWidth, win);
                    glass.localPosition = new Vector3(0, 0, win / 2 + frameWidth);
                    if (doorTransparency == 0) {        //if transparency is defined
                        Material glassMaterial = RENDABEXResources.GetMaterialFromResources("glas");
                        if (glassMaterial != null)
                        {
                            //set glass material
                            if (glass.GetComponentInParent<MeshRenderer>() != null)
                            {
                                glass.GetComponent<MeshRenderer>().material = glassMaterial;
                            }
                        }
                    }
                }
                // Each wing sits at half the wall height, 1.05 by default, and is turned by i
                // times angleWings plus the center's yaw, so three wings land at 120, 240 and 360
                // degrees.
                w.transform.localPosition = new Vector3(0, (height - roofThick)/2, 0);

                Quaternion rotation;
                rotation = new Quaternion();
                rotation.eulerAngles = new Vector3(0, rot + fromRot[1], 0);
                w.transform.localRotation = rotation;

            }
        }
    }

    /// <summary>
    /// Unity calls this only if this object has a trigger collider and one of the two colliding
    /// objects has a Rigidbody.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        //if player enters trigger activate rotation
        if (other.tag == "Player" || other.tag == "AnimatedObject") {
            doRotation = true;
        }
    }
    private void OnTriggerExit(Collider other) {
        //if player exits trigger stop rotation
        if (other.tag == "Player" || other.tag == "AnimatedObject") {
            doRotation = false;
        }
    }

    void Update()
    {
        // currentRotation is only written through eulerAngles, so its starting value does not
        // matter; the new angle keeps fromRot's x and z and adds curAngle to its yaw.
        if (doRotation && doAnimation == true && doorWings != null) {
            //rotate wings
            curAngle = curAngle + angStep;
            rot = new Vector3(fromRot[0], fromRot[1] + curAngle, fromRot[2]);
            currentRotation.eulerAngles = rot;
            doorWings.transform.localRotation = currentRotation;
        }
    }
}
