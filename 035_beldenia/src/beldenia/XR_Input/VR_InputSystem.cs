/*
 * Feeds Unity UI from a world-space pointer instead of the mouse: it registers itself as the input
 * override of the StandaloneInputModule on its GameObject and reports a pointer position that is
 * pushed in through static setters. Each frame, while a pointer with a target raycaster is set,
 * Update raycasts that raycaster at the stored position, sends hover enter and exit events, then
 * sends press, drag or release events according to the pointer's state. Elements hit on press are
 * kept so that hold and release go to them rather than to the current hits. With no pointer, every
 * hovered or pressed element is released and forgotten.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Microsoft.MixedReality.Toolkit.Input;


namespace beldenia.XR_Input
{
	/// <summary>
	/// virtual input system to translate input from devices into screen coordinates which can be sent to unity ui Raycaster
	/// </summary>
	public class VR_InputSystem : BaseInput
	{
		/// <summary>
		/// Press phases read from the current pointer; standby sends no press events, down starts a
		/// press, hold drags and up releases.
		/// </summary>
		public enum PointerStates
		{
			standby,
			down,
			hold,
			up,
		}
		[Tooltip("Controller that generate signal for the ui")]
		static VR_InputSystem instance;
		EventSystem eventSystem;

		bool overrideMousePresent = false;
		Vector2 overrideMousePosition;
		Vector2 tempMousePosition;

		Vector2 pointerScrollDelta = new Vector2(0, 0);
		Vector2 pointerDelta = new Vector2(0, 0);
		Vector3 pointerWorldPosition;
		/// <summary>
		/// Source of the press state and target raycaster; Update and the button overrides test it
		/// for null before use.
		/// </summary>
		WorldSpaceInput currentPointer = null;

		/// <summary>
		/// Elements currently under the pointer, used to detect which ones the pointer has left.
		/// </summary>
		List<RaycastResult> hoveredElements = new List<RaycastResult>();
		/// <summary>
		/// Elements hit when the press began; hold and up events go here even after the pointer
		/// moves away.
		/// </summary>
		List<RaycastResult> draggedElements = new List<RaycastResult>();
		PointerEventData pointerEventData;

		AxisEventData axisEventData;

		/// <summary>
		/// Sets the static instance the setters write through, so those setters must not be called
		/// before Awake has run.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			instance = this;
			eventSystem = GetComponent<EventSystem>();

		}
		protected override void Start()
		{
			base.Start();
			pointerEventData = new PointerEventData(eventSystem);
		}

		/// <summary>
		/// Needs a StandaloneInputModule on the same GameObject; the module then reads
		/// mousePosition and the button methods from this object.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			GetComponent<StandaloneInputModule>().inputOverride = this;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			GetComponent<StandaloneInputModule>().inputOverride = null;
		}

		/// <summary>
		/// Relies on Start having created pointerEventData before the first frame with a pointer.
		/// </summary>
		private void Update()
		{
			if (currentPointer && currentPointer.TargetRaycaster)
			{
				// The delta is the change between the last two SetMousePosition calls; for example
				// (100,50) then (130,40) gives (30,-10).
				pointerDelta = overrideMousePosition - tempMousePosition;
				
				//Raycast
				List<RaycastResult> _hits = raycastCanvas();

				//Hover
				processHover(_hits);

				//Process Selection States with Pointers
				switch (currentPointer.State)
				{
					case PointerStates.standby:
						break;
					case PointerStates.down:
						processClickDown(_hits);
						break;
					case PointerStates.hold:
						processHold(draggedElements);
						break;
					case PointerStates.up:
						processClickUp(draggedElements);
						break;
				}
			}
			else
			{
				//force unclick when leaving keyboard input while pressing screen
				foreach (RaycastResult t in hoveredElements)
				{
					ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerExitHandler);
					ExecuteEvents.Execute<IEndDragHandler>(t.gameObject, pointerEventData, ExecuteEvents.endDragHandler);

					ExecuteEvents.Execute<IPointerUpHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerUpHandler);

				}

				// Clearing after the release loops means each element gets these events once, not
				// on every frame without a pointer.
				hoveredElements.Clear();

				foreach (RaycastResult t in draggedElements)
				{
					ExecuteEvents.Execute<IPointerUpHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerUpHandler);
					ExecuteEvents.Execute<IDeselectHandler>(t.gameObject, pointerEventData, ExecuteEvents.deselectHandler);
					ExecuteEvents.Execute<IDropHandler>(t.gameObject, pointerEventData, ExecuteEvents.dropHandler);
					ExecuteEvents.Execute<IEndDragHandler>(t.gameObject, pointerEventData, ExecuteEvents.endDragHandler);
				}
				
				draggedElements.Clear();
			}
		}

		/// <summary>
		/// Returns a new list on each call, so storing it in processClickDown leaves it unaffected
		/// by later raycasts.
		/// </summary>
		List<RaycastResult> raycastCanvas()
		{
			pointerEventData.position = overrideMousePosition;
			
			pointerEventData.delta = pointerDelta;
			axisEventData = new AxisEventData(eventSystem);
			axisEventData.moveDir = checkDirection( pointerDelta );
			
			List<RaycastResult> _results = new List<RaycastResult>();
			currentPointer.TargetRaycaster.Raycast(pointerEventData, _results);

			return _results;
		}

		/// <summary>
		/// Sends the whole press sequence, from down through begin-drag, to every hit in one frame.
		/// </summary>
		void processClickDown(List<RaycastResult> _raycastResults)
		{
			pointerEventData.pressPosition = pointerEventData.position;
			pointerEventData.clickTime = Time.time;
			pointerEventData.clickCount = 1;

			foreach (RaycastResult t in _raycastResults)
			{
				ExecuteEvents.Execute<IPointerDownHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerDownHandler);
				ExecuteEvents.Execute<IPointerClickHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerClickHandler);

				ExecuteEvents.Execute<ISelectHandler>(t.gameObject, pointerEventData, ExecuteEvents.selectHandler);
				ExecuteEvents.Execute<IInitializePotentialDragHandler>(t.gameObject, pointerEventData, ExecuteEvents.initializePotentialDrag);
				ExecuteEvents.Execute<IBeginDragHandler>(t.gameObject, pointerEventData, ExecuteEvents.beginDragHandler);
			}
			// Keeps the hit list for processHold and processClickUp.
			draggedElements = _raycastResults;
		}

		/// <summary>
		/// Leaves draggedElements unchanged after sending the release events.
		/// </summary>
		void processClickUp(List<RaycastResult> _raycastResults)
		{
			foreach (RaycastResult t in _raycastResults)
			{
				ExecuteEvents.Execute<IPointerUpHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerUpHandler);
				ExecuteEvents.Execute<IDeselectHandler>(t.gameObject, pointerEventData, ExecuteEvents.deselectHandler);
				ExecuteEvents.Execute<IDropHandler>(t.gameObject, pointerEventData, ExecuteEvents.dropHandler);
				ExecuteEvents.Execute<IEndDragHandler>(t.gameObject, pointerEventData, ExecuteEvents.endDragHandler);
			}
		}

		/// <summary>
		/// Does nothing when the pointer delta is near zero, so drag events only go out on frames
		/// where the position changed; only elements that have an IDragHandler component receive
		/// them.
		/// </summary>
		void processHold(List<RaycastResult> _raycastResults)
		{
			pointerEventData.dragging = !Mathf.Approximately(pointerDelta.sqrMagnitude, 0);
			Vector2 _pos = pointerEventData.position;
			Vector2 _diff = _pos - pointerEventData.pressPosition;
			if (!pointerEventData.dragging)
			{
				return;
			}
			foreach (RaycastResult t in _raycastResults)
			{
				if (t.gameObject.GetComponent<IDragHandler>() != null)
				{
					// Drag handlers get the press position plus the full offset, e.g.
					// press (200,100) with pointer at (700,100) sends (700,100).
					pointerEventData.position = pointerEventData.pressPosition + _diff;
					ExecuteEvents.Execute<IDragHandler>(t.gameObject, pointerEventData, ExecuteEvents.dragHandler);
				}
			}
			// Restores the real position after the drag handlers have run.
			pointerEventData.position = _pos;
		}


		/// <summary>
		/// Picks the dominant axis; (3,-5) gives Down, a tie such as (2,-2) falls back to the x
		/// sign and gives Right, and (0,0) gives None.
		/// </summary>
		MoveDirection checkDirection(Vector2 _v)
		{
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
			else
			{
				if (Mathf.Approximately(_v.x, 0) && Mathf.Approximately(_v.y, 0))
				{
					return MoveDirection.None;
				}
				else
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
			}
		}
	

		/// <summary>
		/// Pointer enter is sent to every hit on each call, not only to newly hovered elements.
		/// </summary>
		void processHover(List<RaycastResult> _raycastResults)
		{

			foreach (RaycastResult t in _raycastResults)
			{
				ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
				if (!hoveredElements.Contains(t))
				{
					hoveredElements.Add(t);
				}
			}

			// FindAll builds a separate list, so elements can be removed from hoveredElements
			// while looping over it.
			foreach (RaycastResult t in hoveredElements.FindAll(x => !_raycastResults.Contains(x)))
			{
				ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, pointerEventData, ExecuteEvents.pointerExitHandler);
				hoveredElements.Remove(t);
			}
		}

		public static void SetPointer(WorldSpaceInput _pointer)
		{
		}

		public override float GetAxisRaw(string axisName)
		{
			return base.GetAxisRaw(axisName);
		}

		/// <summary>
		/// The button name is ignored; every button reads as pressed on a down frame.
		/// </summary>
		public override bool GetButtonDown(string buttonName)
		{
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

		/// <summary>
		/// Reports only the flag set through SetMousePresent.
		/// </summary>
		public override bool mousePresent => overrideMousePresent;

		public override Vector2 mousePosition => overrideMousePosition;	//mouse position 

		public override Vector2 mouseScrollDelta => Vector2.zero;

		public static void SetMousePresent(bool _isPresent)
		{
			instance.overrideMousePresent = _isPresent;

		}
		/// <summary>
		/// Keeps the previous position so Update can derive pointerDelta.
		/// </summary>
		public static void SetMousePosition(Vector2 _position)
		{
			instance.tempMousePosition = instance.overrideMousePosition;
			instance.overrideMousePosition = _position;
		}
	}
}
