// Stand-in for the Lean Localization library: a phrase table (phrase name -> language -> text),
// the known languages, a token table ({NAME} in a text is replaced by the token's value) and the
// current language. The host or a test fills the tables, as the scene's phrases would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        private static readonly Dictionary<string, Dictionary<string, string>> phrases = new Dictionary<string, Dictionary<string, string>>();
        private static readonly OrderedDictionary<string, string> languages = new OrderedDictionary<string, string>();
        private static readonly Dictionary<string, LeanToken> tokens = new Dictionary<string, LeanToken>();
        private static readonly List<LeanLocalizedBehaviour> localizedBehaviours = new List<LeanLocalizedBehaviour>();

        /// <summary>Raised after the translations were updated (language or token changed).</summary>
        public static event Action OnLocalizationChanged;

        /// <summary>Stand-in: the language whose texts are given.</summary>
        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>The known languages in the order they were added (key: name, value: culture code).</summary>
        public static IReadOnlyDictionary<string, string> CurrentLanguages => languages;

        /// <summary>Stand-in: puts one phrase's text for one language into the table.</summary>
        public static void AddPhrase(string name, string language, string text)
        {
            if (!phrases.TryGetValue(name, out Dictionary<string, string> entries))
                phrases[name] = entries = new Dictionary<string, string>();
            entries[language] = text;
        }

        /// <summary>Stand-in: empties the table.</summary>
        public static void ClearPhrases() => phrases.Clear();

        /// <summary>Stand-in: adds a language to the known languages (the scene's language list).</summary>
        public static void AddLanguage(string name, string cultureCode = null) => languages[name] = cultureCode;

        /// <summary>Stand-in: forgets the known languages.</summary>
        public static void ClearLanguages() => languages.Clear();

        /// <summary>Stand-in: creates the token or changes its value (which updates the translations).</summary>
        public static LeanToken SetToken(string name, string value)
        {
            if (!tokens.TryGetValue(name, out LeanToken token))
                tokens[name] = token = new LeanToken(name);
            token.Value = value;
            return token;
        }

        /// <summary>Stand-in: empties the token table.</summary>
        public static void ClearTokens() => tokens.Clear();

        internal static LeanToken FindToken(string name) => name != null && tokens.TryGetValue(name, out LeanToken token) ? token : null;

        /// <summary>The token's value, else the fallback.</summary>
        public static string GetToken(string name, string fallback = null)
        {
            LeanToken token = FindToken(name);
            return token != null ? token.Value : fallback;
        }

        public static string GetFirstCurrentLanguage() => CurrentLanguage;

        /// <summary>The phrase's text in the current language, else the fallback.</summary>
        public static string GetTranslationText(string name, string fallback = null, bool allowFallback = true)
        {
            if (name != null && phrases.TryGetValue(name, out Dictionary<string, string> entries)
                && entries.TryGetValue(CurrentLanguage, out string text) && (!allowFallback || !string.IsNullOrEmpty(text)))
                return text;
            return fallback;
        }

        /// <summary>The phrase in the current language, or null when it has no text in that language.</summary>
        public static LeanTranslation GetTranslation(string name)
        {
            if (name != null && phrases.TryGetValue(name, out Dictionary<string, string> entries)
                && entries.TryGetValue(CurrentLanguage, out string text))
                return new LeanTranslation(name, text);
            return null;
        }

        /// <summary>Makes the language current and updates every translation.</summary>
        public static void SetCurrentLanguageAll(string language)
        {
            CurrentLanguage = language;
            UpdateTranslations();
        }

        /// <summary>Gives each enabled localized component its translation again, then raises OnLocalizationChanged.</summary>
        internal static void UpdateTranslations()
        {
            foreach (LeanLocalizedBehaviour behaviour in localizedBehaviours.ToArray())
                behaviour.UpdateLocalization();
            OnLocalizationChanged?.Invoke();
        }

        internal static void Register(LeanLocalizedBehaviour behaviour)
        {
            if (!localizedBehaviours.Contains(behaviour))
                localizedBehaviours.Add(behaviour);
        }

        internal static void Unregister(LeanLocalizedBehaviour behaviour) => localizedBehaviours.Remove(behaviour);
    }
}
