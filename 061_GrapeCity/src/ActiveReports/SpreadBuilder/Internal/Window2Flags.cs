using System;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Option bits of the BIFF8 WINDOW2 record; the *Inverse values clear one bit with &amp;.
    /// </summary>
    [Flags]
    internal enum Window2Flags : ushort
    {
        DisplayFormula = 0x0001,
        DisplayGrid = 0x0002,
        DisplayRowColHeaders = 0x0004,
        FreezePanes = 0x0008,
        DisplayZeroValues = 0x0010,
        DefaultHeader = 0x0020,
        IsArabic = 0x0040,
        DisplayOutline = 0x0080,
        ForzenNoSplits = 0x0100,
        IsSelected = 0x0200,
        IsPaged = 0x0400,
        Reserved = 0x0800,
        IsSelectedInverse = 0xFFFF ^ IsSelected,
        IsPagedInverse = 0xFFFF ^ IsPaged
    }
}
