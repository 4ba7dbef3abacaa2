/*
 * Draws the pointer's ray and gaze marker from WorldSpaceInput's OnGUIPointing event. When the ray
 * reaches UI, the line runs to the hit point with the focus gradient and the marker sits at that
 * point. Otherwise the line runs defaultDistance along this object's forward with the off
 * gradient, and the marker is hidden. The handler is added in Awake and removed in OnDestroy.
 */
using UnityEngine;

namespace beldenia.XR_Input
{
    /// <summary>
    /// Guarantees the WorldSpaceInput that Awake fetches.
    /// </summary>
    [RequireComponent(typeof(WorldSpaceInput))]
    public class VR_Pointer : MonoBehaviour
    {
        [SerializeField]
        private float defaultDistance;
        [SerializeField]
        private LineRenderer lineRenderer;
        [SerializeField]
        private SpriteRenderer gazeSprite;
        private Transform gazeTransform;

        [SerializeField]
        private Gradient rayOffColor;
        [SerializeField]
        private Gradient rayFocusColor;

        private WorldSpaceInput worldSpaceInput;
        private Transform thisTransform;

        private void Awake()
        {
            thisTransform = transform;
            gazeTransform = gazeSprite.transform;
            worldSpaceInput = GetComponent<WorldSpaceInput>();
            worldSpaceInput.OnGUIPointing += updateRay;
        }

        private void OnDestroy()
        {
            worldSpaceInput.OnGUIPointing -= updateRay;
        }

        private void updateRay(bool _on, Vector3 _start, Vector3 _end)
        {
            gazeSprite.gameObject.SetActive(_on);

            Vector3[] _pos = null;
            if (_on)
            {
                // Four points at the start, roughly one third, roughly two thirds and the end of
                // the segment.
                _pos = new Vector3[]{_start,
                                    Vector3.Lerp(_start , _end, 0.33f),
                                    Vector3.Lerp(_start , _end, 0.66f) ,
                                    _end
                                    };

                lineRenderer.colorGradient = rayFocusColor;

                // The rotation faces from the hit point back toward the ray start, so the marker's
                // forward points at the pointer.
                Quaternion _rot = Quaternion.LookRotation(_start - _end);
                gazeTransform.SetPositionAndRotation(_end, _rot);
            }
            else
            {
                _end = _start + (thisTransform.forward * defaultDistance);
                _pos = new Vector3[]{_start,
                                    Vector3.Lerp(_start , _end, 0.33f),
                                    Vector3.Lerp(_start , _end, 0.66f) ,
                                    _end
                                    };

                lineRenderer.colorGradient = rayOffColor;
            }

            lineRenderer.SetPositions(_pos);
        }
    }
}
