// Stand-in for the Lean Localization library: the handler interface of texts that use tokens, the
// attribute that marks a phrase-name field, and the base of the components that show a phrase
// (their subclass sets the text in UpdateTranslation).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public interface ILocalizationHandler
    {
        void Register(LeanToken token);
        void Unregister(LeanToken token);
        void UnregisterAll();
    }

    /// <summary>Marks a string field as the name of a phrase (an inspector aid).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LeanTranslationNameAttribute : PropertyAttribute { }

    public abstract class LeanLocalizedBehaviour : MonoBehaviour, ILocalizationHandler
    {
        [SerializeField]
        [LeanTranslationName]
        private string translationName;

        [NonSerialized]
        private HashSet<LeanToken> tokens;

        /// <summary>The phrase shown; a change updates the component at once.</summary>
        public string TranslationName
        {
            get => translationName;
            set
            {
                if (translationName == value)
                    return;
                translationName = value;
                UpdateLocalization();
            }
        }

        public void Register(LeanToken token)
        {
            if (token == null)
                return;
            tokens ??= new HashSet<LeanToken>();
            tokens.Add(token);
        }

        public void Unregister(LeanToken token) => tokens?.Remove(token);

        public void UnregisterAll()
        {
            if (tokens == null)
                return;
            foreach (LeanToken token in tokens)
                token.Unregister(this);
            tokens.Clear();
        }

        /// <summary>Gives the component the current translation of its phrase (null when there is none).</summary>
        public void UpdateLocalization() => UpdateTranslation(LeanLocalization.GetTranslation(translationName));

        public abstract void UpdateTranslation(LeanTranslation translation);

        protected virtual void OnEnable()
        {
            LeanLocalization.Register(this);
            UpdateLocalization();
        }

        protected virtual void OnDisable()
        {
            LeanLocalization.Unregister(this);
            UnregisterAll();
        }
    }
}
