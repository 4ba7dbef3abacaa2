// Stand-in for the game engine's UI layout components: layout groups, the aspect ratio fitter
// and the canvas scaler hold their settings. The engine's layout pass is not run; a layout
// group's own methods (the child list, SetChildAlongAxis) work when called, and the aspect
// ratio fitter sizes its rectangle as the engine's does.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        public TextAnchor childAlignment
        {
            get => m_ChildAlignment;
            set => m_ChildAlignment = value;
        }

        protected RectTransform rectTransform => transform as RectTransform;

        /// <summary>The active children with a RectTransform, as of the last CalculateLayoutInputHorizontal.</summary>
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                    m_RectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        /// <summary>Places a child along one axis: pos from the parent's left (or top) edge, with the given size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
                return;
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            Vector2 anchored = rect.anchoredPosition;
            anchored[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = anchored;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected bool m_ChildControlHeight = true;

        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }

        public override void CalculateLayoutInputVertical() { }

        public override void SetLayoutHorizontal() { }

        public override void SetLayoutVertical() { }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1f;

        public AspectMode aspectMode
        {
            get => m_AspectMode;
            set { m_AspectMode = value; UpdateRect(); }
        }

        /// <summary>Width over height.</summary>
        public float aspectRatio
        {
            get => m_AspectRatio;
            set { m_AspectRatio = value; UpdateRect(); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateRect();
        }

        /// <summary>Sets the controlled side from the other one and the ratio.</summary>
        private void UpdateRect()
        {
            var rt = transform as RectTransform;
            if (!IsActive() || rt == null || m_AspectRatio <= 0f)
                return;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    if (!(rt.parent is RectTransform p))
                        break;
                    Vector2 ps = p.rect.size;
                    Vector2 size = new Vector2(ps.x, ps.x / m_AspectRatio);
                    bool tooTall = size.y > ps.y;
                    if (m_AspectMode == AspectMode.FitInParent ? tooTall : !tooTall)
                        size = new Vector2(ps.y * m_AspectRatio, ps.y);
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = size - ps;
                    break;
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
    }

    /// <summary>
    /// Stand-in for the raycaster of a canvas. Nothing is drawn, so nothing is hit by itself:
    /// hitObjects lists the objects a test puts under the pointer; those that are active are
    /// reported, front-most first.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>Stand-in: the objects under the pointer, front-most first.</summary>
        public List<GameObject> hitObjects { get; } = new List<GameObject>();

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            int index = 0;
            foreach (GameObject go in hitObjects)
            {
                if (go == null || !go.activeInHierarchy)
                    continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = go,
                    module = this,
                    distance = 0f,
                    index = resultAppendList.Count,
                    depth = hitObjects.Count - index++,
                    sortingOrder = canvas != null ? canvas.sortingOrder : 0,
                    screenPosition = eventData.position
                });
            }
        }
    }
}
