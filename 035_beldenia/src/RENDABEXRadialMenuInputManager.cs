/*
 * Feeds radial-menu input from two sources on top of the base manager: a VR controller interaction
 * when XR is on, and Rewired buttons otherwise. CustomInput lets the base fill the values first
 * and then overrides them; CenterScreenInput forwards the VR left/right flag into the base call.
 */
using UnityEngine;

public class RENDABEXRadialMenuInputManager : UltimateRadialMenuInputManager
{
    private Rewired.Player player;

    void Start()
    {
        base.Start();

        if (UnityEngine.XR.XRSettings.enabled)
            return;

        // With XR enabled, player stays null, so CustomInput skips the button checks.
        player = Rewired.ReInput.players.GetPlayer(0);
    }

    protected override void Awake()
    {
        base.Awake();
    }
    public override void CustomInput(ref bool enableMenu, ref bool disableMenu, ref Vector2 input, ref float distance, ref bool inputDown, ref bool inputUp, int radialMenuIndex)
    {
        base.CustomInput(ref enableMenu, ref disableMenu, ref input, ref distance, ref inputDown, ref inputUp, radialMenuIndex);

        if (UnityEngine.XR.XRSettings.enabled && CSGVRInteraction_RadialMenu.instance != null)
        {
            input = CSGVRInteraction_RadialMenu.instance.Input;

            // Distance is the menu's minimum range whenever there is input and 0 when the stick is
            // centred, so any non-zero direction reports that range.
            distance = RENDABEXRadialMenuManager.Instance.RadialMenu.CalculatedMinRange;
            if (input == Vector2.zero)
                distance = 0;

            if (CSGVRInteraction_RadialMenu.instance.selectPressed == true)
            {
                inputDown = true;
                // Clearing the flag consumes the press, so one select gives one inputDown.
                CSGVRInteraction_RadialMenu.instance.selectPressed = false;
            }
        }

        if (player == null)
            return;

        if (player.GetButtonUp("RADIALMENU"))
        {
            enableMenu = true;
        }

        // A right-button release closes the menu only if this same call did not just open it.
        if (player.GetButtonUp("UIRightMouseButton") && !enableMenu)
        {
            disableMenu = true;
        }

        if (player.GetButtonUp("UISubmit"))
        {
            inputUp = true;
        }

        if (player.GetButtonDown("UISubmit"))
        {
            inputDown = true;
        }
    }

    public override void CenterScreenInput(ref bool enableMenu, ref bool disableMenu, ref Vector2 input, ref float distance, ref bool inputDown, ref bool inputUp, int radialMenuIndex, bool leftRight = true)
    {
        if (UnityEngine.XR.XRSettings.enabled && CSGVRInteraction_RadialMenu.instance != null)
        {
            if (CSGVRInteraction_RadialMenu.instance.leftRight == true)
                leftRight = true;
            else if (CSGVRInteraction_RadialMenu.instance.leftRight == false)
                leftRight = false;
        }

        base.CenterScreenInput(ref enableMenu, ref disableMenu, ref input, ref distance, ref inputDown, ref inputUp, radialMenuIndex, leftRight);
    }
}
