/*
 * Hides a hand ray while the grip action is held. The component listens for input events across
 * the whole input system. When the configured action is pressed on its own pointer's hand, it sets
 * the line width to zero and hides the cursor. On release it restores the width saved at Start and
 * shows the cursor again.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

public class RENDABEXDisableLineOnGrip : InputSystemGlobalHandlerListener, IMixedRealityInputHandler
{
    [SerializeField]
    private MixedRealityInputAction gripAction = MixedRealityInputAction.None;

    private MixedRealityLineRenderer lineRenderer;

    private ShellHandRayPointer handRayPointer;

    private Handedness handedness;

    private float widthMultiplier;

    // Start is called before the first frame update
    void Start()
    {
        base.Start();

        lineRenderer = this.GetComponent<MixedRealityLineRenderer>();
        handRayPointer = GetComponent<ShellHandRayPointer>();
        // Handedness is read once here, so a later change on the pointer is not seen by the input
        // handlers.
        handedness = handRayPointer.Handedness;

        // The width saved here is the one restored on release, so a width set later on the
        // renderer is overwritten at the next grip release.
        widthMultiplier = lineRenderer.WidthMultiplier;
    }

    protected override void RegisterHandlers()
    {
        CoreServices.InputSystem.RegisterHandler<IMixedRealityInputHandler>(this);
    }

    protected override void UnregisterHandlers()
    {
        CoreServices.InputSystem.UnregisterHandler<IMixedRealityInputHandler>(this);
    }

    public void OnInputUp(InputEventData eventData)
    {
        // The input system reports both hands to this global listener, so events from the other
        // hand are dropped here.
        if (eventData.Handedness != handedness) { return; }

        if (eventData.MixedRealityInputAction.Id == gripAction.Id)
        {
            lineRenderer.WidthMultiplier = widthMultiplier;

            // CURSOR
            this.handRayPointer.BaseCursor.SetVisibility(true);

        }
    }

    public void OnInputDown(InputEventData eventData)
    {
        if (eventData.Handedness != handedness) { return; }

        if (eventData.MixedRealityInputAction.Id == gripAction.Id)
        {
            lineRenderer.WidthMultiplier = 0;

            // CURSOR
            this.handRayPointer.BaseCursor.SetVisibility(false);
        }
    }

}
