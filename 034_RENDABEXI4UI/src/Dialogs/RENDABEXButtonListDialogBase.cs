/*
 * Builds a dialog whose body is a list of buttons generated from a dictionary keyed by id,
 * alongside fixed OK and Exit buttons. Awake adds the abstract OnDialogOk and OnDialogExit to the
 * OnOK and OnExit delegates, wires the buttons to OK and Exit (each runs its delegate, then
 * Close), applies the layout type and spawns any entries already in ButtonList. Every spawned
 * button is recorded in instantiatedButtons so that DestroyAllButtons and SetButtonListObjects can
 * tear the list down and rebuild it. PreventDefault and RestoreDefault detach and reattach the OK
 * and Exit listeners.
 */
namespace RENDABEX.I4.UI.Dialogs {
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Image = UnityEngine.UI.Image;

    /// <summary>
    /// Controls the dialog and shows a list of Buttons provided.
    /// </summary>

    public abstract class RENDABEXButtonListDialogBase : RENDABEXDialogBase {

        /// <summary>
        /// Ok Button inherit
        /// </summary>
        [Header ("Dialog OK Button")]
        public Button OKButton;

        /// <summary>
        /// Ok Button Label inherit
        /// </summary>
        public TMP_Text OKButtonLabel;

        /// <summary>
        /// Function called when dialog Ok button is clicked.
        /// </summary>
        public System.Action OnOK;

        /// <summary>
        /// Each tuple of ButtonList must be called Button Object for the dialog
        /// </summary>
        [System.Serializable] public struct RENDABEXButtonListObject {
            public string Label;
            public Texture Icon;
            public UnityAction Callback;
        }

        [Header ("List of Buttons")]
        /// <summary>
        /// Single button tuple object
        /// </summary>
        public GameObject ButtonListObjectPrefab;

        public GameObject ButtonListContainer;

        /// <summary>
        /// List of Buttons to be called for this dialog.
        /// </summary>
        public Dictionary<string, RENDABEXButtonListObject> ButtonList;

        /// <summary>
        /// Exit Button
        /// </summary>
        [Header ("Dialog Exit Button")]
        public Button ExitButton;

        /// <summary>
        /// Function called when dialog Exit button is clicked.
        /// </summary>
        public System.Action OnExit;

        /// <summary>
        /// Keyed by the same ids as the source dictionary. It is cleared before each rebuild, so an
        /// id can be added only once per build.
        /// </summary>
        internal Dictionary<string, GameObject> instantiatedButtons;

        public abstract void OnDialogOk();

        public abstract void OnDialogExit();

        void Start () { }

        void Awake () {
            // This must be created before DestroyAllButtons runs below, because that method
            // iterates over it.
            instantiatedButtons = new Dictionary<string, GameObject> ();

            OnOK += OnDialogOk;
            OnExit += OnDialogExit;

            OKButton.onClick.AddListener (OK);
            ExitButton.onClick.AddListener (Exit);

            SetType (Type);

            DestroyAllButtons ();
            if (ButtonList == null)
                return;

            foreach (var button in ButtonList) {

                var buttonObject = button.Value;
                var key = button.Key;

                InstantiateButton (key, buttonObject);

            }
        }

        void OK () {
            if (OnOK != null)
                OnOK ();

            Close ();
        }

        void Exit () {
            if (OnExit != null)
                OnExit ();

            Close ();
        }

        /// <summary>
        /// A list button reports through OnExit rather than OnOK. Choosing any entry therefore runs
        /// the exit handlers and closes the dialog.
        /// </summary>
        private void ButtonListDefault () {
            if (OnExit != null)
                OnExit ();

            Close ();
        }

        /// <summary>
        /// Types other than NODE and DEFAULT fall through the switch, leaving the background image
        /// and the Exit button as they were.
        /// </summary>
        public override void SetType (RENDABEXDialogType type) {
            switch (type) {

                case RENDABEXDialogType.NODE:
                BackgroundImage.enabled = true;
                ExitButton.gameObject.SetActive (false);
                break;

                case RENDABEXDialogType.DEFAULT:
                BackgroundImage.enabled = false;
                ExitButton.gameObject.SetActive (true);
                break;

            }
        }

        public override void PreventDefault () {
            OKButton.onClick.RemoveListener (OK);
            ExitButton.onClick.RemoveListener (Exit);
        }

        /// <summary>
        /// The -= before each += keeps exactly one subscription of each handler on the delegates.
        /// The button listeners are added without removing them first, so calling this without an
        /// earlier PreventDefault makes each click fire OK or Exit twice.
        /// </summary>
        public override void RestoreDefault () {
            OnOK -= OnDialogOk;
            OnOK += OnDialogOk;
            OnExit -= OnDialogExit;
            OnExit += OnDialogExit;

            OKButton.onClick.AddListener (OK);
            ExitButton.onClick.AddListener (Exit);
        }

        public override void Open () {
            base.Open ();
            gameObject.SetActive (true);
        }

        public override void Close () {
            base.Close ();
            gameObject.SetActive (false);
        }

        private void InstantiateButton (string id, RENDABEXButtonListObject button) {
            var buttonObject = Instantiate (ButtonListObjectPrefab);
            buttonObject.transform.parent = ButtonListContainer.transform;
            var buttonObjectText = buttonObject.GetComponentInChildren<TMP_Text> ();
            var buttonObjectIcon = buttonObject.GetComponentInChildren<RawImage> ();
            var buttonObjectButton = buttonObject.GetComponentInChildren<Button> ();

            buttonObjectText.text = button.Label;

            // This uses UnityEngine.Object's bool conversion, so both a null texture and a
            // destroyed texture hide the icon object instead of assigning it.
            if (button.Icon != false) {
                buttonObjectIcon.texture = button.Icon;
            } else {
                buttonObjectIcon.gameObject.SetActive (false);
            }
            // Listeners run in the order they were added. The dialog's exit handling and Close
            // happen before the entry's own Callback runs.
            buttonObjectButton.onClick.AddListener (ButtonListDefault);
            buttonObjectButton.onClick.AddListener (button.Callback);

            instantiatedButtons.Add (id, buttonObject);
        }

        private void DestroyAllButtons () {

            foreach (var button in instantiatedButtons.Values) {
                Destroy (button);
            }

            instantiatedButtons.Clear ();
        }

        /// <summary>
        /// RemoveAllListeners also drops any listener added elsewhere. OK is re-added first, so
        /// OnOK and Close run before the given method. A null method leaves the current listeners
        /// untouched.
        /// </summary>
        public void SetOnDialogOk (UnityAction method) {
            if (method == null)
                return;

            OKButton.onClick.RemoveAllListeners ();
            OKButton.onClick.AddListener (OK);
            OKButton.onClick.AddListener (method);
        }

        /// <summary>
        /// Works the same way for the Exit button: Exit, and with it OnExit and Close, runs before
        /// the supplied method.
        /// </summary>
        public void SetOnDialogExit (UnityAction method) {
            if (method == null)
                return;

            ExitButton.onClick.RemoveAllListeners ();
            ExitButton.onClick.AddListener (Exit);
            ExitButton.onClick.AddListener (method);
        }

        /// <summary>
        /// A null list keeps the current buttons. Otherwise the old buttons are destroyed, the new
        /// ones are spawned, and the dictionary reference is stored in ButtonList.
        /// </summary>
        public void SetButtonListObjects (Dictionary<string, RENDABEXButtonListObject> buttonList) {
            if (buttonList == null)
                return;

            DestroyAllButtons ();
            foreach (var button in buttonList) {
                var buttonObject = button.Value;
                var key = button.Key;

                InstantiateButton (key, buttonObject);
            }
            ButtonList = buttonList;
        }

        /// <summary>
        /// An empty or null message hides the message's parent object and clears the text, so no
        /// blank area is shown.
        /// </summary>
        public void SetDialogMessageText (string message) {
            if (string.IsNullOrEmpty (message)) {
                Message.transform.parent.gameObject.SetActive (false);
                Message.text = "";
                return;
            }
            Message.transform.parent.gameObject.SetActive (true);
            Message.text = message;
        }
    }
}
