using System;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.I4.UI.Dialogs {
    /// <summary>
    /// Fill-bar dialog. SetProgress drives the bar and raises OnFinished once progress reaches 1.
    /// </summary>
    public abstract class RENDABEXProgressDialogBase : RENDABEXDialogBase {
        [Header("Progressbar Image")]
        [Tooltip("Image which is filled druing the OnProgress Event")]
        public Image ProgressbarImage;
        public Action OnProgress;
        public TMPro.TMP_Text ProgressLabel;
        public Action OnFinished;

        [Header("Dialog Exit Button")]
        public Button ExitButton;
        public Action OnExit;

        [Header("Dialog Cancel Button")]
        public Button CancelButton;
        public TMPro.TMP_Text CancelButtonLabel;
        public Action OnCancel;

        
        /// <summary>
        /// Called when the progress is finished, can be overwritten.
        /// </summary>
        /// <example>Wait a few seconds and call Close()</example>
        public abstract void OnProgressFinished();

        /// <summary>
        /// Called when the exit button was pressed.
        /// </summary>
        public abstract void OnProgressExit();

        /// <summary>
        /// Called when the cancel button was pressed.
        /// </summary>
        public abstract void OnProgressCancel();

        private void Start() {
            OnExit += OnProgressExit;
            OnCancel += OnProgressCancel;
        }

        private void Awake() {
            OnFinished += OnProgressFinished;

            // Exit and cancel buttons are optional for wiring here. A missing button is simply
            // left without a listener.
            if (ExitButton) {
                ExitButton.onClick.AddListener(Exit);
            }

            if (CancelButton) {
                CancelButton?.onClick.AddListener(Cancel);
            }

            SetType(Type);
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
        /// MODAL shows the background and hides the exit button, DEFAULT does the reverse, and any
        /// other value leaves both unchanged.
        /// </summary>
        public override void SetType(RENDABEXDialogType type) {
            switch (type) {
                case RENDABEXDialogType.MODAL:
                    BackgroundImage.enabled = true;
                    if (ExitButton) ExitButton.gameObject.SetActive(false);
                    break;
                case RENDABEXDialogType.DEFAULT:
                    BackgroundImage.enabled = false;
                    if (ExitButton) ExitButton.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Empty because this dialog has no default button handlers to detach or restore.
        /// </summary>
        public override void PreventDefault() {
        }

        public override void RestoreDefault() {
        }

        /// <summary>
        /// Sets the visibility of the dialog to true
        /// </summary>
        public override void Open() {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets the visiblity of the dialog to false
        /// </summary>
        public override void Close() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the progress of the progress dialog.
        /// </summary>
        /// <param name="progress">Amount of progress</param>
        /// <param name="progressLabel">Label of the Progress</param>
        public void SetProgress(float progress, string progressLabel = null) {
            // Negative values are only logged, not rejected. Image clamps fillAmount to 0..1, so
            // -0.2 reads back as 0 from GetProgress.
            if (progress < 0f) {
                Debug.LogWarning(string.Format("RENDABEXProgressDialog: Processing negative progress value -> p: {0}", progress));
            }
            // Fires on every call at or above 1, so reporting 1 twice runs OnFinished twice. It
            // runs before the fill is updated, so GetProgress inside the handler still returns the
            // previous value. OnFinished is non-null only after Awake has subscribed
            // OnProgressFinished.
            if (progress >= 1f) {
                OnFinished?.Invoke();
            }

            ProgressbarImage.fillAmount = progress;
            // The label is overwritten on every call, including when none is passed.
            ProgressLabel.text = progressLabel;
        }

        /// <summary>
        /// Gets the current progress
        /// </summary>
        /// <returns>The current progress</returns>
        public float GetProgress() {
            return ProgressbarImage.fillAmount;
        }

        public void SetOnProgressExit(UnityEngine.Events.UnityAction method) {
            if (method == null) {
                return;
            }

            // Runtime listeners are replaced. Exit is re-added first so OnExit and Close run
            // before method.
            ExitButton.onClick.RemoveAllListeners();
            ExitButton.onClick.AddListener(Exit);
            ExitButton.onClick.AddListener(method);
        }

        public void SetOnProgressCancel(UnityEngine.Events.UnityAction method) {
            // A null method hides the cancel button and its parent container. A non-null one
            // shows both again.
            if (method == null) {
                CancelButton.gameObject.SetActive(false);
                CancelButton.transform.parent.gameObject.SetActive(false);
                return;
            }
            CancelButton.gameObject.SetActive(true);
            CancelButton.transform.parent.gameObject.SetActive(true);

            CancelButton.onClick.RemoveAllListeners();
            CancelButton.onClick.AddListener(Cancel);
            CancelButton.onClick.AddListener(method);
        }
    }
}
