using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerUI
{
    /// <summary>
    /// Sits on the preview prefab of the info window: points its preview camera at the object
    /// set in FocusObject, so that the object is drawn into the window.
    /// </summary>
    public class PreviewCameraManager : MonoBehaviour
    {
        #region Inspector

        /// <summary>
        /// The camera that draws the preview; the prefab's own camera when left empty.
        /// </summary>
        [SerializeField]
        private Camera previewCamera;

        /// <summary>
        /// Distance of the camera from the object's centre, in object sizes.
        /// </summary>
        [SerializeField]
        private float distanceFactor = 2f;

        #endregion

        private GameObject focusObject;

        /// <summary>
        /// The object to show; setting it points the preview camera at it.
        /// </summary>
        public GameObject FocusObject
        {
            get { return focusObject; }
            set
            {
                focusObject = value;
                FocusCamera();
            }
        }

        #region Camera

        private void FocusCamera()
        {
            if (previewCamera == null)
            {
                previewCamera = GetComponentInChildren<Camera>();
            }

            if (previewCamera == null || focusObject == null)
            {
                Debug.Log("PreviewCameraManager: no camera or no object to focus");
                return;
            }

            // The object's size comes from its renderers; an object without renderers is a point.
            Bounds bounds = new Bounds(focusObject.transform.position, Vector3.zero);
            foreach (Renderer renderer in focusObject.GetComponentsInChildren<Renderer>())
            {
                bounds.Encapsulate(renderer.bounds);
            }

            float size = Mathf.Max(bounds.extents.magnitude, 0.1f);
            previewCamera.transform.position = bounds.center - focusObject.transform.forward * size * distanceFactor;
            previewCamera.transform.LookAt(bounds.center);
        }

        #endregion
    }
}
