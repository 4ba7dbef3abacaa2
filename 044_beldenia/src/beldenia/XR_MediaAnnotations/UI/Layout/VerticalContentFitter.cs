/*
 * Each frame, in edit mode as well, copies the height of the assigned content RectTransform onto
 * this object's RectTransform while keeping its own width, so the container follows its content;
 * with no content rect assigned it does nothing.
 */
using UnityEngine;

namespace beldenia.XR_MediaAnnotations.UI.Layout
{
	[ExecuteInEditMode]
    public class VerticalContentFitter : MonoBehaviour
    {
        private RectTransform thisRect;
        [SerializeField] private RectTransform contentRect;

        private void Awake()
        {
            thisRect = GetComponent<RectTransform>();
        }

        private void Update()
        {
            if (contentRect)
            {
                var size = contentRect.sizeDelta;
                thisRect.sizeDelta = new Vector2(thisRect.sizeDelta.x, size.y);
            }
        }
    }
}
