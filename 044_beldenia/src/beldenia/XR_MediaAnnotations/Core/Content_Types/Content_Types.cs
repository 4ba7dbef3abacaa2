namespace beldenia.XR_MediaAnnotations.Core.Content_Types
{
    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.RENDABEX_Scrollable_Text"/>
    /// </summary>
    public struct ScrollableTextContentTypes
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// Index order defines the Header and Body accessors below; reordering the array changes
        /// what they return.
        /// </summary>
        private static string[] types = { "header", "body" };

        public static string Header     => types[0];
        public static string Body       => types[1];
    }
    
    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.Document"/>
    /// </summary>
    public struct RENDABEX_Document_ContentTypes
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// The single entry is exposed as ImagePath even though its value is "document".
        /// </summary>
        private static string[] types               = { "document" };

        public static string ImagePath              => types[0];
       
    }
    
    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.RENDABEX_Header_Audio"/>
    /// </summary>
    public struct RENDABEX_Header_Audio_ContenType
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// AudioClip maps to index 0 and SourceElement to index 1.
        /// </summary>
        private static string[] types               = { "audioClip", "sourceElement" };

        public static string AudioClip              => types[0];
        public static string SourceElement          => types[1];
    }
    
    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.RENDABEX_Header_Text"/>
    /// </summary>
    public struct RENDABEX_Header_Text_ContentType
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// Single entry; Text reads index 0.
        /// </summary>
        private static string[] types = { "text" };
        
        public static string Text => types[0];
    }
    
    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.RENDABEX_Image"/>
    /// </summary>
    public struct RENDABEX_Image_ContentTypes
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// Single entry exposed through ImagePath.
        /// </summary>
        private static string[] types = { "imagePath" };
        
        public static string ImagePath => types[0];
    }
    
    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.RENDABEX_Scrollable_Table"/>
    /// </summary>
    public struct RENDABEX_Scrollable_Table_ContentTypes
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// Single entry exposed through Table.
        /// </summary>
        private static string[] types = { "table" };
        
        public static string Table => types[0];
    }
    
    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.RENDABEX_Scrollable_Text"/>
    /// </summary>
    public struct RENDABEX_Scrollable_Text_ContentTypes
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// Text, ScrollRect and Liste map to indices 0, 1 and 2 in this order.
        /// </summary>
        private static string[] types = { "text", "scrollRect","liste" };

        /// <summary>
        /// Actual text.
        /// </summary>
        public static string Text => types[0];
        public static string ScrollRect => types[1];
        public static string Liste => types[2];
    }

    /// <summary>
    /// Content type list for the signal marker prefab created by AttachSignal.
    /// </summary>
    public struct RENDABEX_Signal_ContentType
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// Single entry; Text reads index 0.
        /// </summary>
        private static string[] types = { "text" };

        public static string Text => types[0];
    }

    /// <summary>
    /// List of valid content types for Prefab <see cref="Core.PrefabTypes.RENDABEX_Video"/>
    /// </summary>
    public struct RENDABEX_Video_ContentTypes
    {
        /// <summary>
        /// List of available content types.
        /// </summary>
        public static string[] Types => types;
        /// <summary>
        /// Single entry exposed through VideoFile.
        /// </summary>
        private static string[] types = { "videoFile" };
        
        public static string VideoFile  => types[0];
        
    }
}
