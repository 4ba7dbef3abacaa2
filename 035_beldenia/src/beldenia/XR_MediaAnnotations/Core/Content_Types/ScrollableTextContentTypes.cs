/*
 * Names the header and body content keys that Generator's test structure assigns to scrollable
 * text contents.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct ScrollableTextContentTypes
    {
        private static string[] types = { "header", "body" };
        
        public static string[] Types => types;

        public static string Header => types[0];
        
        public static string Body => types[1];
    }
}
