namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Line style of one cell border. Written from its callers: the XF record reader/writer
    /// (Page.Records XfRecord) packs the values as the 4-bit BIFF8 border codes, so the named
    /// styles keep those numbers; Undefined is the -4142 "not the same over the range" marker.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum BorderLineStyle
    {
        Undefined = -4142,
        None = 0,
        Thin = 1,
        Medium = 2,
        Dashed = 3,
        Dotted = 4,
        Thick = 5,
        Double = 6,
        Hair = 7,
        MediumDashed = 8,
        DashDot = 9,
        MediumDashDot = 10,
        DashDotDot = 11,
        MediumDashDotDot = 12,
        SlantedDashDot = 13,

        /// <summary>
        /// Number of BIFF border codes, not a code; the chart axis border starts with it.
        /// </summary>
        Count = 14
    }
}
