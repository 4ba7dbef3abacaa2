/*
 * Fills a VR help panel with the button layout prefabs for one controller family. A caller picks
 * the family and calls SetControllerLayout. The method filters the serialized ButtonsLayouts
 * entries by controller and hand and instantiates the matching prefabs under one or two placement
 * objects. It also sets the top padding of their VerticalLayoutGroup and swaps in the matching
 * controller sprite. For None, everything around zielImage is replaced by the NoneText prefab.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

namespace RENDABEX.i4MEETING.VR.Common
{
    public enum HelpVRController
    {
        Oculus = 0,
        MixedReality = 1,
        Vive = 2,
        None = 3
    }

    public class CSGVRHelpScreenGetController : MonoBehaviour
    {
        [SerializeField] Image zielImage;
        [SerializeField] HorizontalLayoutGroup layoutGroup;
        [Header("Types")]
        [SerializeField] Sprite OculusImage;
        [SerializeField] Sprite MixedRealityImage;
        [SerializeField] Sprite ViveImage1;
        [SerializeField] Sprite ViveImage2;
        [SerializeField] GameObject NoneText;

        [Header("ButtonsLayouts")]
        [SerializeField] GameObject CollectionPlacement;
        [SerializeField] Image CollectionImage;
        [Tooltip("Only used on the WidePrefab(when multiple controller are beeing used)")][SerializeField] GameObject CollectionPlacementRight;
        [SerializeField] Image CollectionImageRight;
        [SerializeField] ButtonLayout[] ButtonsLayouts;

        /// <summary>
        /// Each call only adds instances and clears nothing except in the None case, so repeated
        /// calls can stack layouts in the columns.
        /// </summary>
        public void SetControllerLayout(HelpVRController _helpVRController, XRNode deviceType = XRNode.Head)
        {
            switch (_helpVRController)
            {
                case HelpVRController.Oculus:
                    // Every Oculus entry is placed, whatever its hand, into the single
                    // CollectionPlacement column.
                    foreach (ButtonLayout bl in ButtonsLayouts)
                    {
                        if(bl.controller == HelpVRController.Oculus)
                            Instantiate(bl.layout, CollectionPlacement.transform);
                    }
                    CollectionPlacement.GetComponent<VerticalLayoutGroup>().padding.top = 100;
                    zielImage.sprite = OculusImage;
                    break;

                case HelpVRController.Vive:
                    CollectionPlacement.GetComponent<VerticalLayoutGroup>().padding.top = 150;
                    CollectionPlacementRight.GetComponent<VerticalLayoutGroup>().padding.top = 150;
                    foreach (ButtonLayout bl in ButtonsLayouts)
                    {
                        if (bl.controller == HelpVRController.Vive)
                        {
                            // Right-hand layouts go into CollectionPlacement and left-hand ones
                            // into CollectionPlacementRight.
                            if (bl.deviceType == XRNode.RightHand)
                            {
                                Instantiate(bl.layout, CollectionPlacement.transform);
                                CollectionImage.sprite = ViveImage1;
                            }

                            // The childCount check admits only one left-hand layout into the right
                            // column, even when several Vive left-hand entries exist; right-hand
                            // entries have no such limit.
                            if (bl.deviceType == XRNode.LeftHand && CollectionPlacementRight.transform.childCount == 0)
                            {
                                Instantiate(bl.layout, CollectionPlacementRight.transform);
                                CollectionImageRight.sprite = ViveImage2;
                            }
                        }
                    }
                    break;

                // MixedReality has no case of its own and lands here, as does any value not
                // listed; it uses the same two-column placement as Vive but one sprite for both
                // columns.
                default:
                    CollectionPlacement.GetComponent<VerticalLayoutGroup>().padding.top = 150;
                    CollectionPlacementRight.GetComponent<VerticalLayoutGroup>().padding.top = 150;
                    foreach (ButtonLayout bl in ButtonsLayouts)
                    {
                        if (bl.controller == HelpVRController.MixedReality)
                        {
                            if (bl.deviceType == XRNode.RightHand)
                            {
                                Instantiate(bl.layout, CollectionPlacement.transform);
                                CollectionImage.sprite = MixedRealityImage;
                            }

                            if (bl.deviceType == XRNode.LeftHand && CollectionPlacementRight.transform.childCount == 0)
                            {
                                Instantiate(bl.layout, CollectionPlacementRight.transform);
                                CollectionImageRight.sprite = MixedRealityImage;
                            }
                        }
                    }
                    break;

                // Destroy is deferred to the end of the frame, so the old children, zielImage
                // included, still exist when NoneText is added beside them.
                case HelpVRController.None:
                    var parent = zielImage.transform.parent;
                    // Enumerating a Transform walks its direct children, so zielImage and every
                    // sibling of it are removed.
                    foreach (Transform TC in zielImage.transform.parent.GetComponent<Transform>())
                        Destroy(TC.gameObject);

                    Instantiate(NoneText, parent);
                    break;
            }
        }

        /// <summary>
        /// Serializable so the ButtonsLayouts array can be filled in the Inspector; each entry ties
        /// one prefab to a controller family and a hand.
        /// </summary>
        [System.Serializable]
        struct ButtonLayout
        {
            public HelpVRController controller;
            public XRNode deviceType;
            public GameObject layout;
        }
    }
}
