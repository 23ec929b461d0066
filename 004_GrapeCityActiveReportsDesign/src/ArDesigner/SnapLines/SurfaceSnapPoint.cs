/*
 * Pairs a snap point with the section surface it lies on, so moved copies keep their surface and
 * positions can be converted to designer coordinates through it.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
    internal sealed class SurfaceSnapPoint : SnapPoint
    {
        private readonly SectionSurface _sectionSurface;
        public SurfaceSnapPoint(SnapPoint point, SectionSurface surface) : base(point.SnapLineType, point.SnapDirection, point.ToPointF())
        {
            _sectionSurface = surface;
        }

        public SectionSurface Surface => _sectionSurface;

        /// <summary>
        /// Builds a new point rather than changing the given one; for example (10,5) moved by
        /// (3,-2) gives (13,3), with the same line type, direction and surface.
        /// </summary>
        public static SurfaceSnapPoint Move(SizeF delta, SurfaceSnapPoint movingPoint)
        {
            return new SurfaceSnapPoint(new SnapPoint(movingPoint.SnapLineType, movingPoint.SnapDirection, movingPoint.ToPointF() + delta), movingPoint.Surface);
        }

        /// <summary>
        /// Position is converted by the owning surface.
        /// </summary>
        public Point ToDesignerPoint() => _sectionSurface.ToDesigner(ToPointF());
    }
}
