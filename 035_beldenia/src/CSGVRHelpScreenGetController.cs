/*
 * Shows the controller picture on a VR help screen for a given HelpVRController value.
 * SetControllerLayout puts a different sprite on zielImage for single-image controllers. For the
 * two-image Vive case it clones zielImage into the same parent. For None it clears that parent's
 * children and puts an instance of the NoneText prefab there instead. Any enum value without its
 * own case falls through to the MixedReality sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSGVRHelpScreenGetController : MonoBehaviour
{
    [SerializeField]
    private Image zielImage;
    [SerializeField]
    private HorizontalLayoutGroup layoutGroup;

    #region Types
    [Header("Types")]
    [SerializeField]
    private Sprite OculusImage;
    [SerializeField]
    private Sprite MixedRealityImage;
    [SerializeField]
    private Sprite ViveImage1;
    [SerializeField]
    private Sprite ViveImage2;

    [SerializeField]
    private GameObject NoneText;
    #endregion

    public void SetControllerLayout(HelpVRController _helpVRController)
    {
        switch (_helpVRController)
        {
            case HelpVRController.Oculus:
                zielImage.sprite = OculusImage;
                break;
            case HelpVRController.MixedReality:
            default:
                zielImage.sprite = MixedRealityImage;
                break;
            case HelpVRController.Vive:
                // The clone is moved to the front of its siblings, so ViveImage2 comes before
                // ViveImage1 in the parent's child order.
                GameObject go = Instantiate(zielImage.gameObject, zielImage.transform.parent);
                go.transform.SetSiblingIndex(0);

                zielImage.sprite = ViveImage1;
                go.GetComponent<Image>().sprite = ViveImage2;
                break;

            case HelpVRController.None:

                // Every child of this parent is destroyed, zielImage's own object included; the
                // parent reference is kept so the NoneText instance can be placed there.
                Transform tempTransform = zielImage.transform.parent;

                foreach (Transform transform in zielImage.transform.parent.GetComponent<Transform>())
                {
                    Destroy(transform.gameObject);
                }

                Instantiate(NoneText, tempTransform);

                break;
        }
    }
}
