/*
 * Keeps a text field's height between MinHeight and MaxHeight and lets buttons step it up or down.
 * OnValidateInput checks each typed character against the text it would produce.
 * OnValueChangedInput resets unparsable or out-of-range text to Default. upHight and DownHight
 * clamp the stepped value and store it as "PlayerHight". The handlers are attached in OnEnable and
 * removed in OnDisable, so re-enabling does not add them twice.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.Optionsmenu {
    public class RENDABEXHightInputTMPro : MonoBehaviour {
        [SerializeField] TMP_InputField Highttext;
        [SerializeField] float MaxHeight;
        [SerializeField] float MinHeight;
        [SerializeField] float Default;

        void OnEnable() {
            Highttext.onValidateInput += OnValidateInput;
            Highttext.onValueChanged.AddListener(OnValueChangedInput);
        }

        private void OnDisable() {
            Highttext.onValidateInput -= OnValidateInput;
            Highttext.onValueChanged.RemoveListener(OnValueChangedInput);
        }

        private void OnValueChangedInput(string arg0) {
            // The current culture is cloned to get a writable copy, so the shared culture itself
            // is not changed.
            CultureInfo cInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();
            cInfo.NumberFormat.CurrencyDecimalSeparator = ".";

            // An empty field also fails to parse, so clearing the text puts Default back.
            if (float.TryParse(arg0, NumberStyles.Any, cInfo, out float value)) {
                // The lower bound is the truncated minimum, so partial entries survive. With
                // MinHeight 1.7, a value of 1 passes here while 0 is reset.
                if (value < (int) MinHeight) {
                    Highttext.text = Default.ToString("0.00");
                }
                else if (value > MaxHeight + 0.01) {
                    Highttext.text = Default.ToString("0.00");
                }
            }
            else {
                //The input string cannot be a valid float, reset to default
                Highttext.text = Default.ToString("0.00");
            }
        }

        //Accepts digits and a single punctuation mark, the value must stay within range.
        private char OnValidateInput(string text, int charIndex, char addedChar) {
            //Turn comma into period
            if (addedChar == 44) {
                addedChar = '.';
            }

            //Make sure is digit or single punctuation mark
            if (!char.IsDigit(addedChar) && !(char.IsPunctuation(addedChar))) {
                // Returning '\0' rejects the typed character.
                return '\0';
            }

            // Each punctuation character may appear only once, so a second '.' is refused.
            if (char.IsPunctuation(addedChar) && text.Contains(addedChar.ToString()))
                return '\0';
            // Checks the text as it would look after inserting the character at the caret.
            string pattern = text.Insert(charIndex, addedChar.ToString());

            CultureInfo cInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();
            cInfo.NumberFormat.CurrencyDecimalSeparator = ".";

            if (float.TryParse(pattern, NumberStyles.Any, cInfo, out float value)) {
                if (value < (int) MinHeight) {
                    return '\0';
                }

                // Once the text is longer than two characters, the full MinHeight applies. With
                // MinHeight 1.7, "1" is kept, but longer text whose value is below 1.7 is refused.
                if (pattern.Length > 2) {
                    if (value < MinHeight) {
                        return '\0';
                    }
                }

                // Values up to MaxHeight plus 0.01 are accepted.
                if (value > MaxHeight + 0.01) {
                    return '\0';
                }
            }
            else {
                Debug.Log("Parse Error : " + pattern);
                return '\0';
            }

            return addedChar;
        }

        public void upHight(float add) {
            // Text that does not parse starts the step from MinHeight. A result at or above
            // MaxHeight is clamped: a parsed 1.95 plus 0.1 with MaxHeight 2 gives 2.00.
            var Hight = MinHeight;
            CultureInfo cInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();
            cInfo.NumberFormat.CurrencyDecimalSeparator = ".";

            if (float.TryParse(Highttext.text, NumberStyles.Any, cInfo, out float parsed)) {
                Hight = parsed;
            }


            if (Hight + add >= MaxHeight) {
                Hight = MaxHeight;
            }
            else {
                Hight += add;
            }

            Highttext.text = Hight.ToString("0.00");
            PlayerPrefs.SetFloat("PlayerHight", Hight);
            PlayerPrefs.Save();
        }

        public void DownHight(float minus) {
            // Mirrors upHight. Text that does not parse starts from MaxHeight, and the result is
            // clamped at MinHeight: 1.75 minus 0.1 with MinHeight 1.7 gives 1.70.
            var Hight = MaxHeight;
            CultureInfo cInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();
            cInfo.NumberFormat.CurrencyDecimalSeparator = ".";

            if (float.TryParse(Highttext.text, NumberStyles.Any, cInfo, out float parsed)) {
                Hight = parsed;
            }

            if (Hight - minus <= MinHeight) {
                Hight = MinHeight;
            }
            else {
                Hight -= minus;
            }

            Highttext.text = Hight.ToString("0.00");
            PlayerPrefs.SetFloat("PlayerHight", Hight);
            PlayerPrefs.Save();
        }
    }
}
