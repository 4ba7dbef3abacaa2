/*
 * Keeps a height typed into a TextMeshPro field within the inspector's MinHeight and MaxHeight and
 * stores it under "PlayerHight". OnValidateInput filters each typed character, and
 * OnValueChangedInput replaces out-of-range or unparseable text with Default. The step buttons
 * clamp at the bounds before saving. The two handlers are attached in OnEnable and detached in
 * OnDisable.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

public class RENDABEXHightInputTMPro : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField Highttext;

    [SerializeField]
    private float MaxHeight;
    [SerializeField]
    private float MinHeight;
    [SerializeField]
    private float Default;

    private void OnEnable()
    {
        #region String Formatting

        Highttext.onValidateInput += OnValidateInput;
        Highttext.onValueChanged.AddListener(OnValueChangedInput);

        #endregion
    }


    private void OnDisable()
    {
        Highttext.onValidateInput -= OnValidateInput;
        Highttext.onValueChanged.RemoveListener(OnValueChangedInput);
    }

    #region String Formatting

    private void OnValueChangedInput(string arg0)
    {
        CultureInfo newCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        newCulture.NumberFormat.CurrencyDecimalSeparator = ".";

        if (float.TryParse(arg0, NumberStyles.Any, newCulture, out float result))
        {
            // Text below the integer part of MinHeight, more than 0.01 above MaxHeight, or not
            // parseable (an empty field included) is replaced by Default formatted as "0.00".
            if (result < (int)MinHeight)
            {
                Highttext.text = Default.ToString("0.00");
            }
            else if (result > MaxHeight + 0.01)
            {
                Highttext.text = Default.ToString("0.00");
            }
        }
        else
        {
            Highttext.text = Default.ToString("0.00");
        }
    }

    char OnValidateInput(string text, int charIndex, char addedChar)
    {
        // A comma becomes '.', and returning '\0' drops the typed character.
        if (addedChar == ',')
        {
            addedChar = '.';
        }

        if (!char.IsDigit(addedChar) && !char.IsPunctuation(addedChar))
        {
            return '\0';
        }

        if (char.IsPunctuation(addedChar))
        {
            // A punctuation character already present in the text is refused, so a second '.'
            // cannot be typed.
            if (text.Contains(addedChar.ToString()))
            {
                return '\0';
            }
        }


        string value = text.Insert(charIndex, addedChar.ToString());

        CultureInfo newCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        newCulture.NumberFormat.CurrencyDecimalSeparator = ".";

        // Parses the text as it would read after the insert. Take MinHeight 1.2 and MaxHeight 2.2,
        // with '.' read as the decimal point. "1" passes because 1 is not below 1, and "1." passes
        // because its length is 2. "1.0" fails the length-over-2 check, while "1.3" passes. "3" is
        // above 2.21 and "0" is below 1, so both are refused.
        if (float.TryParse(value, NumberStyles.Any, newCulture, out float result))
        {
            if (result < (int)MinHeight)
            {
                return '\0';
            }

            if (value.Length > 2)
            {
                if (result < MinHeight)
                {
                    return '\0';
                }
            }

            if (result > MaxHeight + 0.01)
            {
                return '\0';
            }
        }
        else
        {
            // Text that does not parse, such as a lone ".", is logged and refused.
            Debug.Log("Parse Error : " + value);
            return '\0';
        }
        return addedChar;
    }

    #endregion

    public void upHight(float add)
    {
        // Unparseable text starts from MinHeight, and the sum is clamped. With MaxHeight 2.2,
        // "2.15" plus 0.1 gives 2.2.
        float val = MinHeight;

        CultureInfo newCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        newCulture.NumberFormat.CurrencyDecimalSeparator = ".";

        if (float.TryParse(Highttext.text, NumberStyles.Any, newCulture, out float result))
        {
            val = result;
        }

        if (val + add >= MaxHeight)
        {
            val = MaxHeight;
        }
        else
        {
            val += add;
        }
        Highttext.text = val.ToString("0.00");
        PlayerPrefs.SetFloat("PlayerHight", val);
        PlayerPrefs.Save();

    }

    public void DownHight(float minus)
    {
        // Mirrors upHight: unparseable text starts from MaxHeight, and the result never goes below
        // MinHeight.
        float val = MaxHeight;

        CultureInfo newCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        newCulture.NumberFormat.CurrencyDecimalSeparator = ".";

        if (float.TryParse(Highttext.text, NumberStyles.Any, newCulture, out float result))
        {
            val = result;
        }

        if (val - minus <= MinHeight)
        {
            val = MinHeight;
        }
        else
        {
            val -= minus;
        }
        Highttext.text = val.ToString("0.00");
        PlayerPrefs.SetFloat("PlayerHight", val);
        PlayerPrefs.Save();

    }
}
