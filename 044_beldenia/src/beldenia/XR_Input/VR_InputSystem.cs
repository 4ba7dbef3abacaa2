/*
 * Feeds a world-space pointer into Unity's UI event system. It replaces the
 * StandaloneInputModule's input with values supplied by the pointer. Each frame it also raycasts
 * the pointer's GraphicRaycaster itself and sends hover, press, drag and release events to the hit
 * objects through ExecuteEvents. WorldSpaceInput drives it through the static setters, which write
 * to the instance stored in Awake, so this component must have woken before they are called.
 * Positions arrive in screen pixels, and the previous one is kept so a per-frame delta can be
 * derived. Hovered and pressed targets are kept in two lists that are emptied whenever the pointer
 * has no raycaster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace beldenia.XR_Input
{
    public class VR_InputSystem : BaseInput
    {
        /// <summary>
        /// Set in Awake and used by every static setter, so the last VR_InputSystem to wake
        /// receives all pointer input.
        /// </summary>
        private static VR_InputSystem instance;
        /// <summary>
        /// Objects under the pointer as of the last raycast; those that drop out of a later raycast
        /// get an exit event.
        /// </summary>
        private List<RaycastResult> hoveredElements = new List<RaycastResult>();
        /// <summary>
        /// Objects hit at the moment of press. Hold and release events go to these, not to whatever
        /// the ray hits later, so a drag keeps its target.
        /// </summary>
        private List<RaycastResult> draggedElements = new List<RaycastResult>();

        private EventSystem eventSystem;
        /// <summary>
        /// Returned by mousePresent. WorldSpaceInput sets it true while its ray reaches a UI
        /// surface and false otherwise.
        /// </summary>
        private bool overrideMousePresent;
        private Vector2 overrideMousePosition;

        private Vector2 tempMousePosition;
        private Vector2 pointerScrollDelta;
        private Vector2 pointerDelta;
        private Vector3 pointerWorldPosition;

        /// <summary>
        /// Pointer registered by the most recent WorldSpaceInput.Select call; its State and
        /// TargetRaycaster steer Update.
        /// </summary>
        private WorldSpaceInput currentPointer;

        /// <summary>
        /// One event object shared by all dispatches. It is created in Start, which runs before the
        /// first Update reads it.
        /// </summary>
        private PointerEventData pointerEventData;
        private AxisEventData axisEventData;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            // Expects an EventSystem on the same GameObject; the event data objects are bound to
            // it.
            eventSystem = GetComponent<EventSystem>();
        }

        protected override void Start()
        {
            base.Start();
            pointerEventData = new PointerEventData(eventSystem);
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // With the override set, the input module reads buttons and mouse position from the
            // overrides below instead of the real mouse.
            GetComponent<StandaloneInputModule>().inputOverride = this;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            GetComponent<StandaloneInputModule>().inputOverride = null;
        }

        private void Update()
        {
            if (currentPointer && currentPointer.TargetRaycaster)
            {
                // Example: a previous position of (100, 50) and a current one of (130, 50) give a
                // delta of (30, 0).
                pointerDelta = overrideMousePosition - tempMousePosition;

                //-------RaycastGUI---------
                List<RaycastResult> _raycastResults = raycastCanvas();

                //--------Hover--------
                processHover(_raycastResults);

                //------ClickStates-------
                switch (currentPointer.State)
                {
                    case PointerStates.standby:
                        {
                            break;
                        }
                    case PointerStates.down:
                        {
                            processClickDown(_raycastResults);
                            break;
                        }
                    // Hold and up use draggedElements, captured at press, so they reach the
                    // pressed objects even after the ray has moved off them.
                    case PointerStates.hold:
                        {
                            processHold(draggedElements);
                            break;
                        }
                    case PointerStates.up:
                        {
                            processClickUp(draggedElements);
                            break;
                        }
                }
            }
            else
            {
                //------------Hover Clear-----------
                foreach (RaycastResult _element in hoveredElements)
                {
                    // Without a pointer or raycaster, every hovered object gets exit, end-drag and
                    // up events so none stays highlighted or pressed.
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerExitHandler);
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.endDragHandler);
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerUpHandler);
                }
                hoveredElements.Clear();

                //---------Drag Clear------------
                foreach (RaycastResult _element in draggedElements)
                {
                    // Pressed objects are released with the same sequence processClickUp uses, and
                    // then both lists are emptied.
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerUpHandler);
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.deselectHandler);
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.dropHandler);
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.endDragHandler);
                }
                draggedElements.Clear();
            }
        }

        private List<RaycastResult> raycastCanvas()
        {
            // The shared event data is written before raycasting because GraphicRaycaster tests
            // pointerEventData.position.
            pointerEventData.position = overrideMousePosition;
            pointerEventData.delta = pointerDelta;

            //-------GUI_RAYCASTER--------
            axisEventData = new AxisEventData(eventSystem);
            // moveDir is the dominant axis of this frame's delta, e.g. (30, 0) gives Right.
            axisEventData.moveDir = checkDirection(pointerDelta);

            List<RaycastResult> _results = new List<RaycastResult>();
            // Only the current pointer's raycaster is queried, so hits are limited to that canvas.
            // A new list is returned each frame.
            currentPointer.TargetRaycaster.Raycast(pointerEventData, _results);

            return _results;
        }

        private void processClickDown(List<RaycastResult> _raycastResults)
        {
            // Press data is stamped once here; processHold measures the drag offset from
            // pressPosition.
            pointerEventData.pressPosition = pointerEventData.position;
            pointerEventData.clickTime = Time.time;
            pointerEventData.clickCount = 1;

            foreach (var _element in _raycastResults)
            {
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerClickHandler);
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.selectHandler);

                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.initializePotentialDrag);
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.beginDragHandler);
            }
            // Keeps the press-time hits as the targets for later hold and release frames.
            draggedElements = _raycastResults;
        }

        private void processClickUp(List<RaycastResult> _raycastResults)
        {
            foreach (var _element in _raycastResults)
            {
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.deselectHandler);
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.dropHandler);

                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.endDragHandler);
            }
        }

        private void processHold(List<RaycastResult> _raycastResults)
        {
            // Dragging is true only when the pointer moved this frame, so a still pointer sends no
            // drag events.
            pointerEventData.dragging = !Mathf.Approximately(pointerDelta.sqrMagnitude, 0);
            Vector2 _actualPosition = pointerEventData.position;

            Vector2 _diffPosition = _actualPosition - pointerEventData.pressPosition;
            if (!pointerEventData.dragging)
            {
                return;
            }

            foreach (var _element in _raycastResults)
            {
                // Only objects with a component implementing IDragHandler receive drag events.
                if (_element.gameObject.GetComponent<IDragHandler>() != null)
                {
                    // Handlers get the press point plus the full offset, e.g. 200 px stays 200 px.
                    // The real position is restored afterwards.
                    pointerEventData.position = pointerEventData.pressPosition + _diffPosition;
                    ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.dragHandler);
                }
            }
            pointerEventData.position = _actualPosition;
        }

        private MoveDirection checkDirection(Vector2 _v)
        {
            // The larger absolute component picks the axis: (-5, 2) gives Left and (1, -4) gives
            // Down.
            if (Mathf.Abs(_v.x) > Mathf.Abs(_v.y))
            {
                if (_v.x > 0)
                {
                    return MoveDirection.Right;
                }
                else
                {
                    return MoveDirection.Left;
                }
            }
            else if (Mathf.Abs(_v.x) < Mathf.Abs(_v.y))
            {
                if (_v.y > 0)
                {
                    return MoveDirection.Up;
                }
                else
                {
                    return MoveDirection.Down;
                }
            }
            else if (Mathf.Approximately(_v.x, 0) && Mathf.Approximately(_v.y, 0))
            {
                // Reached only when |x| equals |y|, so (0, 0) yields None.
                return MoveDirection.None;
            }
            else
            {
                // Equal non-zero magnitudes fall back to the sign of x: (3, -3) gives Right and
                // (-2, 2) gives Left.
                if (_v.x > 0)
                {
                    return MoveDirection.Right;
                }
                else
                {
                    return MoveDirection.Left;
                }
            }
        }

        public enum PointerStates
        {
            /// <summary>
            /// Per-frame press state set by WorldSpaceInput. Down and up last a single frame, while
            /// hold and standby persist.
            /// </summary>
            standby, down, hold, up
        }

        private void processHover(List<RaycastResult> _raycastResults)
        {
            foreach (var _element in _raycastResults)
            {
                // Enter is sent to every hit on every frame, not only on the frame the object
                // first appears.
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
                if (!hoveredElements.Contains(_element))
                {
                    hoveredElements.Add(_element);
                }
            }

            // FindAll returns a separate list, so removing objects that are missing from this
            // raycast inside the loop is allowed.
            foreach (var _element in hoveredElements.FindAll(x => !_raycastResults.Contains(x)))
            {
                ExecuteEvents.Execute(_element.gameObject, pointerEventData, ExecuteEvents.pointerExitHandler);
                hoveredElements.Remove(_element);
            }
        }

        #region public functions

        public static void SetPointer(WorldSpaceInput _pointer)
        {
            // The latest caller becomes the pointer that Update follows.
            instance.currentPointer = _pointer;
        }

        public override float GetAxisRaw(string axisName)
        {
            return base.GetAxisRaw(axisName);
        }

        public override bool GetButtonDown(string buttonName)
        {
            // The button name is ignored; any button reads as pressed on the single down frame.
            return currentPointer != null && currentPointer.State == PointerStates.down;
        }

        public override bool GetMouseButtonDown(int button)
        {
            // The index is ignored; the three mouse queries map to the down, hold and up states.
            return currentPointer != null && currentPointer.State == PointerStates.down;
        }

        public override bool GetMouseButton(int button)
        {
            return currentPointer != null && currentPointer.State == PointerStates.hold;
        }

        public override bool GetMouseButtonUp(int button)
        {
            return currentPointer != null && currentPointer.State == PointerStates.up;
        }

        public override bool mousePresent
        {
            get
            {
                return overrideMousePresent;
            }
        }

        public override Vector2 mousePosition
        {
            get
            {
                return overrideMousePosition;
            }
        }

        public override Vector2 mouseScrollDelta
        {
            get
            {
                return Vector2.zero;
            }
        }

        public static void SetMousePresent(bool _isPresent)
        {
            instance.overrideMousePresent = _isPresent;
        }

        public static void SetMousePosition(Vector2 _position)
        {
            // The old position moves to tempMousePosition before the new one is stored, which
            // gives Update its delta.
            instance.tempMousePosition = instance.overrideMousePosition;
            instance.overrideMousePosition = _position;
        }
        #endregion
    }
}
