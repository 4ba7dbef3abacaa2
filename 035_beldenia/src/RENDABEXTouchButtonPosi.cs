/*
 * Keeps the latest two-dimensional input for one configured action and hand, and hands it out
 * through GetTouchVector2.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;


public class RENDABEXTouchButtonPosi : InputSystemGlobalHandlerListener, IMixedRealityInputHandler<Vector2>
{
    [SerializeField]
    private Handedness Handedness;

    [SerializeField]
    private MixedRealityInputAction touchpad = MixedRealityInputAction.             None;

    public Vector2 vector2 = new Vector2(0,0);

    public void OnInputChanged(InputEventData<Vector2> eventData)
    {
        // Handedness is compared with ==, so the event's hand must equal the configured value
        // exactly; a combined value such as Both does not match a Left event.
        if (eventData.MixedRealityInputAction.Id == touchpad.Id && eventData.Handedness ==Handedness)
        {
            vector2 = eventData.InputData;
        }
    }
    public Vector2 GetTouchVector2()
    {
        return vector2;
    }

    protected override void RegisterHandlers()
    {
    }

    protected override void UnregisterHandlers()
    {
    }
}
