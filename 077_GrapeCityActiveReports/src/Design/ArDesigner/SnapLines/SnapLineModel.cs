/*
 * Snap-line types. A provider returns the points that move for a given hit test and the fixed
 * points they can snap to, and snap directions combine as flags.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
    internal interface ISnapPointProvider
    {
        IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints);

        IEnumerable<SnapPoint> GetFixedPoints();
    }

    [Flags]
    internal enum SnapDirection
    {
        Horizontal = 1,
        Vertical = 2,
        Both = Horizontal | Vertical
    }

    internal enum SnapLineType
    {
        BoundLeft = 0,
        BoundRight,
        BoundTop,
        BoundBottom,
        Control,
        SizeBorder,
        Baseline,

        /// <summary>
        /// Section line types are numbered 128 to 131, apart from the bound, control, size border
        /// and baseline types, which are 0 to 6.
        /// </summary>
        __Section = 128,
        SectionLeft = __Section,
        SectionRight,
        SectionTop,
        SectionBottom,
    }
}
