namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Underline of a font. Written from its callers: the chart font reader casts the BIFF8 FONT
    /// underline byte to it, so None, Single and Double keep those codes; Undefined is the -4142
    /// "not the same over the range" marker.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum UnderlineStyle
    {
        Undefined = -4142,
        None = 0,
        Single = 1,
        Double = 2
    }
}
