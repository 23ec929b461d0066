/*
 * Static helpers that build chart margins and apply 2D matrices to single points, point lists,
 * paired coordinate lists and raw x/y pairs. Matrices are given as six values, the last two being
 * the translation. The scale and translate helpers change the matrix passed in rather than
 * returning a new one.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  

  public class _MarginUtility
  {
    /// <summary>
    /// A null argument leaves that side at the default of a new _MarginOption.
    /// </summary>
    public static _MarginOption _buildMargin(double? left = null, double? top = null, double? right = null, double? bottom = null)
    {
      _MarginOption margin = new _MarginOption();
      if (left != null) margin.left = left.Value;
      if (right != null) margin.right = right.Value;
      if (top != null) margin.top = top.Value;
      if (bottom != null) margin.bottom = bottom.Value;
      return margin;
    }
  }

  public class _MatrixUtility
  {
    public static IMatrix _buildRotateMatrix(double angle, IPoint center = null)
    {
      var matrix = new Matrix(null);
      matrix.rotate(angle, center);
      return matrix;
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
      var points = new _Polyline(new List<double>(), new List<double>());
      if (xs.Count != ys.Count)
      {
        // Lists of different lengths throw here, before any point is transformed.
        throw new AssertError(ErrorCode.InvalidArgument, xs, ys);
      }
      for (var i = 0; i < xs.Count; i++)
      {
        var p = matrix.transformPoint(xs.get(i), ys.get(i));
        points.InterpolatedXs.push(p.x);
        points.InterpolatedYs.push(p.y);
      }
      return points;
    }
    public static List<double> _transformCoordinatePoint(IMatrix matrix, double x, double y, List<double> output = null)
    {
      // A list with two or more slots is reused and only its first two entries are overwritten. A
      // shorter or null list is replaced by a new two-element list, so the caller's list is left
      // unchanged.
      if (output != null && output.Count >= 2)
      {
        var p = matrix.transformPoint(x, y);
        output[0] = p.x;
        output[1] = p.y;
      }
      else
      {
        var p = matrix.transformPoint(x, y);
        output = new List<double>();
        output.push(p.x);
        output.push(p.y);
      }
      return output;
    }

    public static void _scaleAt(IMatrix matrix, double scaleX, double scaleY, IPoint center = null)
    {
      double x, y;
      if (center != null) { x = center.x; y = center.y; }
      else { x = 0; y = 0; }
      // The translation x*(1 - scaleX) keeps the centre fixed. For example, with centre x 10 and
      // scaleX 2 the offset is -10, so 10 maps to 2*10 - 10 = 10.
      matrix.transform(new Matrix(new List<double>
      {
        scaleX,0,
        0,scaleY,
        x*(1 - scaleX),y*(1 - scaleY)
      }));
    }
    public static void _translatePrepend(IMatrix matrix, double offsetX, double offsetY)
    {
      Matrix m = new Matrix(new List<double>
            {
                1,
                0,
                0,
                1,
                offsetX,
                offsetY
            });
      // The translation is combined with the existing matrix into m. The result is then written
      // back into the same matrix object, so holders of that reference see the prepended offset.
      m.transform(matrix);
      matrix.reset();
      matrix.transform(m);
    }
  }
  
}
