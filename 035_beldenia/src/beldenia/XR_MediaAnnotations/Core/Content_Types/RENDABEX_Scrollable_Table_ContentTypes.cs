/*
 * Holds the single content-type key "table" for scrollable tables, available through Types and
 * Table.
 */
namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    public struct RENDABEX_Scrollable_Table_ContentTypes
    {
        private static string[] types = { "table" };
        
        public static string[] Types => types;

        public static string Table => types[0];

    }
}
