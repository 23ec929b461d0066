/*
 * Draws a donut segment or ring on a render engine and is exposed as a shared instance under the
 * api name "drawDonut". Degenerate inputs are filtered out first. Then either a path from the
 * default path builder or an ellipse is drawn, depending on the radii and the sweep.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DrawDonutRenderApi : IDrawDonutRenderApi, IRenderApi
    {
        public static readonly _DrawDonutRenderApi _drawDonutRenderApi = new _DrawDonutRenderApi();


		public _DrawDonutRenderApi()
		{
			api = "drawDonut";
		}

		public void drawDonut(IRenderEngine renderEngine, double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IRegion clipping = null, IMatrix transform = null)
		{
			// A radius that is not positive, or a zero sweep, draws nothing.
			if (radius <= 0)
			{
				return;
			}
			if (sweepAngle == 0)
			{
				return;
			}
			// A negative inner radius draws a full circle of the outer radius, ignoring the angles
			// and not passing the transform.
			if (innerRadius < 0)
			{
				renderEngine.drawEllipse(cx, cy, radius, radius, clipping, null);
				return;
			}
			// When the radii differ, the segment is built as a closed path and filled with the
			// nonzero rule.
			if (innerRadius != radius)
			{
				var path = _PathBuilder._defaultPathBuilder._buildDonutSegment(
					cx,
					cy,
					radius,
					innerRadius,
					startAngle,
					sweepAngle);
				renderEngine.drawPath(
					path,
					PathFillType.Nonzero,
					LineCap.Butt,
					LineJoin.Miter,
					clipping,
					transform);
			}
			else
			{
				// With equal radii and a sweep of at least 2π, a circle is drawn with fill set to
				// none, and the previous fill is restored afterwards so later drawing keeps it.
				if (sweepAngle >= _Utility._PI2)
				{
					var fillColor = renderEngine.fill;
					renderEngine.fill = _CssColor._none();
					renderEngine.drawEllipse(cx, cy, radius, radius, clipping, null);
					renderEngine.fill = fillColor;
				}
				else
				{
					var path = _PathBuilder._defaultPathBuilder._buildDonutSegment(
						cx,
						cy,
						radius,
						innerRadius,
						startAngle,
						sweepAngle);
					renderEngine.drawPath(
						path,
						PathFillType.Nonzero,
						LineCap.Butt,
						LineJoin.Miter,
						clipping,
						transform);
				}
			}
		}

		public string api { get; private set; }
	}
}
