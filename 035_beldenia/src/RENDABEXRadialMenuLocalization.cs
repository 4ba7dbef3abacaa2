/*
 * Keeps one radial-menu button's label in step with a Lean Localization phrase and holds that
 * button's visibility flags and click callbacks. Setting TranslationName to a new value, or
 * calling UpdateLocalization, looks up the phrase and writes the formatted text into Button.name.
 * When the phrase is missing or its data is not a string, FallbackText is used instead. Registered
 * tokens are tracked so UnregisterAll can detach every one of them. getLocalizationText makes the
 * same choice of text but only returns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lean.Localization;
using Lean.Common;
using UnityEngine.Serialization;

[System.Serializable]
public class RENDABEXRadialMenuLocalization : ILocalizationHandler
{
    [Tooltip("If PhraseName couldn't be found, this text will be used")]
    public string FallbackText;

    [Tooltip("The name of the phrase we want to use for this localized component")]
    [SerializeField]
    [FormerlySerializedAs("translationTitle")]
    [FormerlySerializedAs("phraseName")]
    [LeanTranslationName]
    private string translationName;

    [Tooltip("Can this Button be toggled? Only Toggle buttons use onInaktiv callback!")]
    public bool isToggle;
    /// <summary>
    /// Left out of serialization, so the toggle state is false again after each load.
    /// </summary>
    [System.NonSerialized]
    public bool isOn;
    [Tooltip("Is this Button only visible for Presenter or for all?")]
    public bool OnlyForPresenter;
    [Tooltip("Is Button visible on Mobile?")]
    public bool isVisibleOnMobile;

    [Tooltip("UltimateRadialMenu Stuff")]
    public UltimateRadialButtonInfo Button;
    [Tooltip("Callback for OnClick event on this Button")]
    public Action<UltimateRadialButtonInfo> OnActiv;
    [Tooltip("Callback for Toggle Buttons that is it turn off")]
    public Action<UltimateRadialButtonInfo> OnInactiv;

    /// <summary>
    /// Created on the first non-null Register, so Unregister and UnregisterAll do nothing until
    /// then.
    /// </summary>
    [System.NonSerialized]
    private HashSet<LeanToken> tokens;

    public string TranslationName
    {
        set
        {
            // Assigning the same name again skips the lookup.
            if (this.translationName != value)
            {
                this.translationName = value; UpdateLocalization();
            }
        }

        get
        {
            return this.translationName;
        }
    }

    public void Register(LeanToken token)
    {
        if (token != null)
        {
            if (tokens == null) tokens = new HashSet<LeanToken>();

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
            foreach (var token in tokens)
            {
                // Each token is asked to drop this handler before the set is emptied.
                token.Unregister(this);
            }

            tokens.Clear();
        }
    }

    public void UpdateTranslation(LeanTranslation translation)
    {
        // With no button there is nowhere to write the text, so the lookup result is ignored.
        if (Button == null)
            return;

        if (translation != null && translation.Data is string)
        {
            Button.name = LeanTranslation.FormatText((string)translation.Data, Button.name, this, null);
        }
        else
        {
            Button.name = LeanTranslation.FormatText(FallbackText, Button.name, this, null);
        }
    }

    [ContextMenu("Update Localization")]
    public void UpdateLocalization()
    {
        UpdateTranslation(LeanLocalization.GetTranslation(TranslationName));
    }

    public string getLocalizationText()
    {
        var translation = LeanLocalization.GetTranslation(TranslationName);
        // Picks between phrase text and FallbackText in the same way as UpdateTranslation, but
        // leaves Button.name unchanged.
        string t = "";
        if (translation != null && translation.Data is string)
        {
            t = LeanTranslation.FormatText((string)translation.Data,Button.name, this, null);
        }
        else
        {
            t = LeanTranslation.FormatText(FallbackText,Button.name, this, null);
        }
        return t;
    }
}
