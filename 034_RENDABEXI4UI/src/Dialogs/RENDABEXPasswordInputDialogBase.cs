/*
 * Runs a login dialog with username and password fields, a remember toggle, and OK, Cancel and
 * Exit buttons. In Awake, each button is hooked to a private handler, and each of those handlers
 * raises a delegate and then hides the dialog. Each delegate is in turn subscribed to an abstract
 * method that a subclass implements. The Set methods replace all listeners on their button,
 * PreventDefault detaches the buttons, and RestoreDefault reattaches them.
 */
using System;
using RENDABEX.I4.UI.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.I4.UI.Dialogs {
    /// <summary>
    /// Dialog for Logging in a user.
    /// </summary>
    [RequireComponent(typeof(RENDABEXOnEscController))]
    public abstract class RENDABEXPasswordInputDialogBase : RENDABEXDialogBase {
        [Header("Dialog OK Button")]
        public Button OKButton;
        public TMPro.TMP_Text OKButtonLabel;
        /// <summary>
        /// Gets the username, the password after any EncryptFunction, and the toggle state; Awake
        /// subscribes OnDialogOk.
        /// </summary>
        public Action<string, string, bool> OnOK;

        [Header("Dialog Cancel Button")]
        public Button CancelButton;
        public TMPro.TMP_Text CancelButtonLabel;
        public Action OnCancel;

        [Header("Dialog Exit Button")]
        public Button ExitButton;
        public Action OnExit;

        [Header("Text Input Settings")]
        public TMPro.TMP_InputField UsernameInputFieldComponent;
        public TMPro.TMP_InputField PasswordInputFieldComponent;

        [Header("Toggle Button")]
        public Toggle RememberLoginToggle;
        public TMPro.TMP_Text RememberLoginToggleLabel;

        /// <summary>
        /// When set, this maps the raw password text to the string passed to OnOK; when null, the
        /// text is passed unchanged.
        /// </summary>
        public Func<string, string> EncryptFunction;
        internal RENDABEXOnEscController OnEscController;

        /// <summary>
        /// Called when the Ok button is pressed.
        /// </summary>
        /// <param name="username">Username given via input field</param>
        /// <param name="password">Password given via input field</param>
        /// <param name="isOn">Checkbox value</param>
        public abstract void OnDialogOk(string username, string password, bool isOn);

        /// <summary>
        /// Called when the exit button was pressed.
        /// </summary>
        public abstract void OnDialogExit();

        /// <summary>
        /// Called when the cancel button was pressed.
        /// </summary>
        public abstract void OnDialogCancel();

        /// <summary>
        /// Awake runs before Start, so OnEscController is null until here, which is why Update
        /// checks it first.
        /// </summary>
        private void Start() {
            OnEscController = GetComponent<RENDABEXOnEscController>();
        }

        private void Awake() {
            OnOK += OnDialogOk;
            OnExit += OnDialogExit;
            OnCancel += OnDialogCancel;

            OKButton.onClick.AddListener(OK);
            ExitButton.onClick.AddListener(Exit);
            CancelButton.onClick.AddListener(Cancel);

            // Applies the inspector-set Type so the background and the Exit button match it from
            // the start.
            SetType(Type);
        }

        /// <summary>
        /// Password is kept in a field rather than a local, so the callback added by SetOnDialogOk,
        /// which runs after this listener, reads the same transformed value.
        /// </summary>
        private void OK() {
            Password = PasswordInputFieldComponent.text;

            if (EncryptFunction != null) {
                Password = EncryptFunction(Password);
            }

            OnOK?.Invoke(UsernameInputFieldComponent.text, Password, RememberLoginToggle.isOn);
            Close();
        }

        private void Cancel() {
            OnCancel?.Invoke();
            Close();
        }

        private void Exit() {
            OnExit?.Invoke();
            Close();
        }

        /// <summary>
        /// MODAL shows the background and hides Exit, and DEFAULT does the reverse; any other value
        /// changes nothing.
        /// </summary>
        public override void SetType(RENDABEXDialogType type) {
            switch (type) {
                case RENDABEXDialogType.MODAL:
                    BackgroundImage.enabled = true;
                    ExitButton.gameObject.SetActive(false);
                    break;
                case RENDABEXDialogType.DEFAULT:
                    BackgroundImage.enabled = false;
                    ExitButton.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the button listeners are removed; the delegates keep their subscribers, so invoking
        /// OnOK from code still reaches OnDialogOk.
        /// </summary>
        public override void PreventDefault() {
            OKButton.onClick.RemoveListener(OK);
            ExitButton.onClick.RemoveListener(Exit);
            CancelButton.onClick.RemoveListener(Cancel);
        }

        /// <summary>
        /// Removing each handler before adding it keeps it subscribed once, even though Awake
        /// already added it.
        /// </summary>
        public override void RestoreDefault() {
            OnOK -= OnDialogOk;
            OnOK += OnDialogOk;
            OnExit -= OnDialogExit;
            OnExit += OnDialogExit;
            OnCancel -= OnDialogCancel;
            OnCancel += OnDialogCancel;

            OKButton.onClick.AddListener(OK);
            ExitButton.onClick.AddListener(Exit);
            CancelButton.onClick.AddListener(Cancel);
        }

        public override void Open() {
            gameObject.SetActive(true);
        }

        public override void Close() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A null method is ignored. Otherwise every listener on the button is cleared, then OK is
        /// added first so that Password is set before method reads it.
        /// </summary>
        public void SetOnDialogOk(UnityEngine.Events.UnityAction<string, string, bool> method) {
            if (method == null) {
                return;
            }

            OKButton.onClick.RemoveAllListeners();
            OKButton.onClick.AddListener(OK);
            OKButton.onClick.AddListener(() => {
                method(UsernameInputFieldComponent.text, Password, RememberLoginToggle.isOn);
            });
        }

        public void SetOnDialogExit(UnityEngine.Events.UnityAction method) {
            if (method == null) {
                return;
            }

            ExitButton.onClick.RemoveAllListeners();
            ExitButton.onClick.AddListener(Exit);
            ExitButton.onClick.AddListener(method);
        }

        public void SetOnDialogCancel(UnityEngine.Events.UnityAction method) {
            if (method == null) {
                return;
            }

            CancelButton.onClick.RemoveAllListeners();
            CancelButton.onClick.AddListener(Cancel);
            CancelButton.onClick.AddListener(method);
        }

        /// <summary>
        /// Starts empty and holds the value from the most recent OK press.
        /// </summary>
        private string Password = "";

        void Update() {
            if (OnEscController) {
                // The escape controller is enabled only when neither input field has focus.
                OnEscController.enabled = !UsernameInputFieldComponent.isFocused & !PasswordInputFieldComponent.isFocused;
            }
        }
    }
}
