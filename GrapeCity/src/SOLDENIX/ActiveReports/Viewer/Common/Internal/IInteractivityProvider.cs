/*
 * Given a point, this hit-testing contract yields the interactive areas found at that point.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IInteractivityProvider
    {
        /// <summary>
        /// The result is a sequence, so several overlapping areas can come back together.
        /// </summary>
        IEnumerable<InteractiveArea> HitTest(PointF point);
    }
}
