namespace RENDABEX.I4.UI.Dialogs {
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using TMPro;

    /// <summary>
    /// General OK Canel Dialog Class Define and govern the behaviour. There are 3 main types of templates available as RENDABEXDialogType: NODE, WORLD, DEFAULT
    /// </summary>
    public abstract class RENDABEXOkCancelDialogBase : RENDABEXDialogBase {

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
        /// Cancel Button
        /// </summary>
        [Header ("Dialog Cancel Button")]
        public Button CancelButton;

        /// <summary>
        /// Cancel Button Label inherit
        /// </summary>
        public TMP_Text CancelButtonLabel;

        /// <summary>
        /// Function called when dialog Cancel button is clicked.
        /// </summary>
        public System.Action OnCancel;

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

        public abstract void OnDialogCancel();

        void Start () { }

        /// <summary>
        /// Each handler joins its delegate before the button listeners that call it are attached.
        /// </summary>
        void Awake () {

            OnOK += OnDialogOk;
            OnExit += OnDialogExit;
            OnCancel += OnDialogCancel;

            OKButton.onClick.AddListener (OK);
            ExitButton.onClick.AddListener (Exit);
            CancelButton.onClick.AddListener (Cancel);

            // Types other than NODE and DEFAULT keep the prefab's own background and Exit state.
            SetType (Type);
        }

        /// <summary>
        /// The handlers run first and the dialog closes even if a handler sets OnOK to null.
        /// </summary>
        private void OK () {
            if (OnOK != null)
                OnOK ();

            Close ();
        }

        private void Cancel () {
            if (OnCancel != null)
                OnCancel ();

            Close ();
        }

        private void Exit () {
            if (OnExit != null)
                OnExit ();

            Close ();
        }

        /// <summary>
        /// Only the NODE and DEFAULT types change the layout; any other value leaves it untouched.
        /// </summary>
        public override void SetType (RENDABEXDialogType type) {
            switch (type) {
                case RENDABEXDialogType.NODE:
                BackgroundImage.enabled = true;
                ExitButton.gameObject.SetActive (false);
                break;

                case RENDABEXDialogType.DEFAULT:
                ExitButton.gameObject.SetActive (true);
                BackgroundImage.enabled = false;
                break;

            }
        }

        /// <summary>
        /// Only detaches the button listeners; the delegates stay subscribed.
        /// </summary>
        public override void PreventDefault () {
            OKButton.onClick.RemoveListener (OK);
            ExitButton.onClick.RemoveListener (Exit);
            CancelButton.onClick.RemoveListener (Cancel);
        }

        public override void RestoreDefault () {
            OnOK -= OnDialogOk;
            OnOK += OnDialogOk;
            OnExit -= OnDialogExit;
            OnExit += OnDialogExit;
            OnCancel -= OnDialogCancel;
            OnCancel += OnDialogCancel;

            OKButton.onClick.AddListener (OK);
            ExitButton.onClick.AddListener (Exit);
            CancelButton.onClick.AddListener (Cancel);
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
        /// Drops every previous OK listener, including ones added outside this class, and keeps OK
        /// first.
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

        /// <summary>
        /// A later call replaces the method set by an earlier one.
        /// </summary>
        public void SetOnDialogCancel (UnityAction method) {
            if (method == null)
                return;

            CancelButton.onClick.RemoveAllListeners ();
            CancelButton.onClick.AddListener (Cancel);
            CancelButton.onClick.AddListener (method);
        }
    }
}
