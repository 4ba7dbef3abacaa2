/*
 * Bridges a controller's input actions to the static RENDABEXControllerEvent calls. For each
 * action set in the assigned layout, one handler is hooked to both performed and canceled, and it
 * reads the action's current value and passes it on, tagged with this component's deviceType.
 * Subscriptions are made on whatever layout is held when OnEnable, Start or ControllerChange runs,
 * and OnDisable removes them from the layout held at that moment, so handlers must come off before
 * the layout field is replaced. Start, unlike OnEnable, also enables each action, and a
 * layout-change event re-runs that wiring after possibly swapping the layout.
 */
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.VR.Interaction;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;

namespace RENDABEX.i4MEETING.VR.Base
{
    /// <summary>
    /// Each instance serves the single XRNode set in deviceType and listens only to the actions of
    /// the layout it currently holds.
    /// </summary>
    public class RENDABEXControllerManager : MonoBehaviour
    {

        public LineRenderer parabolicLineRenderer;

        public GameObject xrOrigin;

        public LayerMask mask;

        /// <summary>
        /// Source of every action this component listens to; a null layout makes Start, OnEnable
        /// and OnDisable return at once, and each null entry inside it is skipped, so a layout may
        /// define only some of the buttons.
        /// </summary>
        public RENDABEXControllerLayout layout;

        /// <summary>
        /// Stamped on every value forwarded to RENDABEXControllerEvent and compared in
        /// ControllerChange; handlers read it when they fire, so a new value retags later events
        /// without resubscribing.
        /// </summary>
        public XRNode deviceType;

        private void Awake()
        {
            // Subscribed in Awake so a layout change is heard even before Start has run or while
            // the component is disabled. OnDestroy removes it.
            RENDABEXControllerEvent.OnControllerLayoutChanged += ControllerChange;
        }

        private void OnDestroy()
        {
            // Pairs with Awake; without it the static event would keep a delegate to this
            // destroyed component and still call ControllerChange on it.
            RENDABEXControllerEvent.OnControllerLayoutChanged -= ControllerChange;
        }

        

        /// <summary>
        /// Enables and subscribes every non-null entry of the current layout; ControllerChange also
        /// calls it directly to wire a newly assigned layout.
        /// </summary>
        private void Start()
        {
            if (layout == null) return;

            // Unity runs Start after the first OnEnable, so the handlers OnEnable added are taken
            // off first and each one is subscribed once.
            OnDisable();

            // Each block enables the action before hooking it, so the handler can fire even if
            // nothing else enabled the action; performed and canceled share one handler, so both
            // the press and the release reach the event.
            if (layout.TriggerValue != null)
            {
                layout.TriggerValue.action.Enable();
                layout.TriggerValue.action.performed += GetTriggerValue;
                layout.TriggerValue.action.canceled += GetTriggerValue;
            }

            if (layout.Trigger != null)
            {
                layout.Trigger.action.Enable();
                layout.Trigger.action.performed += GetTriggerClick;
                layout.Trigger.action.canceled += GetTriggerClick;
            }

            if (layout.Grip != null)
            {
                layout.Grip.action.Enable();
                layout.Grip.action.performed += GetGripClick;
                layout.Grip.action.canceled += GetGripClick;
            }

            if (layout.GripValue != null)
            {
                layout.GripValue.action.Enable();
                layout.GripValue.action.performed += GetGripValue;
                layout.GripValue.action.canceled += GetGripValue;
            }

            // PrimaryAxis and PrimaryAxisValue are separate entries: the first goes to a handler
            // that reads a float click, the second to one that reads a Vector2 stick position.
            if (layout.PrimaryAxis != null)
            {
                layout.PrimaryAxis.action.Enable();
                layout.PrimaryAxis.action.performed += GetPrimaryAxisClick;
                layout.PrimaryAxis.action.canceled += GetPrimaryAxisClick;
            }

            if (layout.PrimaryAxisValue != null)
            {
                layout.PrimaryAxisValue.action.Enable();
                layout.PrimaryAxisValue.action.performed += GetPrimaryAxisValue;
                layout.PrimaryAxisValue.action.canceled += GetPrimaryAxisValue;
            }

            if (layout.SecondaryAxis != null)
            {
                layout.SecondaryAxis.action.Enable();
                layout.SecondaryAxis.action.performed += GetSecondaryAxisClick;
                layout.SecondaryAxis.action.canceled += GetSecondaryAxisClick;
            }

            if (layout.SecondaryAxisValue != null)
            {
                layout.SecondaryAxisValue.action.Enable();
                layout.SecondaryAxisValue.action.performed += GetSecondaryAxisValue;
                layout.SecondaryAxisValue.action.canceled += GetSecondaryAxisValue;
            }

            // X, Y, A and B each have a click entry and a value entry wired to separate handlers
            // that both read a float; which event is raised depends only on which entries the
            // layout supplies.
            if (layout.XButton != null)
            {
                layout.XButton.action.Enable();
                layout.XButton.action.performed += GetPrimaryXButtonClick;
                layout.XButton.action.canceled += GetPrimaryXButtonClick;
            }

            if (layout.XButtonValue != null)
            {
                layout.XButtonValue.action.Enable();
                layout.XButtonValue.action.performed += GetPrimaryXButtonValue;
                layout.XButtonValue.action.canceled += GetPrimaryXButtonValue;
            }

            if (layout.YButton != null)
            {
                layout.YButton.action.Enable();
                layout.YButton.action.performed += GetSecondaryYButtonClick;
                layout.YButton.action.canceled += GetSecondaryYButtonClick;
            }

            if (layout.YButtonValue != null)
            {
                layout.YButtonValue.action.Enable();
                layout.YButtonValue.action.performed += GetSecondaryYButtonValue;
                layout.YButtonValue.action.canceled += GetSecondaryYButtonValue;
            }

            if (layout.AButton != null)
            {
                layout.AButton.action.Enable();
                layout.AButton.action.performed += GetPrimaryAButtonClick;
                layout.AButton.action.canceled += GetPrimaryAButtonClick;
            }

            if (layout.AButtonValue != null)
            {
                layout.AButtonValue.action.Enable();
                layout.AButtonValue.action.performed += GetPrimaryAButtonValue;
                layout.AButtonValue.action.canceled += GetPrimaryAButtonValue;
            }

            if (layout.BButton != null)
            {
                layout.BButton.action.Enable();
                layout.BButton.action.performed += GetSecondaryBButtonClick;
                layout.BButton.action.canceled += GetSecondaryBButtonClick;
            }

            if (layout.BButtonValue != null)
            {
                layout.BButtonValue.action.Enable();
                layout.BButtonValue.action.performed += GetSecondaryBButtonValue;
                layout.BButtonValue.action.canceled += GetSecondaryBButtonValue;
            }
        }

        /// <summary>
        /// Handler for the static layout-changed event, which every instance receives. Example: an
        /// instance whose deviceType is the left hand, sent a layout for the right hand, keeps its
        /// own layout but still unsubscribes and resubscribes it, ending with the same handlers as
        /// before.
        /// </summary>
        public void ControllerChange(XRNode deviceType, RENDABEXControllerLayout layout)
        {
            // Must run before the assignment: OnDisable unhooks from this.layout, so after the
            // swap the old layout's actions could no longer be reached here and would keep calling
            // these handlers.
            OnDisable();
            // The parameters share the fields' names, so this. is what selects the component's own
            // deviceType and layout.
            if(deviceType == this.deviceType)
            {
                this.layout = layout;
            }
            // Runs whether or not the node matched, enabling and rehooking the actions of
            // whichever layout is now held.
            Start();
        }

        /// <summary>
        /// Forwards the trigger entry's float reading; because both performed and canceled land
        /// here, the event is raised on press and on release.
        /// </summary>
        private void GetTriggerClick(InputAction.CallbackContext ctx)
        {
            // A callback with no control behind it carries no reading, so it returns without
            // raising anything; every handler below uses the same guard.
            if (ctx.control == null)
            {

                return;
            }

            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.TriggerClick(deviceType, data);
        }
        /// <summary>
        /// Same path as GetTriggerClick but for the TriggerValue entry, raising TriggerValue
        /// instead of TriggerClick.
        /// </summary>
        private void GetTriggerValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {

                return;
            }

            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.TriggerValue(deviceType, data);
        }

        /// <summary>
        /// Forwards the Grip entry's float reading as GripClick; the GripValue entry has its own
        /// handler below.
        /// </summary>
        public void GetGripClick(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {

                return;
            }
            float data = ctx.action.ReadValue<float>();
            
            RENDABEXControllerEvent.GripClick(deviceType, data);
        }

        /// <summary>
        /// Forwards the GripValue entry's float reading, tagged with deviceType.
        /// </summary>
        public void GetGripValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {

                return;
            }
            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.GripValue(deviceType, data);
        }

        /// <summary>
        /// Reads the PrimaryAxis entry as a float (a press of the stick or pad), not as a position.
        /// </summary>
        public void GetPrimaryAxisClick(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.PrimaryAxisClick(deviceType,data);
        }

        /// <summary>
        /// Reads a Vector2 and passes the primary dead-zone size from the layout held when the
        /// callback fires, so after ControllerChange the new layout's size is used; this method
        /// passes the size on and does not compare data with it.
        /// </summary>
        public void GetPrimaryAxisValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            var data = ctx.action.ReadValue<Vector2>();
            RENDABEXControllerEvent.PrimaryAxisValue(deviceType, data, layout.PrimarydeathZone_Size);
        }

        /// <summary>
        /// Float counterpart of GetPrimaryAxisClick for the SecondaryAxis entry.
        /// </summary>
        public void GetSecondaryAxisClick(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.SecondaryAxisClick(deviceType, data);
        }
        /// <summary>
        /// Mirrors GetPrimaryAxisValue for the secondary axis, sending the layout's
        /// SecondarydeathZone_Size alongside the Vector2.
        /// </summary>
        public void GetSecondaryAxisValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }

            Vector2 data = ctx.action.ReadValue<Vector2>();
            RENDABEXControllerEvent.SecondaryAxisvalue(deviceType, data, layout.SecondarydeathZone_Size);
        }

        /// <summary>
        /// Wired to the XButton entry; raises XButtonClick with the float reading.
        /// </summary>
        public void GetPrimaryXButtonClick(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();

            RENDABEXControllerEvent.XButtonClick(deviceType, data);
        }

        /// <summary>
        /// Wired to the XButtonValue entry; raises XButtonValue with the float reading.
        /// </summary>
        public void GetPrimaryXButtonValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();

            RENDABEXControllerEvent.XButtonValue(deviceType, data);
        }

        /// <summary>
        /// Wired to the YButton entry; raises YButtonCLick, the event method's name as spelled on
        /// RENDABEXControllerEvent.
        /// </summary>
        public void GetSecondaryYButtonClick(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();

            RENDABEXControllerEvent.YButtonCLick(deviceType, data);
        }

        /// <summary>
        /// Wired to the YButtonValue entry; raises YButtonValue.
        /// </summary>
        public void GetSecondaryYButtonValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();

            RENDABEXControllerEvent.YButtonValue(deviceType, data);
        }

        /// <summary>
        /// Wired to the AButton entry; raises AButtonClick with the float reading.
        /// </summary>
        public void GetPrimaryAButtonClick(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }

            float data = ctx.action.ReadValue<float>();
            
            RENDABEXControllerEvent.AButtonClick(deviceType, data);

        }

        /// <summary>
        /// Wired to the AButtonValue entry; raises AButtonValue.
        /// </summary>
        public void GetPrimaryAButtonValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.AButtonValue(deviceType, data);
        }

        /// <summary>
        /// Wired to the BButton entry; raises BButtonClick.
        /// </summary>
        public void GetSecondaryBButtonClick(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.BButtonClick(deviceType, data);
        }

        /// <summary>
        /// Wired to the BButtonValue entry; raises BButtonValue.
        /// </summary>
        public void GetSecondaryBButtonValue(InputAction.CallbackContext ctx)
        {
            if (ctx.control == null)
            {
                return;
            }
            float data = ctx.action.ReadValue<float>();
            RENDABEXControllerEvent.BButtonValue(deviceType, data);
        }
        /// <summary>
        /// Adds the same handlers as Start but does not call Enable on the actions. Before the
        /// first Start, Start removes these again before subscribing; on later re-enables this is
        /// what restores the subscriptions that OnDisable removed.
        /// </summary>
        private void OnEnable()
        {
            if (layout == null) return;

            // Each entry is null-checked separately, as in Start and OnDisable; the three methods
            // must list the same entries with the same handlers, or a subscription is left behind
            // or never made.
            if (layout.TriggerValue != null)
            {
                layout.TriggerValue.action.performed += GetTriggerValue;
                
                layout.TriggerValue.action.canceled += GetTriggerValue;
            }

            if (layout.Trigger != null)
            {
                layout.Trigger.action.performed += GetTriggerClick;
                layout.Trigger.action.canceled += GetTriggerClick;
            }

            if (layout.Grip != null)
            {
                layout.Grip.action.performed += GetGripClick;
                layout.Grip.action.canceled += GetGripClick;
            }

            if (layout.GripValue != null)
            {
                layout.GripValue.action.performed += GetGripValue;
                layout.GripValue.action.canceled += GetGripValue;
            }

            if (layout.PrimaryAxis != null)
            {
                layout.PrimaryAxis.action.performed += GetPrimaryAxisClick;
                layout.PrimaryAxis.action.canceled += GetPrimaryAxisClick;
            }

            if (layout.PrimaryAxisValue != null)
            {
                layout.PrimaryAxisValue.action.performed += GetPrimaryAxisValue;
                layout.PrimaryAxisValue.action.canceled += GetPrimaryAxisValue;
            }

            if (layout.SecondaryAxis != null)
            {
                layout.SecondaryAxis.action.performed += GetSecondaryAxisClick;
                layout.SecondaryAxis.action.canceled += GetSecondaryAxisClick;
            }

            if (layout.SecondaryAxisValue != null)
            {
                layout.SecondaryAxisValue.action.performed += GetSecondaryAxisValue;
                layout.SecondaryAxisValue.action.canceled += GetSecondaryAxisValue;
            }

            if (layout.XButton != null)
            {
                layout.XButton.action.performed += GetPrimaryXButtonClick;
                layout.XButton.action.canceled += GetPrimaryXButtonClick;
            }

            if (layout.XButtonValue != null)
            {
                layout.XButtonValue.action.performed += GetPrimaryXButtonValue;
                layout.XButtonValue.action.canceled += GetPrimaryXButtonValue;
            }

            if (layout.YButton != null)
            {
                layout.YButton.action.performed += GetSecondaryYButtonClick;
                layout.YButton.action.canceled += GetSecondaryYButtonClick;
            }

            if (layout.YButtonValue != null)
            {
                layout.YButtonValue.action.performed += GetSecondaryYButtonValue;
                layout.YButtonValue.action.canceled += GetSecondaryYButtonValue;
            }

            if (layout.AButton != null)
            {
                layout.AButton.action.performed += GetPrimaryAButtonClick;
                layout.AButton.action.canceled += GetPrimaryAButtonClick;
            }

            if (layout.AButtonValue != null)
            {
                layout.AButtonValue.action.performed += GetPrimaryAButtonValue;
                layout.AButtonValue.action.canceled += GetPrimaryAButtonValue;
            }

            if (layout.BButton != null)
            {
                layout.BButton.action.performed += GetSecondaryBButtonClick;
                layout.BButton.action.canceled += GetSecondaryBButtonClick;
            }

            if (layout.BButtonValue != null)
            {
                layout.BButtonValue.action.performed += GetSecondaryBButtonValue;
                layout.BButtonValue.action.canceled += GetSecondaryBButtonValue;
            }
            
        }

        /// <summary>
        /// Removes this component's handlers from the layout currently held, without disabling the
        /// actions themselves, so they stay enabled but no longer reach this component. Start and
        /// ControllerChange call it directly, not only Unity when the component is disabled.
        /// </summary>
        private void OnDisable()
        {
            if (layout == null) return;

            // Each removal names the same handler that Start and OnEnable added for that entry; a
            // handler paired with a different entry here would stay subscribed.
            if (layout.TriggerValue != null)
            {
                layout.TriggerValue.action.performed -= GetTriggerValue;
                layout.TriggerValue.action.canceled -= GetTriggerValue;
            }

            if (layout.Trigger != null)
            {
                layout.Trigger.action.performed -= GetTriggerClick;
                layout.Trigger.action.canceled -= GetTriggerClick;
            }

            if (layout.Grip != null)
            {
                layout.Grip.action.performed -= GetGripClick;
                layout.Grip.action.canceled -= GetGripClick;
            }

            if (layout.GripValue != null)
            {
                layout.GripValue.action.performed -= GetGripValue;
                layout.GripValue.action.canceled -= GetGripValue;
            }

            if (layout.PrimaryAxis != null)
            {
                layout.PrimaryAxis.action.performed -= GetPrimaryAxisClick;
                layout.PrimaryAxis.action.canceled -= GetPrimaryAxisClick;
            }

            if (layout.PrimaryAxisValue != null)
            {
                layout.PrimaryAxisValue.action.performed -= GetPrimaryAxisValue;
                layout.PrimaryAxisValue.action.canceled -= GetPrimaryAxisValue;
            }

            if (layout.SecondaryAxis != null)
            {
                layout.SecondaryAxis.action.performed -= GetSecondaryAxisClick;
                layout.SecondaryAxis.action.canceled -= GetSecondaryAxisClick;
            }

            if (layout.SecondaryAxisValue != null)
            {
                layout.SecondaryAxisValue.action.performed -= GetSecondaryAxisValue;
                layout.SecondaryAxisValue.action.canceled -= GetSecondaryAxisValue;
            }

            if (layout.XButton != null)
            {
                layout.XButton.action.performed -= GetPrimaryXButtonClick;
                layout.XButton.action.canceled -= GetPrimaryXButtonClick;
            }

            if (layout.XButtonValue != null)
            {
                layout.XButtonValue.action.performed -= GetPrimaryXButtonValue;
                layout.XButtonValue.action.canceled -= GetPrimaryXButtonValue;
            }

            if (layout.YButton != null)
            {
                layout.YButton.action.performed -= GetSecondaryYButtonClick;
                layout.YButton.action.canceled -= GetSecondaryYButtonClick;
            }

            if (layout.YButtonValue != null)
            {
                layout.YButtonValue.action.performed -= GetSecondaryYButtonValue;
                layout.YButtonValue.action.canceled -= GetSecondaryYButtonValue;
            }

            if (layout.AButton != null)
            {
                layout.AButton.action.performed -= GetPrimaryAButtonClick;
                layout.AButton.action.canceled -= GetPrimaryAButtonClick;
            }

            if (layout.AButtonValue != null)
            {
                layout.AButtonValue.action.performed -= GetPrimaryAButtonValue;
                layout.AButtonValue.action.canceled -= GetPrimaryAButtonValue;
            }

            if (layout.BButton != null)
            {
                layout.BButton.action.performed -= GetSecondaryBButtonClick;
                layout.BButton.action.canceled -= GetSecondaryBButtonClick;
            }

            // Last entry; when a button is added to the layout, it needs matching blocks here, in
            // Start and in OnEnable.
            if (layout.BButtonValue != null)
            {
                layout.BButtonValue.action.performed -= GetSecondaryBButtonValue;
                layout.BButtonValue.action.canceled -= GetSecondaryBButtonValue;
            }

        }
    }
}
