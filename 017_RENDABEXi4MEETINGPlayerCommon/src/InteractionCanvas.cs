/*
 * At Start, fills the label with a localized prompt that names the control element mapped to the
 * INTERACT action for the first Rewired player.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Lean.Localization;

namespace RENDABEX.i4MEETING.Player.Common
{

    public class InteractionCanvas : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textComponent = null;

        private void Start()
        {
            //set text according to button in rewired
            try
            {
                var player = Rewired.ReInput.players.GetPlayer(0);

                // The fallback text holds {0}, which string.Format fills with the element name, so
                // a translation needs that placeholder too.
                var mask = LeanLocalization.GetTranslationText("INGAME/INTERACTION", "{0} to interact");

                var value = player.controllers.maps.GetFirstButtonMapWithAction("INTERACT").elementIdentifierName;

                textComponent.text = string.Format(mask, value);
            }
            catch (System.Exception e)
            {
                // Any failure, such as a null result from the map lookup, is logged and leaves the
                // label text unchanged.
                Debug.LogError("Error in InteractionCanvas: " + e.Message);
            }
        }
    }
}
