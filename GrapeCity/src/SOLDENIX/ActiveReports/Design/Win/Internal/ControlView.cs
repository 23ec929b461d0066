using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Interface to query for the moving points of an object on a resolution of SnapLine.
    /// Is also used to get fixed points which indicate the boundaries of an object.
    /// </summary>
    internal interface ControlView
    {
        /// <summary>
        /// relativeTo selects which hit-test points count as moving.
        /// </summary>
        IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints relativeTo);
        IEnumerable<SnapPoint2> GetFixedPoints();
        /// <summary>
        /// Single-point form of GetMovingPoints.
        /// </summary>
        PointF GetMovingPoint(HitTestPoints relativeTo);
    }

    /// <summary>
    /// A ControlView that also reports the index of the section it lies in.
    /// </summary>
    internal interface ISectionIndexProvider : ControlView
    {
        int GetSectionIndex();
    }
}
