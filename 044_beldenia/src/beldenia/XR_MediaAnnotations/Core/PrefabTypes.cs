/*
 * Numbers annotation element kinds from zero to seven: text, image, audio, table, signal, video
 * and document.
 */
namespace beldenia.XR_MediaAnnotations.Core {
    public enum PrefabTypes {
        RENDABEX_Scrollable_Text = 0,
        RENDABEX_Header_Text = 1,
        RENDABEX_Image = 2,
        RENDABEX_Header_Audio = 3,
        RENDABEX_Scrollable_Table = 4,
        RENDABEX_Signal = 5,
        RENDABEX_Video = 6,
        RENDABEX_Document = 7,
    }
}
