/*
 * Holds the single content-type key "imagePath" for image annotations, available through Types and
 * ImagePath.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct RENDABEX_Image_ContentTypes
    {
        private static string[] types = { "imagePath" };
        
        public static string[] Types => types;

        public static string ImagePath => types[0];

    }
}
