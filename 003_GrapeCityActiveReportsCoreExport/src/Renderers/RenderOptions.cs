/*
 * Declares bit flags for HTML page renderers, each member one bit of a 64-bit value so that
 * several can be combined into one.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers
{
    [Flags]
    internal enum RenderOptions : ulong
    {
        None = 0,

        /// <summary>
        /// Flags combine by bitwise OR and are tested by masking: NoPadding (256) | NestedTable
        /// (512) gives 768.
        /// </summary>
        NoPadding = 1UL << 8,
        NestedTable = 1UL << 9,
        NoPositioning = 1UL << 10,
        NoWidth = 1UL << 11,
        NoHeight = 1UL << 12,
        HideOverflow = 1UL << 13,
        HideOverflowStyle = 1UL << 14,
        ForceRelative = 1UL << 15,
        Invisible = 1UL << 16,
        RemoveRoundings = 1UL << 17,
        NoMargins = 1UL << 18,

        NoBorders = 1UL << 26,
        NoBackground = 1UL << 27,
        DivFullSize = 1UL << 28,
        NotShifted = 1UL << 29,
        InTable = 1UL << 30,

        /// <summary>
        /// Bits 32 and above fit only because the enum's base type is ulong; a 32-bit base type
        /// could not hold them.
        /// </summary>
        ParentFrozenRows = 1UL << 32,
        ParentFrozenColumns = 1UL << 33,
        DelayedRender = 1UL << 34,
        DelayedVisible = 1UL << 35,
        IsFrozen = 1UL << 36,
    }
}
