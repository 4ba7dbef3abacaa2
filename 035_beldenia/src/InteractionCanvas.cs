/*
 * Fills the interaction prompt with the localized "INGAME/INTERACTION" text or its fallback,
 * putting the input name in the {0} slot.
 */
using Lean.Localization;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InteractionCanvas : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI textComponent;

    // Start is called before the first frame update
    void Start() {
        var player = ReInput.players.GetPlayer(0);
        var text = LeanLocalization.GetTranslationText("INGAME/INTERACTION", "{0} to interact");
        // Uses the element name of the first button mapped to the "INTERACT" action for player 0,
        // so the prompt matches the current binding.
        var inputName = player.controllers.maps.GetFirstButtonMapWithAction("INTERACT", true).elementIdentifierName;
        textComponent.text = string.Format(text, inputName);
    }
}
