/*
 * Lets a desktop user point at models with the main camera and open a linked document. While the
 * Rewired button "RADIALMENU" is held and RadialMenu is not set, a crosshair shows and the object
 * under the view ray has its materials replaced with SelectMat. Releasing the button clears the
 * highlights and opens a URL chosen by the hit object's name. oldHit carries the last hit object
 * from frame to frame, and with XR enabled both Start and Update return early, so no player is
 * fetched and nothing runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Player.Common;

/*
 * Selector for our VR tool. Note:
 * Controller used with a player id of 0 as the first controller.
 */

public class RENDABEXRaySelector : MonoBehaviour
{
    //Define our objects.
    Player player;

    LineRenderer lineRenderer;
    [SerializeField]
    Material SelectMat;

    [SerializeField]
    public Image crosshair;

    public GameObject RadialMenu
    {
        get;
        set;
    }

    // Use this for initialization
    void Start()
    {
        // Requires a LineRenderer on the same object, and its width is set even in XR mode.
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.endWidth = 0.02f;
        lineRenderer.startWidth = 0.02f;

        if (UnityEngine.XR.XRSettings.enabled)
        {
            return;
        }
        // Get the first PLAYER. Please see Rewired Documentation on input setup.
        player = ReInput.players.GetPlayer(0);
    }

    GameObject oldHit;

    // Update is called once per frame
    void Update()
    {
        if (UnityEngine.XR.XRSettings.enabled) {
            return;
        }

        if (player.GetButton("RADIALMENU") && RadialMenu == null)
        {
            lineRenderer.enabled = false;
            crosshair.enabled = true;
            lineRenderer.SetPosition(0, Camera.main.transform.position - Camera.main.transform.up * 0.2f + Camera.main.transform.right * 0.1f);
            // Used as a Raycast layer mask, 1 << 9 makes the ray hit only colliders on layer 9.
            int ignoreLayer = 1 << 9;

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, ignoreLayer))
            {
                lineRenderer.SetPosition(1, hit.point);
                // Highlights are rebuilt only when the hit object changes: every HighlightHelper
                // under tagged models is reset, and then a hit object that has its own
                // HighlightHelper gets SelectMat in every material slot.
                if (hit.collider.gameObject != oldHit)
                {
                    GameObject[] rendabexModels = GameObject.FindGameObjectsWithTag("RENDABEXModel");
                    foreach (GameObject m in rendabexModels) {
                        foreach (HighlightHelper mat in m.GetComponentsInChildren<HighlightHelper>()) {
                            mat.ResetColor();
                        }
                    }
                    if (hit.collider.gameObject.GetComponent<HighlightHelper>() != null) {
                        Renderer rend = hit.collider.gameObject.GetComponent<Renderer>();
                        Material[] mats = new Material[rend.materials.Length];
                        for (int i=0;i< rend.materials.Length; i++) {
                            mats[i] = SelectMat;
                        }
                        rend.materials = mats;
                    }
                }
                oldHit = hit.collider.gameObject;
            }
            else {
                // On a miss, only the helpers under the last hit object's parent are reset, and
                // the end of the ray is placed 1000 units ahead of the camera.
                if (oldHit != null) {
                    // Unhighlight
                    HighlightHelper[] mats = oldHit.transform.parent.GetComponentsInChildren<HighlightHelper>();
                    foreach (HighlightHelper m in mats) {
                        m.ResetColor();
                    }
                }
                oldHit = null;
                lineRenderer.SetPosition(1, Camera.main.transform.position + Camera.main.transform.forward * 1000);
            }
        }
        else
        {
            lineRenderer.enabled = false;
            crosshair.enabled = false;
        }

        // object selection
        if (player.GetButtonUp("RADIALMENU") && RadialMenu == null)
        {
            // Runs on the frame the button is released and clears all highlights before the
            // selection ray is cast again.
            GameObject[] rendabexModels = GameObject.FindGameObjectsWithTag("RENDABEXModel");
            foreach (GameObject m in rendabexModels)
            {
                foreach (HighlightHelper mat in m.GetComponentsInChildren<HighlightHelper>())
                {
                    mat.ResetColor();
                }
            }

            int ignoreLayer = 1 << 9;

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, ignoreLayer))
            {
                // The link's host is the network manager's address when one exists, and this fixed
                // fallback host otherwise.
                string rendabexServer = "meetingserver.example";
                if (RENDABEXNetworkManager.RENDABEXSingelton != null)
                {
                    rendabexServer = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
                }

                string pdfname = "series_08_en.pdf";
                string pdfpath = "https://" + rendabexServer + "/pdf/" + pdfname;

                // Three object names map to their own fixed links, and every other hit object
                // opens the default document on the host.
                switch (hit.collider.gameObject.name)
                {
                    case "OBJ_111058":
                        pdfpath = "https://machine-vendor-a.example/fr/produits/machines-outils/serie-08";
                        break;
                    case "OBJ_110026":
                        pdfpath = "https://youtu.be/FBQsAIkpG54";
                        break;
                    case "OBJ_104346":
                        pdfpath = "https://machine-vendor-b.example/fr-fr/machine/model-s191v/169";
                        break;
                    default:
                        break;
                }
                Application.OpenURL(pdfpath);
            }
        }
    }
}
