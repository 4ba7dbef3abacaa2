namespace RENDABEX.I4.UI.Style {
    using UnityEngine;
    using TMPro;

    /// <summary>
    /// Color Style 
    /// </summary>
    [CreateAssetMenu (fileName = "DefaultDialogColorStyle", menuName = "RENDABEX/ColorStyle/Create Style", order = 1)]
    public class RENDABEXStyle : ScriptableObject {

        /// <summary>
        /// Dialogin tile color
        /// </summary>
        [Header ("Dialog Color Styling")]
        public Color AppBase;

        /// <summary>
        /// Color when the cursor is hovering over the object
        /// </summary>
        public Color Hover;

        /// <summary>
        /// The four shades are plain Inspector values; no ordering between them is enforced here.
        /// </summary>
        public Color Dark;

        public Color MiddleDark;

        public Color MiddleLight;

        public Color Light;

        /// <summary>
        /// Fonts share the Header of the colours above only if this attribute is removed; it starts
        /// a separate Inspector group.
        /// </summary>
        [Header ("Dialog Fonts")]
        public TMP_FontAsset PrimaryFont;
        public TMP_FontAsset SecondaryFont;

    }
}
