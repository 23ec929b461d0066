/*
 * Snap-line flags for the page designer. Directions combine as bits, and each line type is a
 * single bit, so one value can carry several kinds.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines
{
    [Flags]
    internal enum SnapDirection
    {
        Horizontal = 1,
        Vertical = 2,
        Both = Horizontal | Vertical
    }

    [Flags]
    internal enum SnapLineType
    {
        None = 0,
        BoundLeft = 1,
        BoundRight = 2,
        BoundTop = 4,
        BoundBottom = 8,
        Control = 16,
        Container = 128
    }
}
