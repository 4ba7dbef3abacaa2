// Stand-in for the game engine's InputField: holds its text and raises its events as the
// engine's does (a new text raises onValueChanged, ending the edit raises onEndEdit). There is no
// keyboard here; TypeText is the stand-in for keys typed into the field.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private LineType m_LineType;
        [SerializeField] private CharacterValidation m_CharacterValidation;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = "";
        private int m_CaretPosition;

        public OnValidateInput onValidateInput { get; set; }

        public Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set => m_Placeholder = value;
        }

        /// <summary>Setting the content type sets the line type and character rule that go with it, as in the engine.</summary>
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.IntegerNumber:
                    case ContentType.Pin:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.Integer;
                        break;
                    case ContentType.DecimalNumber:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.Decimal;
                        break;
                    case ContentType.Alphanumeric:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.Alphanumeric;
                        break;
                    case ContentType.Name:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.Name;
                        break;
                    case ContentType.EmailAddress:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.EmailAddress;
                        break;
                    case ContentType.Password:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                    case ContentType.Standard:
                    case ContentType.Autocorrected:
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                }
            }
        }

        public LineType lineType
        {
            get => m_LineType;
            set => m_LineType = value;
        }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = Math.Max(0, value);
        }

        private bool multiLine => m_LineType != LineType.SingleLine;

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public bool isFocused { get; private set; }

        public int caretPosition
        {
            get => m_CaretPosition;
            set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length);
        }

        /// <summary>
        /// A new text is checked as the engine checks it (one line for single-line fields, the
        /// character rule, the limit), shown in the text component and raises onValueChanged.
        /// </summary>
        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            if (m_Text == value)
                return;
            value = (value ?? "").Replace("\0", "");
            if (m_LineType == LineType.SingleLine)
                value = value.Replace("\n", "").Replace("\t", "");
            string result;
            if (onValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                result = "";
                foreach (char c in value)
                {
                    if (m_CharacterLimit > 0 && result.Length >= m_CharacterLimit)
                        break;
                    char v = Validate(result, result.Length, c);
                    if (v != '\0')
                        result += v;
                }
            }
            else
                result = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            if (m_Text == result)
                return;
            m_Text = result;
            m_CaretPosition = Math.Min(m_CaretPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
        }

        private char Validate(string current, int pos, char c)
            => onValidateInput != null ? onValidateInput(current, pos, c) : TypedInputRules.Validate((int)m_CharacterValidation, current, pos, c);

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        /// <summary>
        /// Stand-in for keys typed into the focused field at the caret: each character goes
        /// through onValidateInput or the character rule and the limit, and each accepted one
        /// raises onValueChanged, as typing does in the engine.
        /// </summary>
        public void TypeText(string typed)
        {
            if (typed == null)
                return;
            foreach (char c in typed)
            {
                if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)
                    return;
                if (!multiLine && (c == '\n' || c == '\r'))
                    continue;
                char v = Validate(m_Text, m_CaretPosition, c);
                if (v == '\0')
                    continue;
                m_Text = m_Text.Insert(m_CaretPosition, v.ToString());
                m_CaretPosition++;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Gives the field the keyboard focus (in the engine, from the next frame).</summary>
        public void ActivateInputField()
        {
            // Needs only an active, interactable field. The engine's ActivateInputField also
            // returns early when there is no text component or it has no font, so a field without
            // a text component takes the focus here but not in the engine.
            if (!IsActive() || !IsInteractable())
                return;
            isFocused = true;
            // Puts the caret at the end with nothing selected, so TypeText appends. By default the
            // engine's field selects all of its text on focus, so the first key typed there
            // replaces it.
            m_CaretPosition = m_Text.Length;
        }

        /// <summary>Takes the focus away; a focused field raises onEndEdit with its text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused)
                return;
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            ActivateInputField();
        }

        protected override void OnDisable()
        {
            // Drops the focus without going through DeactivateInputField, so no onEndEdit is
            // raised here. The engine's field calls DeactivateInputField from OnDisable.
            isFocused = false;
            base.OnDisable();
        }
    }

    /// <summary>The character rules of the input fields (shared with the TextMeshPro field).</summary>
    internal static class TypedInputRules
    {
        internal const int None = 0, Integer = 1, Decimal = 2, Alphanumeric = 3, Name = 4, EmailAddress = 5, Digit = 6;

        private const string EmailSpecial = "!#$%&'*+-/=?^_`{|}~";

        /// <summary>The character as it may be added at pos, or '\0' if it may not.</summary>
        internal static char Validate(int rule, string text, int pos, char c)
        {
            switch (rule)
            {
                case Integer:
                case Decimal:
                    bool minusAllowed = pos == 0 && !text.StartsWith("-");
                    if (c >= '0' && c <= '9' && !(pos == 0 && text.StartsWith("-")))
                        return c;
                    if (c == '-' && minusAllowed)
                        return c;
                    if (rule == Decimal && (c == '.' || c == ',') && !text.Contains('.') && !text.Contains(','))
                        return c;
                    return '\0';
                case Digit:
                    return c >= '0' && c <= '9' ? c : '\0';
                case Alphanumeric:
                    return char.IsLetterOrDigit(c) && c < 128 ? c : '\0';
                case Name:
                    // Letters after the first of a word keep their case here. The engine's Name
                    // rule turns a capital in that place into lower case.
                    if (char.IsLetter(c))
                        return pos == 0 || (pos > 0 && text[pos - 1] == ' ') ? char.ToUpper(c) : c;
                    if ((c == ' ' || c == '\'') && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'')
                        return c;
                    return '\0';
                case EmailAddress:
                    if (char.IsLetterOrDigit(c) && c < 128)
                        return c;
                    if (c == '@' && !text.Contains('@'))
                        return c;
                    if (EmailSpecial.IndexOf(c) >= 0)
                        return c;
                    if (c == '.' && pos > 0 && text[pos - 1] != '.')
                        return c;
                    return '\0';
                default:
                    return c;
            }
        }
    }
}
