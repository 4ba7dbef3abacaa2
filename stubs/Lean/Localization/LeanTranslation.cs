// Stand-in for the Lean Localization library: one phrase's translation in the current language,
// and the text formatting that replaces {NAME} by the value of the token NAME.
using System.Text;

namespace Lean.Localization
{
    public class LeanTranslation
    {
        public LeanTranslation(string name, object data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        /// <summary>The translated data (the phrase's text).</summary>
        public object Data { get; }

        /// <summary>
        /// Replaces each {NAME} whose token exists by the token's value (unknown names stay as they
        /// are) and registers the handlers with the tokens used. Gives currentText back when the
        /// result equals it, and when text is null.
        /// </summary>
        public static string FormatText(string text, string currentText = null, ILocalizationHandler handler = null, ILocalizationHandler secondHandler = null)
        {
            if (text == null)
                return currentText;

            var result = new StringBuilder(text.Length);
            int pos = 0;
            while (pos < text.Length)
            {
                int open = text.IndexOf('{', pos);
                int close = open < 0 ? -1 : text.IndexOf('}', open + 1);
                if (close < 0)
                {
                    result.Append(text, pos, text.Length - pos);
                    break;
                }
                LeanToken token = LeanLocalization.FindToken(text.Substring(open + 1, close - open - 1));
                if (token == null)
                {
                    result.Append(text, pos, open + 1 - pos);
                    pos = open + 1;
                    continue;
                }
                result.Append(text, pos, open - pos).Append(token.Value);
                token.Register(handler);
                token.Register(secondHandler);
                pos = close + 1;
            }

            string formatted = result.ToString();
            return formatted == currentText ? currentText : formatted;
        }
    }
}
