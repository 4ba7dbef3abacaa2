// Stand-in for the Lean Localization library's CSV source: the phrases of one language from a text
// asset, one a line ("Name = Text"; a line starting with "//" is a comment, "\n" in a text is a
// line break), put into the phrase table when the component is enabled.
using System;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLanguageCSV : MonoBehaviour
    {
        public TextAsset Source;
        public string Language;
        public string Separator = " = ";
        public string NewLine = "\\n";
        public string Comment = "//";

        protected virtual void OnEnable()
        {
            if (Source == null)
                return;
            foreach (string line in Source.text.Split('\n'))
            {
                int split = line.IndexOf(Separator, StringComparison.Ordinal);
                if (split > 0 && !line.StartsWith(Comment, StringComparison.Ordinal))
                    LeanLocalization.AddPhrase(line.Substring(0, split).Trim(), Language, line.Substring(split + Separator.Length).TrimEnd('\r').Replace(NewLine, "\n"));
            }
            LeanLocalization.UpdateTranslations();
        }
    }
}
