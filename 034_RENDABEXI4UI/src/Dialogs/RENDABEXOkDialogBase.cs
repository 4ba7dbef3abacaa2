namespace RENDABEX.I4.UI.Dialogs {
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using TMPro;

    /// <summary>
    /// General Ok Dialog Class Define and govern the behaviour. There are 3 main types of templates available as RENDABEXDialogType: NODE, WORLD, DEFAULT
    /// </summary>
    public abstract class RENDABEXOkDialogBase : RENDABEXDialogBase {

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
        /// Function called when dialog Ok button is clicked, by default hides the dialog.
        /// </summary>
        public System.Action OnOK;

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
        /// Runs on OK before the dialog closes.
        /// </summary>
        public abstract void OnDialogOk();

        public abstract void OnDialogExit();

        void Start () { }

        /// <summary>
        /// Handlers are combined with anything assigned to OnOK or OnExit before Awake.
        /// </summary>
        void Awake () {
            OnOK += OnDialogOk;
            OnExit += OnDialogExit;

            OKButton.onClick.AddListener (OK);
            ExitButton.onClick.AddListener (Exit);
            // Applies the layout for the inspector-selected Type.
            SetType (Type);
        }

        /// <summary>
        /// The dialog closes after OnOK whether or not it is null.
        /// </summary>
        private void OK () {
            if (OnOK != null)
                OnOK ();
            Close ();
        }

        private void Exit () {
            if (OnExit != null)
                OnExit ();
            Close ();
        }

        /// <summary>
        /// NODE shows the background and hides Exit; DEFAULT does the reverse; other types change
        /// nothing.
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

        /// <summary>
        /// Only stops the buttons from calling OK and Exit; the delegates are untouched.
        /// </summary>
        public override void PreventDefault () {
            OKButton.onClick.RemoveListener (OK);
            ExitButton.onClick.RemoveListener (Exit);
        }

        /// <summary>
        /// Calling this without an earlier PreventDefault attaches each button listener a second
        /// time.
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

        /// <summary>
        /// A null method keeps the current listeners; otherwise every earlier extra listener is
        /// removed.
        /// </summary>
        public void SetOnDialogOk (UnityAction method) {
            if (method == null)
                return;

            OKButton.onClick.RemoveAllListeners ();
            OKButton.onClick.AddListener (OK);
            OKButton.onClick.AddListener (method);
        }

        public void SetOnDialogExit (UnityAction method) {
            if (method == null)
                return;

            ExitButton.onClick.RemoveAllListeners ();
            ExitButton.onClick.AddListener (Exit);
            ExitButton.onClick.AddListener (method);
        }

    }

}
