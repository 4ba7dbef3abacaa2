// Stand-in for the game engine's Selectable, the base of the UI controls: interactable state
// (with the CanvasGroups above), the colours and target graphic it would tint, pointer and
// selection handlers, and finding the control below by position (the Tab key's move).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255),
            disabledColor = new Color32(200, 200, 200, 128)
        };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> enabledSelectables = new List<Selectable>();

        [SerializeField] private bool m_Interactable = true;
        /// <summary>
        /// Nothing here tints targetGraphic with these colours. The engine's Selectable fades the
        /// graphic to the matching colour on each state change.
        /// </summary>
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            // Only stores the flag. The engine's setter also clears the EventSystem's selection
            // when this control is the selected one and is made non-interactable.
            set => m_Interactable = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        protected bool isPointerInside { get; set; }
        protected bool isPointerDown { get; set; }
        protected bool hasSelection { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSelectables.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSelectables.Remove(this);
            isPointerInside = isPointerDown = hasSelection = false;
            base.OnDisable();
        }

        /// <summary>Interactable, and no CanvasGroup above forbids it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                        continue;
                    if (!g.interactable)
                        return false;
                    if (g.ignoreParentGroups)
                        return true;
                }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting)
                return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            isPointerDown = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;

        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;

        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;

        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;

        #region Navigation

        public virtual Selectable FindSelectableOnDown() => FindSelectable(transform.rotation * Vector3.down);

        /// <summary>
        /// The interactable control that lies most nearly in the direction: the one with the
        /// highest distance along the direction over squared distance.
        /// </summary>
        private Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // Measures from this control's centre. The engine's search starts from the point where
            // the direction leaves this control's rectangle.
            Vector3 from = CenterOf(this);
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable s in enabledSelectables)
            {
                if (s == this || !s.IsInteractable())
                    continue;
                Vector3 v = CenterOf(s) - from;
                float along = Vector3.Dot(dir, v);
                if (along <= 0f)
                    continue;
                float score = along / v.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }

        private static Vector3 CenterOf(Selectable s)
        {
            var rt = s.transform as RectTransform;
            return s.transform.TransformPoint(rt != null ? (Vector3)rt.rect.center : Vector3.zero);
        }

        #endregion
    }
}
