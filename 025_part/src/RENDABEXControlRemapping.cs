/*
 * Builds a Rewired control-remapping screen for player 0. On enable it configures the InputMapper,
 * subscribes to controller and mapping events, fills the controller dropdown and creates a row for
 * each assignable action range. Picking a dropdown entry sets selectedControllerType and
 * selectedControllerId, which the computed controller and controllerMap properties read on every
 * access. RedrawUI then refills the labels and rebinds the click and slider listeners. Clicking a
 * binding starts a delayed mapping session that disables the UI map category until OnStopped
 * re-enables it. On disable the mapper is stopped, events are unsubscribed and user data is saved.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using System.Collections.Generic;
using System;
using Lean.Localization;
using System.Linq;
using System.Collections;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.PlatformHelper;

public class RENDABEXControlRemapping : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Every map lookup uses this category and layout; uiCategory holds the maps that are switched
    /// off while a key is being captured.
    /// </summary>
    private const string category = "Default";
    private const string layout = "Default";
    private const string uiCategory = "UI";
    #endregion

    #region UI Components
    public TextMeshProUGUI controllerNameUIText;
    public TextMeshProUGUI statusUIText;

    public TMP_Dropdown controllerTypes;

    /// <summary>
    /// Both prefabs are instantiated under buttonGroupTransform. Rows are only registered if the
    /// button prefab carries RENDABEXButtonRow.
    /// </summary>
    [SerializeField] private GameObject ButtonRowPrefab;
    [SerializeField] private GameObject AxisRowPrefab;
    [SerializeField] private RectTransform buttonGroupTransform;
    #endregion

    #region Private Data Members
    /// <summary>
    /// Looked up fresh on every access, so it always refers to player 0.
    /// </summary>
    private Player player {
        get { return ReInput.players.GetPlayer(0); }
    }
    /// <summary>
    /// Resolved on every access from the current selection, so it follows dropdown changes. It
    /// returns null whenever no controller is resolved.
    /// </summary>
    private ControllerMap controllerMap {
        get {
            if(controller == null) return null;
            return player.controllers.maps.GetMap(
                controller.type, controller.id, category, layout
                );
        }
    }
    /// <summary>
    /// Callers treat a null result as "no controller". For example, SetSelectedController sets the
    /// id to -1 when a joystick is chosen but none is attached.
    /// </summary>
    private Controller controller {
        get {
            return player.controllers.GetController(selectedControllerType, selectedControllerId);
        }
    }

    /// <summary>
    /// The selection starts on the keyboard with id 0. Only SetSelectedController and
    /// OnDropDownValueChanged change these two fields.
    /// </summary>
    private ControllerType selectedControllerType = ControllerType.Keyboard;

    private int selectedControllerId = 0;
    private InputMapper inputMapper = new InputMapper();
    /// <summary>
    /// Keys are dropdown option indices, so an entry's index maps straight to its controller.
    /// </summary>
    private Dictionary<int, Controller> controllerTypesDict;
    /// <summary>
    /// Each list follows row creation order. A row's position in rows is the index that its click
    /// listeners pass to OnInputFieldClicked.
    /// </summary>
    private List<Row> rows = new List<Row>();
    private List<AxisRow> axisRows = new List<AxisRow>();
    #endregion

    #region Hook Unity Methods

    private void OnEnable() {
        // Until Rewired is ready nothing is subscribed or built. The later -= in OnDisable has no
        // effect for handlers that were never added.
        if(!ReInput.isReady) return;

        // Make sure timeout is set to a reasonable value
        inputMapper.options.timeout = 5;
        // Mouse movement on X and Y is ignored while capturing, so moving the pointer is never
        // taken as the new binding.
        inputMapper.options.ignoreMouseXAxis = true;
        inputMapper.options.ignoreMouseYAxis = true;

        // Subscribe to events
        ReInput.ControllerConnectedEvent += OnControllerConnect;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnect;

        // A successful capture triggers a redraw. Any stop of the session restores the UI maps and
        // clears the status text.
        inputMapper.InputMappedEvent += OnInputMapped;
        inputMapper.StoppedEvent += OnStopped;

        // With no argument this selects entry 0 and redraws. InitializeUI then rebuilds the rows
        // and redraws again with them in place.
        FillControllerDropdown();

        InitializeUI();
    }

    /// <summary>
    /// newValue is a dropdown index, and indices missing from the dictionary are ignored.
    /// SetSelectedController may first reset the id, for example to the first joystick. The next
    /// line then overrides it with the chosen controller's own id before the final redraw.
    /// </summary>
    public void OnDropDownValueChanged(int newValue) {
        Controller c;
        if(controllerTypesDict.TryGetValue(newValue, out c)) {
            SetSelectedController(c.type);
            selectedControllerId = c.id;
            RedrawUI();
        }
    }

    /// <summary>
    /// When newController is given, only the dropdown is moved to its entry. Without it, entry 0 is
    /// shown and applied through OnDropDownValueChanged.
    /// </summary>
    private void FillControllerDropdown(Controller newController = null) {
        controllerTypes.ClearOptions();
        if(controllerTypesDict == null) {
            controllerTypesDict = new Dictionary<int, Controller>();
        }
        else {
            controllerTypesDict.Clear();
        }

        foreach(var controller in ReInput.controllers.Controllers) {

            // The mouse gets no entry of its own because its bindings and sensitivity appear in
            // the keyboard view. Controllers named "TouchController" are skipped as well.
            if(controller.type == ControllerType.Mouse) {
                continue;
            }
            if(controller.name == "TouchController") {

                continue;
            }

            // The key is the option count before the add, which equals the index of the option
            // added next. For example, if the keyboard becomes option 0, the next listed
            // controller becomes option 1.
            controllerTypesDict.Add(controllerTypes.options.Count, controller);
            // The translation key is "CONTROLL/CONTROLLER/" plus the upper-cased controller name.
            // The raw name is used as the fallback text.
            controllerTypes.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("CONTROLL/CONTROLLER/" + controller.name.ToUpper(), controller.name)));
            if(newController != null && newController.id == controller.id) {
                controllerTypes.value = this.controllerTypes.options.Count - 1;
            }
        }
        // This method does not itself call OnDropDownValueChanged on connect. When no controllers
        // are listed, index 0 is not found and the selection stays unchanged.
        if(newController == null) {
            controllerTypes.RefreshShownValue();
            OnDropDownValueChanged(0);
        }
    }

    private void OnDisable() {
        // Any capture still in progress is stopped before the mapper's listeners are removed.
        inputMapper.Stop();
        inputMapper.RemoveAllEventListeners();

        ReInput.ControllerConnectedEvent -= OnControllerConnect;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnect;



        // If no user data store is set, nothing is saved.
        ReInput.userDataStore?.Save();
    }
    #endregion

    #region UI Methods
    /// <summary>
    /// For each button row this builds a main label and an alternate label, each paired with the id
    /// of its element map. The click listeners capture those ids, so clicking a slot replaces that
    /// exact binding. Sliders are then shown only for actions that have an axis binding.
    /// </summary>
    private void RedrawUI() {
        if(controller == null) {
            ClearUI();
            return;
        }

        // Update the controller name label
        controllerNameUIText.text = controller.name;

        // Update input field values
        for(int i = 0; i < rows.Count; i++) {
            var row = rows[i];
            var action = rows[i].action;
            string mainLabel = string.Empty;
            // An id of -1 means the slot has no binding. StartListeningDelayed then finds no
            // element map to replace, so the capture adds a new binding.
            int mainElementMapID = -1;
            string AlternativeLabel = string.Empty;
            int alternativeElementMapID = -1;

            // Rows hidden by an earlier keyboard redraw are made visible again, so switching to a
            // joystick shows the view rows.
            if(row.buttonRowComponent!=null && row.buttonRowComponent.gameObject != null && !row.buttonRowComponent.gameObject.activeSelf) {

                row.buttonRowComponent.gameObject.SetActive(true);
            }

            if(selectedControllerType == ControllerType.Keyboard) {
                // On the keyboard the two view axes get no button rows. Their mouse sensitivity
                // slider is handled further down.
                if(action.name == "VERTICALVIEW" || action.name == "HORIZONTALVIEW") {
                    if(row.buttonRowComponent != null && row.buttonRowComponent.gameObject != null) {
                        row.buttonRowComponent.gameObject.SetActive(false);
                    }
                   
                }

                Player playerReal = player;
                
                // In the keyboard view, bindings from mouse map 0 fill the slots first, and
                // keyboard bindings take whatever is left.
                var mouseMap = playerReal.controllers.maps.GetMap(ControllerType.Mouse, 0, category, layout);
                var keyCodes = mouseMap.ElementMapsWithAction(action.id);
                foreach (var item in keyCodes) {
                    // The name is read while axisRange is temporarily set to this row's range. The
                    // saved range is then written back, so the stored binding itself is not
                    // changed.
                    var range = item.axisRange;
                    if(item.axisType!= AxisType.None) {

                        item.axisRange = row.actionRange;
                    }
                    var elementName = item.elementIdentifierName;
                    if(item.axisType != AxisType.None) {
                        item.axisRange = range;
                    }

                    // The first match becomes the main slot and the second becomes the alternate,
                    // after which the loop stops. For example, a mouse button and a wheel binding
                    // would take both slots.
                    if(string.IsNullOrEmpty(mainLabel)) {

                        mainLabel = elementName;
                        mainElementMapID = item.id;
                    }
                    else {

                        AlternativeLabel = elementName; 
                        alternativeElementMapID = item.id;
                        break;
                    }
                }
            }


            
            // Only element maps that ShowInField accepts for this row's range are used. If mouse
            // bindings already filled both slots, neither branch runs here.
            foreach(var actionElementMap in controllerMap.ElementMapsWithAction(action.id)) {
                if(actionElementMap.ShowInField(row.actionRange)) {
                    if(string.IsNullOrEmpty(mainLabel)) {

                        mainLabel = actionElementMap.elementIdentifierName;
                        mainElementMapID = actionElementMap.id;
                    }
                    else if(string.IsNullOrEmpty(AlternativeLabel)) {

                        AlternativeLabel = actionElementMap.elementIdentifierName;
                        alternativeElementMapID = actionElementMap.id;
                        break;
                    }
                }
            }

            // The text is localized for the current language. Only the alternate text assignment
            // is guarded, so a failure there is just logged.
            if(row.text!=null)
                row.text.text = RENDABEXKeyLocalisation.TranslateKeyboardNames(mainLabel, LeanLocalization.GetFirstCurrentLanguage());
            try {
                row.altText.text = RENDABEXKeyLocalisation.TranslateKeyboardNames(AlternativeLabel, LeanLocalization.GetFirstCurrentLanguage());
            }
            catch(Exception e) {
                Debug.Log("Error: " + e.Message);
            }

            // Old listeners are removed so repeated redraws don't stack handlers. index is copied
            // per iteration because a lambda capturing i would see its final value.
            row.button.onClick.RemoveAllListeners();
            row.altButton.onClick.RemoveAllListeners();
            var index = i;
            row.button.onClick.AddListener(() => this.OnInputFieldClicked(index, mainElementMapID));
            row.altButton.onClick.AddListener(() => this.OnInputFieldClicked(index, alternativeElementMapID));

        }

        // Every slider row is hidden first and shown again only when the controller has an axis
        // binding for its action.
        foreach(var axisRow in axisRows) {
            if(axisRow.slider != null) {
                axisRow.slider.transform.parent.gameObject.SetActive(false);
            }
            var controllerNew = controller;
            // A keyboard has no axes, so the mouse with the same id, which is 0 in the keyboard
            // view, supplies them.
            if(controller.type == ControllerType.Keyboard) {
                controllerNew = player.controllers.GetController(ControllerType.Mouse, selectedControllerId);
            }
            
            if(player.controllers.maps.GetFirstAxisMapWithAction(controllerNew, axisRow.action.id, false) != null) {

                // The cast gives null for a controller without axes. The failure that follows is
                // caught and logged below.
                var controllerWithAxes = controllerNew as ControllerWithAxes; 
                try {

                    // In the keyboard view, VERTICALVIEW stays hidden. HORIZONTALVIEW is turned
                    // into one "Mouse sensitivity" slider that edits mouseXYAxisSensitivity of the
                    // input behavior fetched with ids 0 and 0, instead of an axis calibration.
                    if(selectedControllerType == ControllerType.Keyboard && axisRow.action.name == "VERTICALVIEW") {
                        continue;
                    }
                    if(selectedControllerType == ControllerType.Keyboard && axisRow.action.name == "HORIZONTALVIEW") {

                        if(axisRow.slider == null) {
                            continue;
                        }
                        axisRow.slider.interactable = true;
                        axisRow.slider.transform.parent.gameObject.SetActive(true);
                        axisRow.axisRowComponent.ActionName.text= LeanLocalization.GetTranslationText("CONTROLL/MOUSE SENSITIVITY", "Mouse sensitivity");
                        axisRow.slider.value = ReInput.mapping.GetInputBehavior(0, 0).mouseXYAxisSensitivity;
                        axisRow.slider.onValueChanged.RemoveAllListeners();
                        axisRow.slider.onValueChanged.AddListener((float value) => {
                            try {
                                ReInput.mapping.GetInputBehavior(0, 0).mouseXYAxisSensitivity = value;
                            }
                            catch(Exception e) {
                                Debug.Log("Can not set Mouse sensitivity : " + e.Message);
                            }
                        });
                        continue;
                    }
                    // All other sliders show and edit the sensitivity of the calibrated axis that
                    // the first axis map for the action points to. OnSliderChanged writes to that
                    // same axis.
                    axisRow.axisRowComponent.ActionName.text = LeanLocalization.GetTranslationText("CONTROLL/"+axisRow.label, axisRow.label);
                    axisRow.slider.interactable = true;
                    axisRow.slider.transform.parent.gameObject.SetActive(true);
                    // Get its existing calibration value and use it to update the slider
                    axisRow.slider.value = controllerWithAxes.calibrationMap.GetAxis(player.controllers.maps.GetFirstAxisMapWithAction(controllerNew, axisRow.action.id, false).elementIdentifierId).sensitivity;

                    // This also replaces the listener added in CreateUIRow.
                    axisRow.slider.onValueChanged.RemoveAllListeners();
                    axisRow.slider.onValueChanged.AddListener((float newValue) => this.OnSliderChanged(newValue, axisRow.action));

                }
                catch(Exception e) {

                    Debug.Log("Error: " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Called when no controller resolves. Only the joystick view shows a message, and only the
    /// main binding texts are blanked.
    /// </summary>
    private void ClearUI() {
        if(selectedControllerType == ControllerType.Joystick) {
            controllerNameUIText.text = "No joysticks attached";
        }
        else {
            controllerNameUIText.text = string.Empty;
        }

        for(int i = 0; i < rows.Count; i++) {
            rows[i].text.text = string.Empty;
        }
    }
    #endregion

    #region UI Setup

    private void InitializeUI() {

        // Destroy takes effect at the end of the frame, while the lists below are cleared at once.
        foreach(Transform child in buttonGroupTransform) {
            Destroy(child.gameObject);
        }
        rows.Clear();
        axisRows.Clear();

        // Create rows for each action
        foreach(var action in ReInput.mapping.ActionsInCategory(category)) {
            // Only user-assignable actions in the "Default" category get rows.
            if(action.userAssignable) {
                // Create entries for being mapped full axis, positive or negative
                switch(action.type) {
                    // An axis action gets three entries: Full becomes a slider row, while Positive
                    // and Negative become button rows. For example, "Move" with no positive name
                    // is labeled "Move +".
                    case InputActionType.Axis:
                        // Create an entry for the full axis
                        CreateUIRow(action, AxisRange.Full, action.descriptiveName);

                        // Create an entry for the positive half of the axis
                        CreateUIRow(action, AxisRange.Positive, String.IsNullOrEmpty(action.positiveDescriptiveName)
                            ? action.descriptiveName + " +" : action.positiveDescriptiveName);

                        // Create an entry for the negative half of the axis
                        CreateUIRow(action, AxisRange.Negative, String.IsNullOrEmpty(action.negativeDescriptiveName)
                            ? action.descriptiveName + " -" : action.negativeDescriptiveName);
                        break;
                    case InputActionType.Button:
                        CreateUIRow(action, AxisRange.Positive, action.descriptiveName);
                        break;
                }


            }
        }


        // Fills the new rows for the current selection.
        RedrawUI();
    }


    /// <summary>
    /// Positive and Negative ranges create button rows; Full creates a slider row, except for the
    /// label "ZOOM", which gets none. A button prefab without RENDABEXButtonRow leaves a row that
    /// is never registered.
    /// </summary>
    private void CreateUIRow(InputAction action, AxisRange actionRange, string label) {
        if(actionRange != AxisRange.Full) {
            var child = Instantiate(ButtonRowPrefab, buttonGroupTransform);
            // Keeps the on-screen order the same as the order of rows and axisRows.
            child.transform.SetAsLastSibling();
            var list = child.GetComponent<RENDABEXButtonRow>();
            if(list != null) {
                list.ActionName.text = LeanLocalization.GetTranslationText("CONTROLL/" + label, label);

                rows.Add(new Row() {
                    action = action,
                    actionRange = actionRange,
                    button = list.ActionSetButton,
                    text = list.ActionSetText,
                    altButton = list.ActionSetAltButton,
                    altText = list.ActionSetAltText,
                    buttonRowComponent = list,
                    label = label
                });
            }

            return;
        }
        if(label == "ZOOM") {
            return;
        }
        
        // Create a standard UI row and initialize it

        var child2 = Instantiate(AxisRowPrefab, buttonGroupTransform);
        child2.transform.SetAsLastSibling();
        var list2 = child2.GetComponent<RENDABEXAxisRow>();
        if(list2 != null) {
            list2.ActionName.text = LeanLocalization.GetTranslationText("CONTROLL/" + label, label);
            list2.SensitivitySlider.onValueChanged.RemoveAllListeners();
            // This is an initial listener; RedrawUI later replaces it with one that uses the same
            // action.
            list2.SensitivitySlider.onValueChanged.AddListener((float newValue) => this.OnSliderChanged(newValue, action));

        }

        // If the prefab has no RENDABEXAxisRow, the access to list2 here throws.
        axisRows.Add(new AxisRow() {
            action = action,
            slider = list2.SensitivitySlider,
            axisRowComponent = list2,
            label = label

        });
    }

    /// <summary>
    /// Uses the same lookup as RedrawUI: the keyboard view goes through the mouse, then the first
    /// axis map's element is found in the calibration map. If there is no axis binding, nothing
    /// happens; other failures are logged.
    /// </summary>
    private void OnSliderChanged(float newValue, InputAction action) {
        var controllerNew = controller;
        if(controller.type == ControllerType.Keyboard) {
            controllerNew = player.controllers.GetController(ControllerType.Mouse, selectedControllerId);
        }
        if(player.controllers.maps.GetFirstAxisMapWithAction(controllerNew, action.id, false) != null) {
            var controllerWithAxes = controllerNew as ControllerWithAxes;

            try {
                controllerWithAxes.calibrationMap.GetAxis(player.controllers.maps.GetFirstAxisMapWithAction(controllerNew, action.id, false).elementIdentifierId).sensitivity = newValue;

            }
            catch(Exception e) {
                Debug.Log("Error: " + e.Message);
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// The keyboard and other types reset the id to 0. A joystick takes the first joystick's id, or
    /// -1 when none is attached. The mapper is stopped and the UI redrawn only if the type or id
    /// actually changed. For example, keyboard id 0 to joystick id 3 counts as a change.
    /// </summary>
    private void SetSelectedController(ControllerType controllerType) {
        bool changed = false;
        if(controllerType != selectedControllerType) {
            selectedControllerType = controllerType;
            changed = true;
        }
        int oldControllerId = selectedControllerId;
        if(selectedControllerType == ControllerType.Joystick) {
            if(player.controllers.joystickCount > 0) {
                selectedControllerId = player.controllers.Joysticks[0].id;
            }
            else {
                selectedControllerId = -1;
            }
        }
        else {
            selectedControllerId = 0;
        }
        if(selectedControllerId != oldControllerId) {
            changed = true;
        }

        if(changed) {
            // Stop any mapping process
            inputMapper.Stop();
            // Redraw the UI
            RedrawUI();
        }
    }

    /// <summary>
    /// The integer is cast straight to ControllerType, so it must match that enum's values.
    /// </summary>
    public void OnControllerSelected(int controllerType) {
        SetSelectedController((ControllerType)controllerType);
    }

    /// <summary>
    /// Clicks with an out-of-range row index, or made while no controller resolves, are ignored.
    /// </summary>
    private void OnInputFieldClicked(int index, int actionElementMapToReplaceId) {
        if(index < 0 || index >= rows.Count) return;
        if(controller == null) return;

        StartCoroutine(StartListeningDelayed(index, actionElementMapToReplaceId));
    }

    IEnumerator StartListeningDelayed(int index, int actionElementMapToReplaceId) {
        // Listening begins 0.1 seconds after the click, so the click itself falls before the
        // session starts.
        yield return new WaitForSeconds(0.1f);
        var mapToUse = controllerMap;
        // In the keyboard view, a slot may show a mouse binding whose id is not in the keyboard
        // map.
        var elementMapToReplace = mapToUse.GetElementMap(actionElementMapToReplaceId);
        // On the keyboard view a slot may show a mouse binding, which lives in the mouse map.
        if(elementMapToReplace == null && selectedControllerType == ControllerType.Keyboard) {
            var mouseMap = player.controllers.maps.GetMap(ControllerType.Mouse, 0, category, layout);
            if(mouseMap != null && mouseMap.GetElementMap(actionElementMapToReplaceId) != null) {
                mapToUse = mouseMap;
                elementMapToReplace = mouseMap.GetElementMap(actionElementMapToReplaceId);
            }
        }
        // The mapper captures the next input for this row's action and range. It replaces
        // elementMapToReplace when one was found and adds a new binding otherwise.
        inputMapper.Start(new InputMapper.Context {
            // actionId to map for
            actionId = rows[index].action.id,
            // get the controlmap so that actions can checked for conflicts
            controllerMap = mapToUse,
            // The range of input on the axis we are mapping
            actionRange = rows[index].actionRange,
            // the ActionElementMap to replace, if replacing
            actionElementMapToReplace = elementMapToReplace
        });
        // The UI maps stay off until OnStopped turns them back on.
        player.controllers.maps.SetMapsEnabled(false, uiCategory); // disable UI controls until the user is done assigning
        // The untranslated text stays if the lookup throws.
        statusUIText.text = "Listening...";
        try { statusUIText.text = LeanLocalization.GetTranslationText("CONTROLL/LISTENING"); }
        catch(Exception) { }
    }

    /// <summary>
    /// Rebuilds the list and applies entry 0, so a removed controller can no longer remain
    /// selected.
    /// </summary>
    private void OnControllerDisconnect(ControllerStatusChangedEventArgs obj) {

        FillControllerDropdown();
    }

    /// <summary>
    /// Rebuilds the list and points the dropdown at the new controller without changing the
    /// selection fields.
    /// </summary>
    private void OnControllerConnect(ControllerStatusChangedEventArgs obj) {

        FillControllerDropdown(obj.controller);

    }

    /// <summary>
    /// Shows the new binding, then tells RENDABEXUiEvents through UpdateHowTo.
    /// </summary>
    private void OnInputMapped(InputMapper.InputMappedEventData data) {

        RedrawUI();
        RENDABEXUiEvents.UpdateHowTo();

    }

    /// <summary>
    /// Runs however the session ends. It restores the UI maps disabled in StartListeningDelayed.
    /// </summary>
    private void OnStopped(InputMapper.StoppedEventData data) {
        // we are done mapping
        statusUIText.text = String.Empty;
        player.controllers.maps.SetMapsEnabled(true, uiCategory);
    }

    #endregion



    #region Helper Classes
    /// <summary>
    /// One entry per button row. action and actionRange identify the slot being remapped, and
    /// buttonRowComponent is used to hide or show the row.
    /// </summary>
    class Row {
        public InputAction action;
        public AxisRange actionRange;
        public Button button;
        public Button altButton;
        public TextMeshProUGUI text;
        public TextMeshProUGUI altText;
        public RENDABEXButtonRow buttonRowComponent;
        public string label;

    }
    /// <summary>
    /// One entry per full-axis slider row. Visibility is set on the slider's parent object, not on
    /// the slider itself.
    /// </summary>
    class AxisRow {
        public InputAction action;
        public Slider slider;
        public RENDABEXAxisRow axisRowComponent;
        public string label;

    }
    #endregion
}
