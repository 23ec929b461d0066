/*
 * Draws one radial parallel area series as a filled polygon. Layout collects the location of each
 * point view into the x and y lists and closes the ring by repeating the first vertex. Drawing
 * then fills that polygon with the applied style. Layout must run before drawing, because the
 * lists are created there.
 */
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Components;
using GrapeCity.DataVisualization.CoordinateSystem.Polar;
using GrapeCity.DataVisualization.Chart.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _AreaRadialParallelSeriesView : _BaseParallelSeriesView<IAreaRadialParallelPlotView, IParallelPointView, IParallelSeriesDataModel>
	{
		/// <summary>
		/// Polygon vertex coordinates, rebuilt on every layout; x and y stay index-aligned because
		/// both are always pushed together.
		/// </summary>
		private List<double> x;
		private List<double> y;

        /// <param name="plotView"></param>
        /// <param name="series"></param>
		public _AreaRadialParallelSeriesView(IAreaRadialParallelPlotView plotView, IParallelSeriesDataModel series) : base(plotView, series)
		{

		}

        /// <param name="render"></param>
        /// <param name="rectangle"></param>
        /// <param name="context"></param>
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			base._layoutContent(render, rectangle, context);

			x = new List<double>();

			y = new List<double>();

			var points = _getParallelPointViews();

			for (var i = 0; i < points.Length; i++)
			{
				var point = points[i];

				var pointLocation = point._getLocation();

				// Points without a location are skipped, so the polygon joins the remaining
				// neighbours directly.
				if (pointLocation != null)
				{
					ArrayExtension.push(x, pointLocation.x);

					ArrayExtension.push(y, pointLocation.y);
				}
			}

			// Example: point locations A, B and C give the vertex lists A, B, C, A, which closes
			// the shape.
			if (points.Length > 0)
			{
				ArrayExtension.push(x, ArrayExtension.@get(x, 0));

				ArrayExtension.push(y, ArrayExtension.@get(y, 0));
			}
		}

        /// <param name="render"></param>
        /// <param name="context"></param>
		protected override void _drawView(IRender render, IRenderContext context)
		{
			render.beginTransform();

			_applyStyle(render, context);

			// Empty lists draw nothing, but the transform is still begun and restored.
			if (x.Count > 0 && y.Count > 0)
			{
				render.drawPolygon(x, y, null, null);
			}

			render.restoreTransform();
		}

        /// <param name="point"></param>
        /// <returns></returns>
		protected override IParallelPointView _createPointView(IParallelPointDataModel point)
		{
			// A point with a null raw value gets no point view, so it never becomes a polygon
			// vertex.
			if (point._getValue().rawValue != null)
			{
				return new _AreaRadialParallelPointView(this, point, null);
			}

			return null;
		}
	}
}
