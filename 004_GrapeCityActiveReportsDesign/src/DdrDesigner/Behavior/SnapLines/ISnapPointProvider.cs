/*
 * Supplies snap points for moving items: one set of moving points and one single moving point for
 * a hit-test position, and the fixed points to snap against. SnapPoint here is an alias for
 * SnapPoint2.
 */
using System.Collections.Generic;
using System.Drawing;
using PointF = System.Drawing.PointF;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines
{
    using SnapPoint = GrapeCity.ActiveReports.Design.Win.Internal.SnapPoint2;
    internal interface ISnapPointProvider
    {
        IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints);
        IEnumerable<SnapPoint> GetFixedPoints();
        PointF GetMovingPoint(HitTestPoints hitTestPoints);
    }

    /// <summary>
    /// Adds the index of a section to the plain snap point provider.
    /// </summary>
    internal interface ISnapPointProviderExtended : ISnapPointProvider
    {
        int GetSectionIndex();
    }
}
