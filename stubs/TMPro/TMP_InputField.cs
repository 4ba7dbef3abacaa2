// Stand-in for TextMeshPro's input field: holds its text and raises its events as the library's
// does (a new text raises onValueChanged; selecting raises onSelect; ending the edit raises
// onEndEdit). There is no keyboard here: TypeText and SubmitText stand in for keys typed into
// the field and for the Enter key.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected ContentType m_ContentType;
        [SerializeField] protected LineType m_LineType;
        [SerializeField] protected CharacterValidation m_CharacterValidation;
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private int m_CaretPosition;

        public OnValidateInput onValidateInput { get; set; }

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set => m_Placeholder = value;
        }

        /// <summary>Setting the content type sets the line type and character rule that go with it, as in the library.</summary>
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.IntegerNumber:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.Integer;
                        break;
                    case ContentType.Pin:
                        m_LineType = LineType.SingleLine;
                        m_CharacterValidation = CharacterValidation.Digit;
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

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isFocused { get; private set; }

        public int caretPosition
        {
            get => m_CaretPosition;
            set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length);
        }

        /// <summary>A new text is shown in the text component and raises onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value = (value ?? "").Replace("\0", "");
            if (m_Text == value)
                return;
            m_Text = value;
            m_CaretPosition = Math.Min(m_CaretPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin
                    ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        private int Rule()
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Digit: return TypedInputRules.Digit;
                case CharacterValidation.Integer: return TypedInputRules.Integer;
                case CharacterValidation.Decimal: return TypedInputRules.Decimal;
                case CharacterValidation.Alphanumeric: return TypedInputRules.Alphanumeric;
                case CharacterValidation.Name: return TypedInputRules.Name;
                case CharacterValidation.EmailAddress: return TypedInputRules.EmailAddress;
                default: return TypedInputRules.None;
            }
        }

        /// <summary>
        /// Stand-in for keys typed into the field at the caret: each character goes through
        /// onValidateInput (or the character rule) and the limit, and each accepted one raises
        /// onValueChanged, as typing does in the library.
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
                char v = onValidateInput != null ? onValidateInput(m_Text, m_CaretPosition, c) : TypedInputRules.Validate(Rule(), m_Text, m_CaretPosition, c);
                if (v == '\0')
                    continue;
                m_Text = m_Text.Insert(m_CaretPosition, v.ToString());
                m_CaretPosition++;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Stand-in for the Enter key in the focused field: raises onSubmit, then ends the edit.</summary>
        public void SubmitText()
        {
            if (!isFocused)
                return;
            // Enter submits whatever the line type is; in TextMeshPro a MultiLineNewline field
            // takes Enter as a new line and does not submit.
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        /// <summary>Gives the field the keyboard focus (in the library, from the next frame).</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isFocused = true;
            m_CaretPosition = m_Text.Length;
        }

        /// <summary>Takes the focus away; a focused field raises onEndEdit with its text.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused)
                return;
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        /// <summary>
        /// No onDeselect event is raised in this stub; TextMeshPro's field raises onDeselect with
        /// its text when it loses the selection.
        /// </summary>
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
            isFocused = false;
            base.OnDisable();
        }
    }
}
