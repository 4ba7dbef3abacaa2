/*
 * Writes the current Lean Localization translation into the TMP_Text on the same GameObject, and
 * uses FallbackText when no string translation is given. Awake fills FallbackText from the text
 * already in the component when none was set.
 */
using Lean.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Lean.Localization
{
	/// <summary>This component allows you to localize TextMeshPro.TMP_Texts components via translations submitted to Lean Localization.</summary>
	[HelpURL("https://docs.example/Documentation/LeanCommon#LeanLocalization#LeanLocalizedText")]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(TMP_Text))]
	[AddComponentMenu("Lean/Localization/Lean Localized Text")]
	[ExecuteInEditMode]
	public class RENDABEXLeanLocalizedTextMeshPro : LeanLocalizedBehaviour
	{
		[Tooltip("If PhraseName couldn't be found, this text will be used")]
		public string FallbackText;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var text = GetComponent<TMP_Text>();
			
			if (text == null) return;
			
			// A null translation, or Data of any type other than string, takes the fallback
			// branch.
			if (translation != null && translation.Data is string)
			{
				text.text = LeanTranslation.FormatText((string)translation.Data, text.text, this);
			}
			else
			{
				text.text = LeanTranslation.FormatText(FallbackText, text.text, this);
			}
		}

		protected virtual void Awake()
		{
			// Keeping the authored text means a missing phrase still leaves the component showing
			// that text.
			if (string.IsNullOrEmpty(FallbackText) == true)
			{
				var text = GetComponent<TMP_Text>();

				FallbackText = text.text;
			}
		}
	}
}
