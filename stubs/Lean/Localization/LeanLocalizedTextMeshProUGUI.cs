// Stand-in for the Lean Localization library's TextMeshPro text component: puts the phrase's
// text into the TMP text on its object.
using TMPro;

namespace Lean.Localization
{
    public class LeanLocalizedTextMeshProUGUI : LeanLocalizedBehaviour
    {
        public string FallbackText;

        public override void UpdateTranslation(LeanTranslation translation)
        {
            TMP_Text text = GetComponent<TMP_Text>();
            if (text != null)
                text.text = LeanTranslation.FormatText(translation != null ? (string)translation.Data : FallbackText, text.text, this);
        }
    }
}
