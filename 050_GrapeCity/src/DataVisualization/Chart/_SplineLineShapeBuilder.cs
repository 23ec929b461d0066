/*
 * Builds a spline shape from a polyline: the non-null points are split into X and Y lists, which
 * go with four new empty lists and prePoint and nextPoint to _calculateCoefficients, and then into
 * a new _SplineCurveShape.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
	public class _SplineLineShapeBuilder {
		public static readonly _SplineLineShapeBuilder _defaultBuilder = new _SplineLineShapeBuilder();

		public IPolylineShape _buildSplineLineShape(List<IPoint> points, IPoint prePoint, IPoint nextPoint) {
			var data = new {
				X = new List<double>(),
				Y = new List<double>()
			};
			points.ForEach(point => {
				// Dropping null points keeps X and Y the same length.
				if (point == null) { return; }
				data.X.Add(point.x);
				data.Y.Add(point.y);
			});
			List<IPoint> Cx = new List<IPoint>(),
				Cy = new List<IPoint>(),
				Dx = new List<IPoint>(),
				Dy = new List<IPoint>();
			_SplineCurveShape._calculateCoefficients(data.X, data.Y, Cx, Cy, Dx, Dy, prePoint, nextPoint);
			return new _SplineCurveShape(data.X, data.Y, Cx, Cy, Dx, Dy, null);
		}
	}
}
