/*
 * Point transform that returns every point unchanged, shared through the static Instance.
 */
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class IdentityTransform : IPointTransform
    {
        public Point Translate(Point sourcePt)
        {
            return sourcePt;
        }

        public static IdentityTransform Instance = new IdentityTransform();
    }
}
