/*
 * Lists the three content-type keys of scrollable text. Each named accessor reads a fixed slot of
 * the shared array, so the order inside Types matters.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct RENDABEX_Scrollable_Text_ContentTypes
    {
        private static string[] types = { "text", "scrollRect", "liste" };
        
        public static string[] Types => types;

        public static string Text => types[0];
        
        public static string ScrollRect => types[1];
        
        public static string Liste => types[2];
    }
}
