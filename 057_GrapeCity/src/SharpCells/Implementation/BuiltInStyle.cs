namespace GrapeCity.SharpCells.Implementation
{
    using System.ComponentModel;

    /// <summary>
    /// Built-in cell style number of the BIFF8 STYLE record. Written from its callers: the
    /// built-in style names are looked up with <c>(int)BuiltInStyle</c> in the order Normal,
    /// RowLevel_, ColLevel_, Comma, Currency, Percent, Comma [0], Currency [0], Hyperlink,
    /// Followed Hyperlink.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum BuiltInStyle : byte
    {
        Normal = 0,
        RowLevelN = 1,
        ColLevelN = 2,
        Comma = 3,
        Currency = 4,
        Percent = 5,
        Comma0 = 6,
        Currency0 = 7,
        Hyperlink = 8,
        FollowedHyperlink = 9
    }
}
