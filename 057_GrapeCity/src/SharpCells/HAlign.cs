namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Horizontal alignment of a cell. Written from its callers: the XF record writer stores
    /// <c>(byte)HAlign</c> in the 3-bit BIFF8 field and the reader maps codes 0-7 back, so the named
    /// values are those codes; Undefined is the -4142 "not the same over the range" marker.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum HAlign
    {
        Undefined = -4142,
        General = 0,
        Left = 1,
        Center = 2,
        Right = 3,
        Fill = 4,
        Justify = 5,
        CenterAcrossSelection = 6,
        Distributed = 7
    }
}
