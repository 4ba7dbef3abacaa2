using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RENDABEX.I4.UI.Dialogs {
    /// <summary>
    /// Shared dialog base that saves the cursor state on Open and puts it back on Close.
    /// </summary>
    public abstract class RENDABEXDialogBase : MonoBehaviour {
        [Header("Dialog Type")]
        public RENDABEXDialogType Type = RENDABEXDialogType.DEFAULT;

        [Header("Dialog Content")]
        public TMP_Text Title;
        public TMP_Text Message;

        [Header("Background Image used for Modality")]
        [Tooltip("This Backgrond Image is set on when the Dialogtype is set to Modal.")]
        public Image BackgroundImage;

        private bool CursorVisibility;
        private CursorLockMode CursorLockState;


        /// <summary>
        /// Changes the behaviour of the DialogEvents to the settings of only in code behaviour.
        /// </summary>
        public abstract void PreventDefault();

        /// <summary>
        /// Changes the behaviour of the DialogEvents to the settings set by the inspector.
        /// </summary>
        public abstract void RestoreDefault();

        /// <summary>
        /// Sets the Type of the DialogPrefab during Runtime.
        /// </summary>
        /// <param name="type">The DialogType to set.</param>
        public abstract void SetType(RENDABEXDialogType type);

        /// <summary>
        /// Opens the dialog, should be called when the data model, e.g. dialog fsm is on the right state
        /// </summary>
        public virtual void Open() {
            // Save before overriding so Close can restore whatever the game had set, such as a
            // locked, hidden cursor during play.
            CursorVisibility = Cursor.visible;
            Cursor.visible = true;
            CursorLockState = Cursor.lockState;
            Cursor.lockState = CursorLockMode.None;
        }

        /// <summary>
        /// Closes the dialog, should be called when the data modell, e.g. dialog fsm is on the right state.
        /// </summary>
        public virtual void Close() {
            // Without a prior Open these fields still hold their defaults, so the cursor ends up
            // hidden and unlocked.
            Cursor.visible = CursorVisibility;
            Cursor.lockState = CursorLockState;
        }
    }
}
