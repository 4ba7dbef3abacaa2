// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI) and font asset: plain
// holders of the text and how it would look; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>Rebuilds the text's mesh in the engine; nothing to build here.</summary>
        public void ForceMeshUpdate() { }

        /// <summary>
        /// The size the text takes. With no font here, each character is taken as half the font
        /// size wide and each line as the font size high.
        /// </summary>
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            string[] lines = m_text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = System.Math.Max(longest, (onlyVisibleCharacters ? line.Trim() : line).Length);
            return new Vector2(longest * fontSize * 0.5f, m_text.Length == 0 ? 0f : lines.Length * fontSize);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
