/*
 * Holds the concrete dialogs the dialog manager creates. Each overrides its base's hooks, mostly
 * with empty bodies. Each Close runs the base Close and then destroys the whole game object, so
 * every Show call works on a fresh clone of the template. Only the text input dialog adds
 * behaviour: its OK hook passes the input field's text to OnTextOK.
 */
namespace RENDABEX.I4.UI.Dialogs {
    using System;
    using TMPro;

    /// <summary>
    /// The dialogs the manager shows. Each is made from its template for one question and is
    /// removed when it closes.
    /// </summary>
    public class RENDABEXOkDialog : RENDABEXOkDialogBase {
        public override void OnDialogOk () { }

        public override void OnDialogExit () { }

        /// <summary>
        /// The base Close runs before Destroy. Unity carries out the destruction at the end of the
        /// frame, so the object still exists for the rest of this frame.
        /// </summary>
        public override void Close () {
            base.Close ();
            Destroy (gameObject);
        }
    }

    public class RENDABEXOkCancelDialog : RENDABEXOkCancelDialogBase {
        public override void OnDialogOk () { }

        public override void OnDialogExit () { }

        public override void OnDialogCancel () { }

        public override void Close () {
            base.Close ();
            Destroy (gameObject);
        }
    }

    /// <summary>
    /// An OK/Cancel dialog with one text field; OK hands the typed text on.
    /// </summary>
    public class RENDABEXTextInputDialog : RENDABEXOkCancelDialogBase {
        public TMP_InputField InputField;

        /// <summary>
        /// Set by the manager. When it is null, OK passes no text anywhere.
        /// </summary>
        public Action<string> OnTextOK;

        /// <summary>
        /// The text is read at the moment this hook runs, not as the user types.
        /// </summary>
        public override void OnDialogOk () {
            OnTextOK?.Invoke (InputField.text);
        }

        public override void OnDialogExit () { }

        public override void OnDialogCancel () { }

        public override void Close () {
            base.Close ();
            Destroy (gameObject);
        }
    }

    public class RENDABEXPasswordInputDialog : RENDABEXPasswordInputDialogBase {
        public override void OnDialogOk (string username, string password, bool isOn) { }

        public override void OnDialogExit () { }

        public override void OnDialogCancel () { }

        public override void Close () {
            base.Close ();
            Destroy (gameObject);
        }
    }

    public class RENDABEXButtonListDialog : RENDABEXButtonListDialogBase {
        public override void OnDialogOk () { }

        public override void OnDialogExit () { }

        public override void Close () {
            base.Close ();
            Destroy (gameObject);
        }
    }

    public class RENDABEXProgressBarDialog : RENDABEXProgressDialogBase {
        public override void OnProgressFinished () { }

        public override void OnProgressExit () { }

        public override void OnProgressCancel () { }

        /// <summary>
        /// After destruction, the manager's stored reference to this dialog compares equal to null,
        /// so SetProgressDialog stops updating it.
        /// </summary>
        public override void Close () {
            base.Close ();
            Destroy (gameObject);
        }
    }
}
