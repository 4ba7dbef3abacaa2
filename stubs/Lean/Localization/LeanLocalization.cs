// Stand-in for the Lean Localization library: a phrase table (phrase name -> language -> text)
// and the current language. The host or a test fills the table, as the scene's phrases would.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        private static readonly Dictionary<string, Dictionary<string, string>> phrases = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Stand-in: the language whose texts are given.</summary>
        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>Stand-in: puts one phrase's text for one language into the table.</summary>
        public static void AddPhrase(string name, string language, string text)
        {
            if (!phrases.TryGetValue(name, out Dictionary<string, string> entries))
                phrases[name] = entries = new Dictionary<string, string>();
            entries[language] = text;
        }

        /// <summary>Stand-in: empties the table.</summary>
        public static void ClearPhrases() => phrases.Clear();

        /// <summary>The phrase's text in the current language, else the fallback.</summary>
        public static string GetTranslationText(string name, string fallback = null, bool allowFallback = true)
        {
            if (name != null && phrases.TryGetValue(name, out Dictionary<string, string> entries)
                && entries.TryGetValue(CurrentLanguage, out string text) && (!allowFallback || !string.IsNullOrEmpty(text)))
                return text;
            return fallback;
        }
    }
}
