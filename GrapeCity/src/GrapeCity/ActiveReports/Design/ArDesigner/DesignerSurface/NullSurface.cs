/*
 * Passes deltas through unchanged and makes keyboard moves of one screen pixel in design units. It
 * serves as the no-op main surface and supplies the pixel step GridSurface uses when snapping is
 * off. A single shared instance exists behind a private constructor.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	internal sealed class NullSurface : IDesignSurface
	{
		private NullSurface()
		{
		}

		public static readonly IDesignSurface Instance = new NullSurface();

		public static SizeF PixelStep
		{
			get
			{
				// One pixel in design units per axis: 1 / dpi for inches, with dpi scaled by the
				// metric factor for metric units.
				var inch = GridSettings2.DesignUnits == MeasurementUnits.Metric ? GridSettings2.CmToInch : 1f;
				return new SizeF(1f / (GridSettings2.dpiX * inch), 1f / (GridSettings2.dpiY * inch));
			}
		}

		public void BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
		{
		}

		public void EndMove()
		{
		}

		public SizeF MoveControls(SizeF controlDelta, MoveControlsOptions options)
		{
			return controlDelta;
		}

		public SizeF MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			var snap = PixelStep;
			// Each axis moves one pixel step in the direction of the delta's sign, or not at all
			// when that component is zero.
			snap.Width *= delta.Width > 0 ? 1 : (delta.Width < 0 ? -1 : 0);
			snap.Height *= delta.Height > 0 ? 1 : (delta.Height < 0 ? -1 : 0);
			return snap;
		}

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
		}

		public void Dispose()
		{
		}
	}
}
