/*
 * Holds the local user's presenter and admin flags. Each setter call reports the rights through
 * the UserRightsUpdated callback with both flags. Presenter changes also post a localized feedback
 * message, but only after the character models have finished loading. ShowNoRightsDialog shows an
 * OK dialog and registers a placeholder GameObject with the cursor manager, so the cursor stays
 * free while the dialog is open.
 */
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using Lean.Localization;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RENDABEX.i4MEETING.Player.Manager
{
	public class RENDABEXUserRightsManager : RENDABEX.i4MEETING.Utility.RENDABEXSingleton<RENDABEXUserRightsManager>
	{
		/// <summary>
		/// Placeholder used only as this dialog's key in the cursor manager's list; it is recreated
		/// on each OnEnable and destroyed in OnDestroy.
		/// </summary>
		GameObject UserRightsDialogGop;

		public Transform playerTransform;
		public bool isClientStarted;
		bool AllStuffIsLoaded;


		bool presenter;
		public bool Presenter
		{
			get { return presenter; }
			set
			{
				// The feedback message fires only on a real change, while diagnostics and
				// UserRightsUpdated run on every assignment.
				if (presenter != value)
				{
					presenter = value;
					if (presenter)
					{
						ShowYouAreNowPresenterMessageInFeedback();
					}
					else
					{
						ShowYouNoPresenterMessageInFeedback();
					}
				}

				Utility.RENDABEXDiagnostic.SetIsPresenter(presenter);

				UpdateUserRights(presenter, admin);
			}
		}


		bool admin;
		public bool Admin
		{
			get { return admin; }
			set
			{
				admin = value;
				if (admin)
				{
					// Writes the field directly, so no presenter message or SetIsPresenter call
					// follows; clearing admin leaves presenter unchanged.
					presenter = true;
				}

				UpdateUserRights(presenter, admin);
			}
		}

		public Action<bool, bool> UserRightsUpdated;
		private void UpdateUserRights(bool Presenter, bool Admin = false)
		{
			UserRightsUpdated?.Invoke(Presenter, Admin);
		}


		public void ShowNoRightsDialog()
		{
			// Registered before the dialog opens; both callbacks unregister it again.
			RENDABEXSingleton<RENDABEXCursorManager>.Instance?.ShowNewDialog(UserRightsDialogGop);

			RENDABEXDialogManager.Instance?.ShowOkDialog(LeanLocalization.GetTranslationText("INGAME/TOOLS/USERRIGHTSTITLE", null, true),
			LeanLocalization.GetTranslationText("INGAME/TOOLS/USERRIGHTS", null, true),
			"OK",
			() => {
				RENDABEXSingleton<RENDABEXCursorManager>.Instance?.HideDialog(UserRightsDialogGop);
			},
			() => {
				RENDABEXSingleton<RENDABEXCursorManager>.Instance?.HideDialog(UserRightsDialogGop);
			}, RENDABEXDialogType.MEDIUM);
		}

		public void ShowYouAreNowPresenterMessageInFeedback()
		{
			// Stays false until OnLoadModelsDone has fired.
			if (AllStuffIsLoaded)
			{
				RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(LeanLocalization.GetTranslationText("FEEDBACK/NOWPRESENTER", null, true),
				3);
			}
		}

		public void ShowYouNoPresenterMessageInFeedback()
		{
			if (AllStuffIsLoaded)
			{
				RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(LeanLocalization.GetTranslationText("FEEDBACK/NOTLONGERPRESENTER", null, true),
				3);
			}
		}

		void OnEnable()
		{
			UserRightsDialogGop = new GameObject("UserRightsDialogGop");

			RENDABEXCharacterEvents.OnLoadModelsDone += CharEvents_onLoadModelsDone;
		}

		void OnDisable()
		{
			RENDABEXCharacterEvents.OnLoadModelsDone -= CharEvents_onLoadModelsDone;
		}
		void CharEvents_onLoadModelsDone()
		{
			AllStuffIsLoaded = true;
		}

		protected override void OnDestroy()
		{
			// Resetting Presenter first posts the "no longer presenter" message if the user was
			// presenter and loading had finished.
			Presenter = false;
			Admin = false;
			if (UserRightsDialogGop != null)
			{
				Destroy(UserRightsDialogGop);
			}
		}
	}
}
