/*
 * Holds one radial menu button's settings and callbacks and localizes its label through Lean
 * Localization. The translated or fallback text is written into the button info's name when
 * UpdateLocalization runs or TranslationName changes, while getLocalizationText returns the same
 * text without storing it. Registered tokens are tracked so they can all be detached at once.
 */
using System;
using System.Collections.Generic;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace RENDABEX.i4MEETING.RadialMenu
{ 

	[Serializable]
	public class RENDABEXRadialMenuLocalization : ILocalizationHandler
	{

		/// <summary>If PhraseName couldn't be found, this text will be used</summary>
		[Tooltip("If PhraseName couldn't be found, this text will be used")]
		public string FallbackText;

		/// <summary>The name of the phrase we want to use for this localized component.</summary>
		[Tooltip("The name of the phrase we want to use for this localized component")]
		[SerializeField]
		[LeanTranslationName]
		[FormerlySerializedAs("phraseName")]
		[FormerlySerializedAs("translationTitle")]
		private string translationName;

		[Tooltip("Can this Button be toggled? Only Toggle buttons use onInaktiv callback!")]
		public bool isToggle = false;

		/// <summary>
		/// Runtime toggle state, not saved with the component.
		/// </summary>
		[NonSerialized]
		public bool isOn = false;

		[Tooltip("Is this Button only visible for Presenter or for all?")]
		public bool OnlyForPresenter = false;

		[Tooltip("Is Button visible on Mobile?")]
		public bool isVisibleOnMobile = false;

		[Tooltip("UltimateRadialMenu Stuff")]
		public UltimateRadialButtonInfo Button;

		[Tooltip("Callback for OnClick event on this Button")]
		public Action<UltimateRadialButtonInfo> OnActiv;

		[Tooltip("Callback for Toggle Buttons that is it turn off")]
		public Action<UltimateRadialButtonInfo> OnInactiv;

		[NonSerialized]
		private HashSet<LeanToken> tokens;

		public string TranslationName
		{
			set
			{
				// Re-translates only on an actual change, so assigning the same name does no
				// lookup.
				if (translationName != value)
				{
					translationName = value;

					UpdateLocalization();
				}
			}

			get
			{
				return translationName;
			}
		}

		public void Register(LeanToken token)
		{
			if (token != null)
			{
				// The set is created on first use; null tokens are ignored and a repeated token is
				// kept once.
				if (tokens == null)
				{
					tokens = new HashSet<LeanToken>();
				}

				tokens.Add(token);
			}
		}

		public void Unregister(LeanToken token)
		{
			if (tokens != null)
			{
				tokens.Remove(token);
			}
		}

		public void UnregisterAll()
		{
			if (tokens != null)
			{
				// Each token is asked to drop this handler, then the set is emptied.
				foreach (LeanToken token in tokens)
				{
					token.Unregister(this);
				}

				tokens.Clear();
			}
		}

		public void UpdateTranslation(LeanTranslation translation)
		{
			// No button means nothing to label, so the translation is ignored.
			if (Button == null) return;

			// Only string translation data is used; a missing translation or non-string data falls
			// back to FallbackText, with the current button name passed alongside.
			if (translation != null && translation.Data is string)
			{
				Button.name = LeanTranslation.FormatText((string)translation.Data, Button.name, this);
			}
			else
			{
				Button.name = LeanTranslation.FormatText(FallbackText, Button.name, this);
			}
		}

		[ContextMenu("Update Localization")]
		public void UpdateLocalization()
		{
			UpdateTranslation(LeanLocalization.GetTranslation(translationName));
		}

		public string getLocalizationText()
		{
			LeanTranslation translation = LeanLocalization.GetTranslation(translationName);
			var finalText = "";
            if (translation != null && translation.Data is string)
			{
				
				// Same formatting as UpdateTranslation, but the result is returned and Button.name
				// is left unchanged.
				finalText = LeanTranslation.FormatText((string)translation.Data, Button.name, this);
            }
			else
			{
                finalText = LeanTranslation.FormatText(FallbackText, Button.name, this);

			}

			return finalText;
		}
	}

}
