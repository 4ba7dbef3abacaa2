/*
 * Shows an animated how-to panel that lists the keys bound to movement, jump, crouch, speak and
 * options, localised for the current language. Enabling it plays Show, subscribes to the how-to
 * update event and fills the labels. Disabling it unsubscribes, and onClose plays Hide before
 * destroying the panel.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Lean.Localization;
using System;
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerUI
{
	public class RENDABEXHowToUi_2_0: MonoBehaviour
	{
		[Header("Movement")]
		[SerializeField]
		private TMP_Text ForwardText;

		[SerializeField]
		private TMP_Text BackwardText;

		[SerializeField]
		private TMP_Text LeftText;

		[SerializeField]
		private TMP_Text RightText;
		

		[Header("Jump")]
		[SerializeField]
		private TMP_Text JumpText;

		[Header("Crouch")]
		[SerializeField]
		private TMP_Text CrouchText;

		[Header("Speak")]
		[SerializeField]
		private TMP_Text SpeakText;

		[Header("Options")]
		[SerializeField]
		private TMP_Text OptionsText;

		[Header("Free Cusror")]
		[SerializeField]
		private TMP_Text FreeCursorText;

		[SerializeField]
		private Animator animator;
		private void OnEnable()
		{
			animator.SetTrigger("Show");
			// Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed panel
			// from being refreshed by the static event.
			RENDABEXUiEvents.OnUpdateHowTo += RENDABEXUiEvents_OnUpdateHowTo;
			UpdateButtonText();

		}

		private void RENDABEXUiEvents_OnUpdateHowTo()
		{
			UpdateButtonText();
		}

		private void OnDisable()
		{
			RENDABEXUiEvents.OnUpdateHowTo -= RENDABEXUiEvents_OnUpdateHowTo;
		}

		private void UpdateButtonText()
		{
			// An exception from any lookup is logged and stops the remaining labels from being
			// filled, so they keep their previous text.
			try
			{
				// The WALK axis gives forward from its positive side and backward from its
				// negative side; SHIFT gives left from positive and right from negative.
				ForwardText.text = getAxisButtonPositiv("WALK");
				BackwardText.text = getAxisButtonNegativ("WALK");

				LeftText.text = getAxisButtonPositiv("SHIFT");
				RightText.text = getAxisButtonNegativ("SHIFT");

				JumpText.text = getAxisButton("JUMP");
				CrouchText.text = getAxisButton("DUCK");
				SpeakText.text = getAxisButton("PUSH2TALK");
				OptionsText.text = getAxisButton("MAINMENU");

				FreeCursorText.text = "ESC";

			}
			catch (Exception ex)
			{
				Debug.Log("Error at read Buttons from Rewired for HowTo: " + ex.Message);
			}			
		}

		private string getAxisButtonPositiv(string ActionName)
		{
			return RENDABEXKeyLocalisation.GetAxisLocalisationFromAction(ActionName, true, LeanLocalization.GetFirstCurrentLanguage());
		}

		private string getAxisButtonNegativ(string ActionName)
		{
			return RENDABEXKeyLocalisation.GetAxisLocalisationFromAction(ActionName, false, LeanLocalization.GetFirstCurrentLanguage());
		}

		private string getAxisButton(string ActionName)
		{
			return RENDABEXKeyLocalisation.GetButtonLocalisationFromAction(ActionName, LeanLocalization.GetFirstCurrentLanguage());
		}

		public void onClose()
		{
			animator.SetTrigger("Hide");
			// The two-second delay lets the Hide animation play before the object is removed.
			Destroy(gameObject, 2);
		}
	}
}
