/*
 * Creates dialogs from the templates set in the inspector. Every Show method clones a template
 * through Create, fills in the title, message and type, sets the button labels, wraps the caller's
 * UnityAction callbacks into the dialog's Action handlers and calls Open last. The manager keeps a
 * reference only to the progress dialog. SetProgressDialog updates that dialog and
 * CloseProgressDialog closes it, and opening a new progress dialog closes the previous one first.
 * Instance is static and falls back to a scene search when it is asked for before Awake ran.
 */
namespace RENDABEX.I4.UI.Dialogs {
    using System;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Shows the program's dialogs: each Show call makes a dialog from its template under the
    /// dialog parent, fills in its texts and hands the callbacks on to it. One progress dialog
    /// at a time.
    /// </summary>
    public class RENDABEXDialogManager : MonoBehaviour {
        /// <summary>
        /// Static, so every caller reaches the same manager. It is set by the first Awake or by the
        /// first successful Instance lookup.
        /// </summary>
        private static RENDABEXDialogManager instance;

        /// <summary>
        /// When nothing is registered, the scene is searched, for example when another object's
        /// Awake ran first. A null result is not cached, so the next call searches again.
        /// </summary>
        public static RENDABEXDialogManager Instance {
            get {
                if (instance == null) {
                    instance = FindObjectOfType<RENDABEXDialogManager> ();
                }
                return instance;
            }
        }

        [Header ("Dialog Templates")]
        public RENDABEXOkDialog OkDialogPrefab;
        public RENDABEXOkCancelDialog OkCancelDialogPrefab;
        public RENDABEXTextInputDialog TextInputDialogPrefab;
        public RENDABEXPasswordInputDialog PasswordInputDialogPrefab;
        public RENDABEXButtonListDialog ButtonListDialogPrefab;
        public RENDABEXProgressBarDialog ProgressDialogPrefab;

        [Tooltip ("Where the dialogs are placed; this object when empty.")]
        public Transform DialogParent;

        private RENDABEXProgressBarDialog progressDialog;

        /// <summary>
        /// Only the first manager to wake registers itself. A later one leaves the existing
        /// instance in place.
        /// </summary>
        void Awake () {
            if (instance == null) {
                instance = this;
            }
        }

        /// <summary>
        /// The static reference is cleared only when this object is the registered one, so
        /// destroying a second manager does not unregister the first.
        /// </summary>
        void OnDestroy () {
            if (instance == this) {
                instance = null;
            }
        }

        /// <summary>
        /// The clone goes under DialogParent, or under this manager's transform when DialogParent
        /// is unset. The dialog is not opened here, so callers can set labels and handlers before
        /// calling Open.
        /// </summary>
        private T Create<T> (T template, string title, string message, RENDABEXDialogType type) where T : RENDABEXDialogBase {
            T dialog = Instantiate (template, DialogParent != null ? DialogParent : transform);
            dialog.Title.text = title;
            dialog.Message.text = message;
            dialog.Type = type;
            dialog.SetType (type);
            return dialog;
        }

        /// <summary>
        /// Turns an optional UnityAction into the Action the dialogs expect. Null stays null, so +=
        /// adds no handler for a callback the caller left out.
        /// </summary>
        private static Action Handler (UnityAction action) => action != null ? action.Invoke : null;

        private static Action<string> Handler (UnityAction<string> action) => action != null ? action.Invoke : null;

        private static Action<string, string, bool> Handler (UnityAction<string, string, bool> action) => action != null ? action.Invoke : null;

        /// <summary>
        /// The placeholder text changes only when the placeholder graphic is a TextMeshPro text.
        /// Any other graphic keeps its template text.
        /// </summary>
        private static void SetPlaceholder (TMP_InputField field, string placeholder) {
            if (field.placeholder is TMP_Text text) {
                text.text = placeholder;
            }
        }

        public void ShowOkDialog (string title, string message, string ok = "OK", UnityAction onOk = null, UnityAction onExit = null, RENDABEXDialogType type = RENDABEXDialogType.DEFAULT) {
            var dialog = Create (OkDialogPrefab, title, message, type);
            dialog.OKButtonLabel.text = ok;
            // The manager keeps no reference to this dialog. The dialog's own Close destroys it.
            dialog.OnOK += Handler (onOk);
            dialog.OnExit += Handler (onExit);
            dialog.Open ();
        }

        public void ShowOkCancelDialog (string title, string message, string ok, string cancel, UnityAction onOk, UnityAction onCancel = null, UnityAction onExit = null, RENDABEXDialogType type = RENDABEXDialogType.DEFAULT) {
            var dialog = Create (OkCancelDialogPrefab, title, message, type);
            dialog.OKButtonLabel.text = ok;
            dialog.CancelButtonLabel.text = cancel;
            dialog.OnOK += Handler (onOk);
            dialog.OnCancel += Handler (onCancel);
            dialog.OnExit += Handler (onExit);
            dialog.Open ();
        }

        public void ShowTextInputDialog (string title, string message, string placeholder, string ok, string cancel, UnityAction<string> onOk, UnityAction onCancel, UnityAction onExit,
            RENDABEXDialogType type = RENDABEXDialogType.DEFAULT, TMP_InputField.ContentType contentType = TMP_InputField.ContentType.Standard) {
            var dialog = Create (TextInputDialogPrefab, title, message, type);
            dialog.OKButtonLabel.text = ok;
            dialog.CancelButtonLabel.text = cancel;
            // The content type is set first, so for example Password masks what the user types.
            // The field is then emptied even if the template holds text.
            dialog.InputField.contentType = contentType;
            dialog.InputField.text = "";
            SetPlaceholder (dialog.InputField, placeholder);
            // OnTextOK receives the callback instead of OnOK, because OnTextOK passes the field's
            // text to onOk.
            dialog.OnTextOK += Handler (onOk);
            dialog.OnCancel += Handler (onCancel);
            dialog.OnExit += Handler (onExit);
            dialog.Open ();
        }

        public void ShowPasswordInputDialog (string title, string usernamePlaceholder, string passwordPlaceholder, string ok, string cancel,
            UnityAction<string, string, bool> onOk, UnityAction onCancel, UnityAction onExit, RENDABEXDialogType type = RENDABEXDialogType.DEFAULT) {
            // The password dialog takes no message, so an empty one is passed.
            var dialog = Create (PasswordInputDialogPrefab, title, "", type);
            dialog.OKButtonLabel.text = ok;
            dialog.CancelButtonLabel.text = cancel;
            SetPlaceholder (dialog.UsernameInputFieldComponent, usernamePlaceholder);
            SetPlaceholder (dialog.PasswordInputFieldComponent, passwordPlaceholder);
            dialog.OnOK += Handler (onOk);
            dialog.OnCancel += Handler (onCancel);
            dialog.OnExit += Handler (onExit);
            dialog.Open ();
        }

        /// <summary>
        /// The close button carries closeLabel and calls onOk, or onExit when there is no onOk;
        /// onExit also runs when a list button or the exit button closes the dialog.
        /// </summary>
        public void ShowButtonListDialog (string title, string message, string closeLabel, UnityAction onExit, UnityAction onOk,
            Dictionary<string, RENDABEXButtonListDialogBase.RENDABEXButtonListObject> buttons, RENDABEXDialogType type = RENDABEXDialogType.DEFAULT) {
            var dialog = Create (ButtonListDialogPrefab, title, message, type);
            dialog.SetDialogMessageText (message);
            dialog.OKButtonLabel.text = closeLabel;
            // Without onOk, the close button runs onExit; with neither callback, it gets no
            // handler. For example, with onOk null and onExit set, both the close button and the
            // exit call onExit.
            dialog.OnOK += Handler (onOk ?? onExit);
            dialog.OnExit += Handler (onExit);
            dialog.SetButtonListObjects (buttons);
            dialog.Open ();
        }

        public void ShowProgressDialog (string title, string message, string cancelLabel, string progressLabel, UnityAction onExit, UnityAction onCancel) {
            // Closing the previous progress dialog first keeps at most one open.
            CloseProgressDialog ();
            progressDialog = Create (ProgressDialogPrefab, title, message, RENDABEXDialogType.DEFAULT);
            progressDialog.CancelButtonLabel.text = cancelLabel;
            progressDialog.OnExit += Handler (onExit);
            progressDialog.OnCancel += Handler (onCancel);
            // Progress starts at 0 with the given label. Later values come through
            // SetProgressDialog.
            progressDialog.SetProgress (0f, progressLabel);
            progressDialog.Open ();
        }

        /// <summary>
        /// Does nothing when no progress dialog is held. A null title or message keeps the current
        /// text, while progressLabel is passed on as given, null included.
        /// </summary>
        public void SetProgressDialog (float progress, string progressLabel = null, string title = null, string message = null) {
            if (progressDialog == null) {
                return;
            }
            if (title != null) {
                progressDialog.Title.text = title;
            }
            if (message != null) {
                progressDialog.Message.text = message;
            }
            progressDialog.SetProgress (progress, progressLabel);
        }

        public void CloseProgressDialog () {
            // Once a dialog that closed itself has been destroyed, it compares equal to null under
            // Unity's object equality, so Close is skipped. The field is cleared in either case.
            if (progressDialog != null) {
                progressDialog.Close ();
            }
            progressDialog = null;
        }
    }
}
