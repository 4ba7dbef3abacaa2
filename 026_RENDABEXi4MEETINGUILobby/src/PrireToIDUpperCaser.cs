/*
 * When Use is set, keeps a TextMeshPro input field in upper case: it converts the current text on
 * enable and each changed value afterwards, and it removes the listener on disable.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace RENDABEX.i4MEETING.UI.Lobby
{
    [RequireComponent(typeof(TMP_InputField))]
    public class PrireToIDUpperCaser : MonoBehaviour
    {

        [Header("If set it makes the Text input to Uppercase")]
        public bool Use = false;

        private TMP_InputField InputField;
        void OnEnable()
        {
            // Use is read only here, so changing it takes effect the next time the component is
            // enabled.
            if (!Use) { return; }
            InputField = GetComponent<TMP_InputField>();
            InputField.onValueChanged.AddListener(MakeUpperCase);

            InputField.text = InputField.text.ToUpper();
        }

        private void OnDisable()
        {
            InputField?.onValueChanged?.RemoveListener(MakeUpperCase);
        }

        internal void MakeUpperCase(string input)
        {
            InputField.text = input.ToUpper();
        }
    }
}
