/*
 * Holds the single content-type key "text" for header text annotations, available through Types
 * and Text.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct RENDABEX_Header_Text_ContentType
    {
        private static string[] types = { "text"};
        
        public static string[] Types => types;

        public static string Text => types[0];

    }
}
