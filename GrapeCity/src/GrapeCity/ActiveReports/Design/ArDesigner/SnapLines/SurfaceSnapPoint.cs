/*
 * Binds a snap point in inches to the section surface it lies on, so ToDesignerPoint can map it to
 * designer pixels through that surface; Move returns a shifted copy.
 */
using System.Drawing;

using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal sealed class SurfaceSnapPoint : SnapPoint
	{
		private readonly SectionSurface _sectionSurface;

		/// <summary>
		/// The direction survives only when it is Both; otherwise the base constructor recomputes
		/// it from the line type.
		/// </summary>
		public SurfaceSnapPoint(SnapPoint snapPoint, SectionSurface surface)
			: base(snapPoint.SnapLineType, snapPoint.SnapDirection, snapPoint.ToPointF())
		{
			_sectionSurface = surface;
		}

		public SectionSurface Surface
		{
			get { return _sectionSurface; }
		}

		public static SurfaceSnapPoint Move(SizeF s, SurfaceSnapPoint a)
		{
			return new SurfaceSnapPoint(new SnapPoint(a.SnapLineType, a.SnapDirection, a.ToPointF() + s), a.Surface);
		}

		public Point ToDesignerPoint()
		{
			return _sectionSurface.ToDesigner(ToPointF());
		}
	}
}
