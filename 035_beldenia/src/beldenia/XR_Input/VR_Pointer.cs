/*
 * Draws the pointer ray with a LineRenderer and places a gaze sprite where the ray hits, driven by
 * the OnGUIPointing event of the WorldSpaceInput on the same object. Awake caches the transforms
 * and subscribes, and OnDestroy unsubscribes. While pointing at something, the ray runs from start
 * to the hit point in the focus gradient with the sprite at the hit point. Otherwise the ray
 * extends defaultDistance along the object's forward axis in the off gradient and the sprite is
 * hidden.
 */
using UnityEngine;

namespace beldenia.XR_Input {

    [RequireComponent(typeof(WorldSpaceInput))]
    public class VR_Pointer : MonoBehaviour {

        [SerializeField]
        private float defaultDistance;

        [SerializeField]
        private LineRenderer lineRenderer = null;

        [SerializeField]
        private SpriteRenderer gazeSprite = null;
        private Transform gazeTransform = null;

        [SerializeField]
        private Gradient rayOffColor = null;

        [SerializeField]
        private Gradient rayFocusColor = null;

        private WorldSpaceInput worldSpaceInput = null;
        private Transform thisTransform = null;


        private void Awake () {
            thisTransform = transform;
            gazeTransform = gazeSprite.transform;

            worldSpaceInput = GetComponent<WorldSpaceInput>();
            worldSpaceInput.OnGUIPointing += updateRay;
        }

        private void OnDestroy () {
            worldSpaceInput.OnGUIPointing -= updateRay;
        }

        private void updateRay (bool _on, Vector3 _start, Vector3 _end) {

            gazeSprite.gameObject.SetActive(_on);

            Vector3[] points;
            if (_on) {
                // The line is drawn as four points: start, one third, two thirds and end of the
                // segment.
                points = new Vector3[] { _start, Vector3.Lerp(_start, _end, 0.33f), Vector3.Lerp(_start, _end, 0.66f), _end };

                lineRenderer.colorGradient = rayFocusColor;

                // The rotation points the sprite's forward axis from the hit point back toward the
                // ray origin, so it faces the pointer.
                Quaternion rotation = Quaternion.LookRotation(_start - _end);
                gazeTransform.SetPositionAndRotation(_end, rotation);

            } else {
                // The end point passed in is ignored when nothing is hit and is replaced by a
                // fixed-length ray along this object's forward axis.
                _end = _start + thisTransform.forward * defaultDistance;
                points = new Vector3[] { _start, Vector3.Lerp(_start, _end, 0.33f), Vector3.Lerp(_start, _end, 0.66f), _end };

                lineRenderer.colorGradient = rayOffColor;
            }
            lineRenderer.SetPositions(points);
        }
    }
}
