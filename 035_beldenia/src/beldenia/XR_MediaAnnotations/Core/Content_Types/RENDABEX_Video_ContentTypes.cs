/*
 * Holds the single content-type key "videoFile" for video annotations, available through Types and
 * VideoFile.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct RENDABEX_Video_ContentTypes
    {
        private static string[] types = { "videoFile" };
        
        public static string[] Types => types;

        public static string VideoFile => types[0];

    }
}
