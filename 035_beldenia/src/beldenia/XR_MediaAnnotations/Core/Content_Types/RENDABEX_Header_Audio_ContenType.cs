/*
 * Lists the audio header's content-type keys. Types hands out the backing array, so writing into
 * it changes what AudioClip and SourceElement return.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct RENDABEX_Header_Audio_ContenType
    {
        private static string[] types = { "audioClip", "sourceElement"};
        
        public static string[] Types => types;

        public static string AudioClip => types[0];
        
        public static string SourceElement => types[1];
    }
}
