/*
 * Finds the key or button bound to a Rewired action of player 0 and turns its element name into a
 * label in the requested language. Both lookup methods take the first binding they find and pass
 * its element name to TranslateKeyboardNames. That method splits combined names such as "Ctrl + Z"
 * on '+', and SwapKeyCodes trims each part and looks it up in the German table. English returns
 * names untouched, and any other language except german or deutsch gets the trimmed English names.
 * A missing player, action or binding yields an empty string.
 */
using System.Collections.Generic;
using Rewired;

/// <summary>
/// Names the keys bound to the player's actions in the user's language: the tutorial panel shows
/// them and the control remapping screen labels its rows with them.
/// </summary>
public static class RENDABEXKeyLocalisation
{
    #region Constants
    /// <summary>
    /// The axis lookup passes these category and layout names to GetMap, so it searches only maps
    /// filed under "Default"; the button lookup does not use them.
    /// </summary>
    private const string category = "Default";
    private const string layout = "Default";
    #endregion

    #region Lookup
    /// <summary>
    /// The first element of player 0 bound to that half of the axis action (positive or
    /// negative), e.g. "W" for WALK positive; empty when nothing is bound.
    /// </summary>
    public static string GetAxisLocalisationFromAction(string action, bool positive, string language)
    {
        Player player = ReInput.players.GetPlayer(0);
        InputAction inputAction = ReInput.mapping.GetAction(action);
        if (player == null || inputAction == null)
        {
            return string.Empty;
        }
        // ShowInField is asked, per element map, whether the binding shows for this half of the
        // axis, so positive and negative bindings of one axis action are told apart.
        AxisRange range = positive ? AxisRange.Positive : AxisRange.Negative;
        // Controllers are walked in the order the player lists them, and the first matching
        // element map of the first controller that has one is the label.
        foreach (Controller controller in player.controllers.Controllers)
        {
            ControllerMap map = player.controllers.maps.GetMap(controller.type, controller.id, category, layout);
            // A controller with no map in this category and layout is skipped rather than ending
            // the search.
            if (map == null)
            {
                continue;
            }
            foreach (ActionElementMap elementMap in map.ElementMapsWithAction(inputAction.id))
            {
                if (elementMap.ShowInField(range))
                {
                    return TranslateKeyboardNames(elementMap.elementIdentifierName, language);
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The first button of player 0 bound to the button action; empty when nothing is bound.
    /// </summary>
    public static string GetButtonLocalisationFromAction(string action, string language)
    {
        Player player = ReInput.players.GetPlayer(0);
        // A missing player makes this null through the null-conditional, so it leads to the empty
        // string below just as a missing binding does.
        ActionElementMap elementMap = player?.controllers.maps.GetFirstButtonMapWithAction(action);
        if (elementMap == null)
        {
            return string.Empty;
        }
        return TranslateKeyboardNames(elementMap.elementIdentifierName, language);
    }
    #endregion

    #region Translation
    /// <summary>
    /// Keys are English element names after trimming, and the dictionary's default comparer matches
    /// them exactly and case-sensitively, so "Ctrl" is found but "CTRL" is not. A name missing from
    /// the table is returned unchanged.
    /// </summary>
    static Dictionary<string, string> GermanTranslation = new Dictionary<string, string> {
        { "Ctrl", "Strg" },

        { "Up Arrow", "Pfeiltaste Oben"},
        { "Down Arrow", "Pfeiltaste Unten"},
        { "Left Arrow", "Pfeiltaste Links"},
        { "Right Arrow", "Pfeiltaste Rechts"},
        { "ESC", "Esc"},
        { "Backspace","Zurück"},
        { "Delete","Entfernen"},
        { "End","Ende"},
        { "Space","Leertaste"},
        { "Caps Lock","Festelltaste"},
        { "Left Shift","Umschalt Links"},
        { "Right Shift","Umschalt Rechts"},
        { "Shift","Umschalt"},
        { "Mouse Right","Maus Rechts"},
        { "Mouse Left","Maus Links"},
        { "Mouse Up","Maus Hoch"},
        { "Mouse Down","Maus Runter"},
        {"Mouse Wheel Up","Mausrad Hoch"},
        {"Mouse Wheel Down","Mausrad Runter"},
        {"Right Mouse Button","Rechte Maus Taste"},
        {"Left Mouse Button","Linke Maus Taste" }

    };

    public static string TranslateKeyboardNames(string keyCode, string language) {
        // For English the whole name is returned as is, without the trimming SwapKeyCodes would
        // do.
        if(language.ToLower() == "english") {
            return keyCode;
        }
        // Only names containing " + " with spaces count as combinations, but the split is on the
        // bare '+', so each part keeps its surrounding spaces for SwapKeyCodes to trim; "Ctrl +
        // Delete" gives "Ctrl " and " Delete", which German turns into "Strg + Entfernen".
        if(keyCode.Contains(" + ")) {
            var parts = keyCode.Split(new char[] { '+' });
            if(parts.Length == 2) {
                var kCode = SwapKeyCodes(parts[0], language);
                var kCode2 = SwapKeyCodes(parts[1], language);
                return kCode + " + " + kCode2;
            }
            else if(parts.Length == 3) {
                var kCode = SwapKeyCodes(parts[0], language);
                var kCode2 = SwapKeyCodes(parts[1], language);
                var kCode3 = SwapKeyCodes(parts[2], language);
                return kCode + " + " + kCode2 + " + " + kCode3;
            }
        }
        return SwapKeyCodes(keyCode, language);
    }

    internal static string SwapKeyCodes(string keyCode, string language) {
        // Exactly one leading and one trailing space are removed, which is what the split around
        // '+' leaves behind.
        if(keyCode.StartsWith(" ")) {
            keyCode = keyCode.Substring(1);
        }
        if(keyCode.EndsWith(" ")) {
            keyCode = keyCode.Remove(keyCode.Length - 1);

        }
        // "german" and "deutsch" are matched in any letter case.
        if(language.ToLower() == "german" || language.ToLower() == "deutsch") {
            string val;
            if(GermanTranslation.TryGetValue(keyCode, out val)) {
                return val;
            }
        }
        return keyCode;
    }
    #endregion
}
