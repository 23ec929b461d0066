/*
 * Surface that returns a drag delta unchanged, keeps no move state, paints nothing, and turns an
 * arrow-key step into one screen pixel per pressed axis.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System.Drawing;
using Internal = GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	internal sealed class NullSurface : IDesignSurface
	{
		public static readonly IDesignSurface Instance = new NullSurface();

		private NullSurface()
		{
		}

		public static SizeF PixelStep
		{
			get
			{
				// One pixel is 1/dpi inch, further divided by CmToInch in metric mode.
				float cmConvertion = Internal.DesignSettings.DesignUnits == MeasurementUnits.Metric ? Internal.DesignSettings.CmToInch : 1.0f;
				return new SizeF(1 / (Internal.DesignSettings.dpiX * cmConvertion), 1 / (Internal.DesignSettings.dpiY * cmConvertion));
			}
		}

		public void BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
		{
		}

		public void EndMove()
		{
		}

		public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
		{
			return delta;
		}

		public SizeF MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			var xStep = PixelStep;
			// Only the sign of each component is used; a zero component leaves that axis still.
			xStep.Width *= delta.Width > 0 ? 1 : (delta.Width < 0 ? -1 : 0);
			xStep.Height *= delta.Height > 0 ? 1 : (delta.Height < 0 ? -1 : 0);
			return xStep;
		}

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
		}

		public void Dispose()
		{
		}
	}
}
