/*
 * Declares a single mapping from a source point to a translated point.
 */
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IPointTransform
    {
        Point Translate(Point sourcePt);
    }
}
