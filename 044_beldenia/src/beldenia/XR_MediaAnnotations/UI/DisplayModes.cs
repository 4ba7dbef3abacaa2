namespace beldenia.XR_MediaAnnotations.UI {
    /// <summary>
    /// Current ui mode display of the client
    /// </summary>
    public enum DisplayModes {
        /// <summary>
        /// ScreenSpace is zero, so an unset value defaults to it.
        /// </summary>
        ScreenSpace = 0,
        WorldSpace = 1
    }
}
