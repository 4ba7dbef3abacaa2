/*
 * Writes localized phrases into the TMP_Text on the same object, and falls back to a stored text
 * when no string translation is available. Awake fills that fallback from the text already in the
 * component, so the text set up in the scene remains when a phrase is missing.
 */
using TMPro;
using UnityEngine;

namespace Lean.Localization {
    [UnityEngine.HelpURLAttribute("https://lean-docs.example/Documentation/LeanCommon#LeanLocalization#LeanLocalizedText")]
    [UnityEngine.DisallowMultipleComponent]
    [UnityEngine.ExecuteInEditMode]
    [UnityEngine.RequireComponent(typeof(TMPro.TMP_Text))]
    [UnityEngine.AddComponentMenu("Lean/Localization/Lean Localized Text")]
    public class RENDABEXLeanLocalizedTextMeshPro : LeanLocalizedBehaviour {
        [Tooltip("If PhraseName couldn't be found, this text will be used")]
        public string FallbackText;

        /// <summary>
        /// Only string data counts as a translation. Null or non-string data sends FallbackText
        /// through the same FormatText call instead.
        /// </summary>
        public override void UpdateTranslation(LeanTranslation translation) {
            var text = GetComponent<TMP_Text>();

            if (text == null) {
                return;
            }

            if (translation != null && translation.Data is string) {
                text.text = LeanTranslation.FormatText((string) translation.Data, text.text, this, null);
            }
            else {
                text.text = LeanTranslation.FormatText(FallbackText, text.text, this, null);
            }
        }

        protected virtual void Awake() {
            if (string.IsNullOrEmpty(FallbackText)) {
                var text = GetComponent<TMP_Text>();

                FallbackText = text.text;
            }
        }
    }
}
