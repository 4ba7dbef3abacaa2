// Stand-in for the Lean Localization library: a named token whose value replaces {NAME} in the
// texts; it knows the handlers whose texts use it. A change of value updates the translations.
using System.Collections.Generic;

namespace Lean.Localization
{
    public class LeanToken
    {
        private readonly HashSet<ILocalizationHandler> handlers = new HashSet<ILocalizationHandler>();
        private string value;

        public LeanToken(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Value
        {
            get => value;
            set
            {
                if (this.value == value)
                    return;
                this.value = value;
                LeanLocalization.UpdateTranslations();
            }
        }

        /// <summary>Remembers the handler and tells it that it uses this token.</summary>
        public void Register(ILocalizationHandler handler)
        {
            if (handler != null && handlers.Add(handler))
                handler.Register(this);
        }

        /// <summary>Forgets the handler (the handler keeps its own list).</summary>
        public void Unregister(ILocalizationHandler handler) => handlers.Remove(handler);
    }
}
