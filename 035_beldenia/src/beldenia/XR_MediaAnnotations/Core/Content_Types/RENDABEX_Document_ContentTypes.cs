/*
 * Exposes the single content-type key "document", both as the Types array and through ImagePath.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct RENDABEX_Document_ContentTypes
    {
        private static string[] types = { "document" };
        
        public static string[] Types => types;

        public static string ImagePath => types[0];

    }
}
