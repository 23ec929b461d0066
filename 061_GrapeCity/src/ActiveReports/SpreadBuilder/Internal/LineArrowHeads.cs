namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Arrowheads of a floating line: whether each end has one, and its style, width and length
    /// codes.
    /// </summary>
    internal sealed class LineArrowHeads
    {
        public bool hasstart;
        public bool hasend;
        public byte startstyle;
        public byte endstyle;
        public byte startwidth;
        public byte endwidth;
        public byte startlength;
        public byte endlength;
    }
}
