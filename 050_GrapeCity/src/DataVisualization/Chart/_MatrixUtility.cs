/*
 * Static helpers that build and apply affine matrices for chart geometry. They map single points,
 * point lists, parallel x/y coordinate lists and raw x/y pairs through an IMatrix. They also
 * change a caller's matrix in place by scaling around a point or by adding a translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Geometry2D;
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;
namespace GrapeCity.DataVisualization.Chart
{
	public class _MatrixUtility
	{
		public static IMatrix _buildRotateMatrix(double angle, IPoint center = null)
		{
			var result = new Matrix();
			result.rotate(angle, center);
			return result;
		}
		public static IPoint _transformPoint(IMatrix matrix, IPoint point, IPoint output = null)
		{
			return matrix.transformPoint(point.x, point.y, output);
		}
		public static List<IPoint> _transformPoints(IMatrix matrix, List<IPoint> points)
		{
			return points.map(point => _transformPoint(matrix, point));
		}

		public static IPolyline _transformCurve(IMatrix matrix, List<double> xs, List<double> ys)
		{
			// xs and ys are paired by index, so lists of unequal length are rejected before any
			// point is mapped.
			if (xs.Count != ys.Count)
			{
				throw new AssertError(ErrorCode.InvalidArgument, new object[] { xs, ys });
			}
			var result = new _Polyline(new List<double> { }, new List<double> { });
			for (var i = 0; i < xs.Count; i++)
			{
				var p = matrix.transformPoint(xs.get(i), ys.get(i));
				result._xs.push(p.x);
				result._ys.push(p.y);
			}
			return result;
		}

		public static List<double> _transformCoordinatePoint(IMatrix matrix, double x, double y, List<double> output = null)
		{

			IPoint p = null;
			if (output != null)
			{
				p = matrix.transformPoint(x, y);
				// A caller-supplied list with at least two slots is overwritten in its first two
				// positions and returned; a shorter list is not used, and a fresh two-element list
				// is returned instead.
				if (output.Count >= 2)
				{
					output.set(0, p.x);
					output.set(1, p.y);
				}
				else
				{
					output = new List<double> { };
					output.push(p.x);
					output.push(p.y);
				}
			}
			else
			{
				output = new List<double> { };
				p = matrix.transformPoint(x, y, null);
				output.push(p.x);
				output.push(p.y);
			}
			return output;
		}
		public static void _scaleAt(IMatrix matrix, double scaleX, double scaleY, IPoint center = null)
		{
			var fixedPointX = center != null ? center.x : 0;
			var fixedPointY = center != null ? center.y : 0;
			// The offset terms keep the center fixed: with center x 10 and scaleX 2, the x offset
			// is 10*(1-2) = -10, so x 10 maps to 10*2-10 = 10.
			matrix.transform(new Matrix(new List<double> { scaleX, 0, 0, scaleY, fixedPointX * (1 - scaleX), fixedPointY * (1 - scaleY) }));
		}
		public static void _translatePrepend(IMatrix matrix, double offsetX, double offsetY)
		{
			IMatrix translateMatrix = new Matrix(new List<double> { 1, 0, 0, 1, offsetX, offsetY });
			// The combination reads the caller's matrix before reset clears it; the result is then
			// written back so the caller's instance changes in place.
			translateMatrix.transform(matrix);
			matrix.reset();
			matrix.transform(translateMatrix);
		}
	}
}
