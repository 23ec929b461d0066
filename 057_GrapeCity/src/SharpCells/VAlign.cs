namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Vertical alignment of a cell. Written from its callers: the XF record reader maps the BIFF8
    /// codes 0-4 to Top, Center, Bottom, Justify, Distributed, in that order; Undefined is the -4142
    /// "not the same over the range" marker.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum VAlign
    {
        Undefined = -4142,
        Top = 0,
        Center = 1,
        Bottom = 2,
        Justify = 3,
        Distributed = 4
    }
}
