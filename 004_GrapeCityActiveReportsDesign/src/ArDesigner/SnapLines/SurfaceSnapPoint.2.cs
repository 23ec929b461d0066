/*
 * Wraps a snap point together with the section surface it belongs to, so the point can be shifted
 * by an offset and converted to designer coordinates through that surface.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal sealed partial class SurfaceSnapPoint : SnapPoint
	{
		public SurfaceSnapPoint(SnapPoint point,SectionSurface sectionSurface) : base(point.SnapLineType,point.SnapDirection,point.ToPointF())
		{
			this._sectionSurface = sectionSurface;
		}

		public SectionSurface Surface
		{
			get { return this._sectionSurface; }
		}

		public static SurfaceSnapPoint Move(SizeF size, SurfaceSnapPoint snapPoint)
		{
			// Builds a new point rather than changing this one, keeping the line type, direction
			// and owning surface; for example (10,5) moved by size (3,2) gives (13,7).
			return new SurfaceSnapPoint(new SnapPoint(snapPoint.SnapLineType, snapPoint.SnapDirection, snapPoint.ToPointF() + size), snapPoint.Surface);
		}

		public Point ToDesignerPoint()
		{
			return this._sectionSurface.ToDesigner(this.ToPointF());
		}
	}
}
