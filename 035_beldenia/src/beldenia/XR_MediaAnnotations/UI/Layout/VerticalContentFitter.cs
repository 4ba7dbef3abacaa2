/*
 * Each frame, in the editor too, copies an assigned content rect's height onto this object's rect,
 * keeping this rect's width.
 */
using UnityEngine;

namespace beldenia.XR_MediaAnnotations.UI.Layout
{
    [ExecuteInEditMode]
    public class VerticalContentFitter : MonoBehaviour
    {
        private RectTransform thisRect;
        
        [SerializeField]
        private RectTransform contentRect;

        private void Awake()
        {
            thisRect = GetComponent<RectTransform>();
        }

        private void Update()
        {
            // With no content rect assigned, the height is left unchanged.
            if (contentRect)
            {
                Vector2 _contentSize = contentRect.sizeDelta;
                thisRect.sizeDelta = new Vector2(thisRect.sizeDelta.x, _contentSize.y);
            }
        }
    }
}
