using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class AreaRenderer : LineRenderer
	{
		protected override ChartDrawable CreateBarStyle(SeriesStyleBase style)
		{
			ThickLineStyle lineSeriesStyle = style as ThickLineStyle;
			// The width is capped at the layer depth band. lineSeriesStyle is checked for null here
			// as well as below.
			float width = lineSeriesStyle != null ? System.Math.Min(lineSeriesStyle.Width, Layer.pxj * Layer.pxk) : 0f;
            ThickLine3D polygon = null;
			if (lineSeriesStyle != null)
			{
				// Assumes Backdrop is not null whenever the style is a ThickLineStyle.
				polygon = new ThickLine3D(lineSeriesStyle.Line, lineSeriesStyle.Backdrop.GraphicsBackdrop, width, lineSeriesStyle.Thickness, null);
			}
			return polygon;
		}

		protected override void DrawPolyline(Graphics3DBase device, ChartDrawable shape, PointF[] points)
		{
			ThickLine3D line = shape as ThickLine3D;
			if (line != null && points.Length > 1)
			{
				line.PointData = points;
				device.Draw(line);
			}
		}

    }
}
