namespace RENDABEX.i4MEETING.Network
{
    /// <summary>
    /// A part of a model that the presenter marked, with the point the laser hit.
    /// </summary>
    public struct hightlightedObj
    {
        public string Name;
        public bool showInfo;
        public float hitX;
        public float hitY;
        public float hitZ;
    }

    /// <summary>
    /// Whether the laser only shows what it would mark, or marks it.
    /// </summary>
    public enum MarkingMode
    {
        Preview,
        Final
    }
}
