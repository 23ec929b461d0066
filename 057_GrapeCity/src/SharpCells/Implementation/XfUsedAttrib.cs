namespace GrapeCity.SharpCells.Implementation
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The BIFF8 XF "used attributes" bits (stored shifted left by 2 in the record). Written from
    /// its callers: XfTable clears NumberFormat, Font, TextFormat, Borders, Background and
    /// Protection with the masks 0xFE, 0xFD, 0xFB, 0xF7, 0xEF and 0xDF.
    /// </summary>
    [Flags]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum XfUsedAttrib : byte
    {
        NumberFormat = 0x01,
        Font = 0x02,
        TextFormat = 0x04,
        Borders = 0x08,
        Background = 0x10,
        Protection = 0x20
    }
}
