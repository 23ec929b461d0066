/*
 * Splits the non-null points into parallel x and y lists. It hands them, with prePoint, nextPoint
 * and four empty lists, to _SplineCurveShape._calculateCoefficients, then builds the spline shape
 * from all six lists.
 */
namespace GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

	public class _SplineLineShapeBuilder
	{
		public static readonly _SplineLineShapeBuilder _defaultBuilder = new _SplineLineShapeBuilder();
	
		public IPolylineShape _buildSplineLineShape(List<IPoint> points, IPoint prePoint, IPoint nextPoint)
		{
			var pointsX = new List<double>();
			var pointsY = new List<double>();
			points.forEach(point => {
				// Null entries are skipped, so the coordinate lists can be shorter than points but
				// always stay equal in length to each other.
				if (point == null)
				{
					return;
				}
				pointsX.push(point.x);
				pointsY.push(point.y);
			});
			var bcix = new List<IPoint>();
			var bciy = new List<IPoint>();
			var ctpx = new List<IPoint>();
			var ctpy = new List<IPoint>();
			_SplineCurveShape._calculateCoefficients(pointsX, pointsY, bcix, bciy, ctpx, ctpy, prePoint, nextPoint);
			return new _SplineCurveShape(pointsX, pointsY, bcix, bciy, ctpx, ctpy);
		}
	}
