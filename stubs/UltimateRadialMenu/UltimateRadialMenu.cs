// Stand-in for the Ultimate Radial Menu asset: named menus that hold registered buttons, can be
// enabled and disabled (raising OnMenuEnabled/OnMenuDisabled; a disabled menu is scaled to zero),
// and call a button's callback with its key and id when it is chosen. The input manager feeds each
// menu every frame from its CenterScreenInput/CustomInput methods: the input direction picks the
// hovered button (button 0 at the top, then clockwise) when the distance lies within the menu's
// range, and input down chooses it. Nothing is drawn. PressButton is a stand-in way to choose a
// button directly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UltimateRadialButtonInfo
{
    public string key;
    public int id;
    public string name;
    public Sprite icon;

    internal UltimateRadialMenu menu;

    public bool Selected { get; private set; }

    /// <summary>Marks the button selected; with deselectOthers the menu's other buttons are deselected.</summary>
    public void SelectButton(bool deselectOthers = false)
    {
        if (deselectOthers && menu != null)
            foreach (UltimateRadialButton b in menu.UltimateRadialButtonList)
                if (b.buttonInfo != this)
                    b.buttonInfo.Selected = false;
        Selected = true;
    }

    public void DeselectButton() => Selected = false;
}

public class UltimateRadialButton
{
    internal UltimateRadialButton(UltimateRadialButtonInfo info, Action<string> keyCallback, Action<int> idCallback)
    {
        buttonInfo = info;
        this.keyCallback = keyCallback;
        this.idCallback = idCallback;
    }

    private readonly Action<string> keyCallback;
    private readonly Action<int> idCallback;

    public UltimateRadialButtonInfo buttonInfo { get; }

    /// <summary>Calls the button's callback with its key (or id).</summary>
    public void OnRadialButtonInteract()
    {
        keyCallback?.Invoke(buttonInfo.key);
        idCallback?.Invoke(buttonInfo.id);
    }
}

public class UltimateRadialMenu : MonoBehaviour
{
    private static readonly List<UltimateRadialMenu> menus = new List<UltimateRadialMenu>();

    private Vector3 shownScale = Vector3.one;

    /// <summary>The name the static methods find the menu by.</summary>
    public string radialMenuName;

    public List<UltimateRadialButton> UltimateRadialButtonList { get; } = new List<UltimateRadialButton>();

    public bool IsEnabled { get; private set; }

    /// <summary>The input distance from the centre within which a button is hovered.</summary>
    public float CalculatedMinRange { get; set; } = 0.25f;
    public float CalculatedMaxRange { get; set; } = 1.5f;

    /// <summary>The hovered button's index, -1 for none.</summary>
    public int CurrentButtonIndex { get; private set; } = -1;

    public event Action OnMenuEnabled;
    public event Action OnMenuDisabled;

    private void Awake()
    {
        menus.Add(this);
        if (transform.localScale != Vector3.zero)
            shownScale = transform.localScale;
        transform.localScale = Vector3.zero;
    }

    private void Start()
    {
        UltimateRadialMenuInputManager manager = UltimateRadialMenuInputManager.Instance;
        if (manager != null)
            manager.AddRadialMenuToList(this, ref manager);
    }

    private void OnDestroy() => menus.Remove(this);

    public static UltimateRadialMenu ReturnComponent(string radialMenuName)
    {
        UltimateRadialMenu menu = menus.FirstOrDefault(m => m != null && m.radialMenuName == radialMenuName);
        if (menu == null)
            Debug.LogError("Ultimate Radial Menu\nNo Ultimate Radial Menu has been registered with the name: " + radialMenuName + ".");
        return menu;
    }

    public static void RegisterButton(string radialMenuName, Action<string> buttonCallback, UltimateRadialButtonInfo buttonInfo)
        => ReturnComponent(radialMenuName)?.AddButton(buttonInfo, buttonCallback, null);

    public static void RegisterButton(string radialMenuName, Action<int> buttonCallback, UltimateRadialButtonInfo buttonInfo)
        => ReturnComponent(radialMenuName)?.AddButton(buttonInfo, null, buttonCallback);

    /// <summary>Removes the menu's buttons from that index on (0 removes them all).</summary>
    public static void ClearMenu(string radialMenuName, int startIndex)
    {
        UltimateRadialMenu menu = ReturnComponent(radialMenuName);
        if (menu == null || startIndex >= menu.UltimateRadialButtonList.Count)
            return;
        int from = Math.Max(0, startIndex);
        foreach (UltimateRadialButton b in menu.UltimateRadialButtonList.Skip(from))
            b.buttonInfo.menu = null;
        menu.UltimateRadialButtonList.RemoveRange(from, menu.UltimateRadialButtonList.Count - from);
        menu.CurrentButtonIndex = -1;
    }

    public void Enable()
    {
        if (IsEnabled)
            return;
        IsEnabled = true;
        transform.localScale = shownScale;
        OnMenuEnabled?.Invoke();
    }

    public void Disable()
    {
        if (!IsEnabled)
            return;
        IsEnabled = false;
        CurrentButtonIndex = -1;
        transform.localScale = Vector3.zero;
        OnMenuDisabled?.Invoke();
    }

    /// <summary>Stand-in: chooses the registered button with that key, as a click on it would.</summary>
    public void PressButton(string key)
        => UltimateRadialButtonList.FirstOrDefault(b => b.buttonInfo.key == key)?.OnRadialButtonInteract();

    private void AddButton(UltimateRadialButtonInfo info, Action<string> keyCallback, Action<int> idCallback)
    {
        info.menu = this;
        UltimateRadialButtonList.Add(new UltimateRadialButton(info, keyCallback, idCallback));
    }

    /// <summary>One frame of input: hover by direction and distance, choose on input down.</summary>
    internal void ProcessInput(Vector2 input, float distance, bool inputDown)
    {
        int count = UltimateRadialButtonList.Count;
        CurrentButtonIndex = -1;
        if (count > 0 && input != Vector2.zero && distance >= CalculatedMinRange && distance <= CalculatedMaxRange)
        {
            float angle = Mathf.Atan2(input.x, input.y) * Mathf.Rad2Deg;
            float segment = 360f / count;
            CurrentButtonIndex = (int)(Mathf.Repeat(angle + segment / 2f, 360f) / segment) % count;
        }
        if (inputDown && CurrentButtonIndex >= 0)
            UltimateRadialButtonList[CurrentButtonIndex].OnRadialButtonInteract();
    }
}

public class UltimateRadialMenuInputManager : MonoBehaviour
{
    public enum EnableMenuSetting
    {
        Toggle,
        Hold,
        Manual,
        Always
    }

    private readonly List<UltimateRadialMenu> radialMenus = new List<UltimateRadialMenu>();

    public static UltimateRadialMenuInputManager Instance { get; private set; }

    public EnableMenuSetting enableMenuSetting = EnableMenuSetting.Toggle;
    public bool keyboardInput = true;
    public bool centerScreenInput;
    public bool customInput;
    public bool VirtualReality;

    /// <summary>The camera the centre-screen input looks through (a holder here).</summary>
    public Behaviour mainCamera { get; private set; }

    protected virtual void Awake() => Instance = this;

    /// <summary>Takes the menus that already exist in the scene.</summary>
    protected virtual void Start()
    {
        UltimateRadialMenuInputManager self = this;
        foreach (UltimateRadialMenu menu in FindObjectsOfType<UltimateRadialMenu>())
            AddRadialMenuToList(menu, ref self);
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void SetMainCamera(Behaviour camera) => mainCamera = camera;

    public void AddRadialMenuToList(UltimateRadialMenu radialMenu, ref UltimateRadialMenuInputManager inputManager)
    {
        if (radialMenu != null && !radialMenus.Contains(radialMenu))
            radialMenus.Add(radialMenu);
        inputManager = this;
    }

    /// <summary>
    /// Each frame, for each menu: gathers the input (CenterScreenInput, then CustomInput, as
    /// switched on), enables or disables the menu as asked (except with the Manual setting), and
    /// feeds an enabled menu the direction, distance and input down.
    /// </summary>
    protected virtual void Update()
    {
        radialMenus.RemoveAll(m => m == null);
        for (int i = 0; i < radialMenus.Count; i++)
        {
            UltimateRadialMenu menu = radialMenus[i];
            bool enableMenu = false, disableMenu = false, inputDown = false, inputUp = false;
            Vector2 input = Vector2.zero;
            float distance = 0f;
            if (centerScreenInput)
                CenterScreenInput(ref enableMenu, ref disableMenu, ref input, ref distance, ref inputDown, ref inputUp, i);
            if (customInput)
                CustomInput(ref enableMenu, ref disableMenu, ref input, ref distance, ref inputDown, ref inputUp, i);
            if (enableMenuSetting != EnableMenuSetting.Manual)
            {
                if (enableMenu)
                    menu.Enable();
                else if (disableMenu)
                    menu.Disable();
            }
            if (menu.IsEnabled)
                menu.ProcessInput(input, distance, inputDown);
        }
    }

    /// <summary>Input from the centre of the view or a controller ray; no view exists here, so it gives none.</summary>
    public virtual void CenterScreenInput(ref bool enableMenu, ref bool disableMenu, ref Vector2 input, ref float distance, ref bool inputDown, ref bool inputUp, int radialMenuIndex, bool leftRight = true)
    {
    }

    /// <summary>For subclasses that feed the menu from their own input.</summary>
    public virtual void CustomInput(ref bool enableMenu, ref bool disableMenu, ref Vector2 input, ref float distance, ref bool inputDown, ref bool inputUp, int radialMenuIndex)
    {
    }
}
