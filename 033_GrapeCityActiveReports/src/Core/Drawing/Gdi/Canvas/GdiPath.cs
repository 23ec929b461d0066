/*
 * Wraps a GDI+ GraphicsPath behind the IPath figure-building interface, tracking the pen position
 * in _current so every line, Bezier and arc segment starts where the previous one ended. Callers
 * open a figure with BeginFigure, append segments, and finish with EndFigure, which may close the
 * figure. Elliptical arcs and quadratic curves have no direct GraphicsPath counterpart, so they
 * are converted into cubic Bezier segments. After Close or Dispose, IsClosed is set and every
 * building method returns without doing anything.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Canvas
{
  /// <summary>
  /// Represents a shape composed of a set of primitive IPathType objects.
  /// </summary>
  internal sealed class GdiPath : IPath
  {
    #region Properties

    /// <summary>
    /// Gets or sets an instance of GraphicPath
    /// </summary>
    public GraphicsPath Path { get; private set; }

    /// <summary>
    /// Determines if <see cref="Path"/> is closed
    /// </summary>
    public bool IsClosed { get; private set; }

    public bool FigureStarted { get; private set; }

    public bool FigureHasSegments { get; private set; }

    #endregion

    /// <summary>
    /// Pen position that each new segment starts from; set by BeginFigure and advanced to the end
    /// point of every added segment.
    /// </summary>
    private PointF _current;

    public GdiPath()
    {
      Path = new GraphicsPath();
    }

    ~GdiPath()
    {
      Path?.Dispose();
    }

    /// <summary>
    /// Resets the flags and nulls Path, so GetBounds then returns an empty rectangle and later
    /// disposal sees nothing left to release.
    /// </summary>
    public void Dispose()
    {
      if (Path == null)
        return;

      IsClosed = true;
      FigureStarted = false;
      FigureHasSegments = false;
      Path.Dispose();
      Path = null;
      GC.SuppressFinalize(this);
    }

    public void SetFillMode(GrapeCity.Documents.Drawing.FillMode fillMode)
    {
      if (IsClosed)
        return;

      Path.FillMode = fillMode == GrapeCity.Documents.Drawing.FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate;
    }

    #region Path methods

    /// <summary>
    /// StartFigure keeps the next segment from being joined to the previous figure; the given point
    /// only becomes the pen position and adds no point until a segment follows.
    /// </summary>
    public void BeginFigure(PointF point)
    {
      if (IsClosed)
        return;

      Path.StartFigure();
      _current = new PointF(point.X, point.Y);

      FigureStarted = true;
      FigureHasSegments = false;
    }

    public void EndFigure(FigureEnd figureEnd)
    {
      if (IsClosed)
        return;

      if (figureEnd == FigureEnd.Closed)
        Path.CloseFigure();

      FigureStarted = false;
      FigureHasSegments = false;
    }

    public void CancelFigure()
    {
      if (IsClosed)
        return;

      throw new NotImplementedException();
    }

    /// <summary>
    /// Unlike Dispose, this leaves Path intact, so the built shape can still be measured and drawn
    /// while further edits are ignored.
    /// </summary>
    public void Close()
    {
      _current = PointF.Empty;

      IsClosed = true;
      FigureStarted = false;
      FigureHasSegments = false;
    }

    /// <summary>
    /// Gets bounding ractangle for current path
    /// </summary>
    /// <returns>An instance of RectangleF which defines bounding rectangle</returns>
    public RectangleF GetBounds()
    {
      if (Path == null)
        return RectangleF.Empty;

      var b = Path.GetBounds();
      return new RectangleF(b.X, b.Y, b.Width, b.Height);
    }

    /// <summary>
    /// The six Matrix3x2 components map directly to the GDI+ matrix elements; the Matrix is
    /// disposed once the transformed bounds are read.
    /// </summary>
    public RectangleF GetBounds(Matrix3x2 m)
    {
      if (Path == null)
        return RectangleF.Empty;

      using (var matrix = new Matrix(m.M11, m.M12, m.M21, m.M22, m.M31, m.M32))
      {
        var b = Path.GetBounds(matrix);
        return new RectangleF(b.X, b.Y, b.Width, b.Height);
      }
    }

    /// <summary>
    /// Converts an elliptical arc given by end point, radii, rotation, size and sweep flags into a
    /// center-parameterized ellipse, then approximates it with up to six cubic Beziers.
    /// </summary>
    public void AddArc(ArcSegment arcSegment)
    {
      if (IsClosed)
        return;

      float x1 = _current.X;
      float y1 = _current.Y;

      float x2 = arcSegment.Point.X;
      float y2 = arcSegment.Point.Y;

      // An arc whose end point coincides with the pen position draws nothing.
      if (Math.Abs(x1 - x2) < 1.0e-4f && Math.Abs(y1 - y2) < 1.0e-4f)
        return;

      var rx = Math.Abs(arcSegment.Size.Width);
      var ry = Math.Abs(arcSegment.Size.Height);

      // A zero radius flattens the ellipse, so the arc degenerates into a straight line.
      if (rx < 1.0e-4f || ry < 1.0e-4f)
      {
        AddLine(arcSegment.Point);
        return;
      }

      // Half the chord, rotated by minus the ellipse rotation into the ellipse's own axes.
      float x = (x1 - x2) / 2.0f;
      float y = (y1 - y2) / 2.0f;

      float angle = arcSegment.RotationAngle * 3.1415927f / 180.0f;

      float sinPhi = (float)Math.Sin(angle);
      float cosPhi = (float)Math.Cos(angle);

      float x1p = x * cosPhi + y * sinPhi;
      float y1p = y * cosPhi - x * sinPhi;

      float x1p2 = x1p * x1p;
      float y1p2 = y1p * y1p;

      float rx2 = rx * rx;
      float ry2 = ry * ry;

      // A value above one means the radii are too small to span both end points.
      float coef = (x1p2 / rx2) + (y1p2 / ry2);

      bool largeArcFlag = arcSegment.ArcSize == ArcSize.Large;
      bool sweepFlag = arcSegment.SweepDirection == SweepDirection.Clockwise;

      float cxp, cyp;

      // The radii are scaled up just enough, and the center becomes the chord midpoint; e.g. a
      // radius-1 circle from (0,0) to (4,0) gives coef 4, radius 2 and center (2,0).
      if (coef > 1.0f)
      {
        coef = (float)Math.Sqrt(coef);

        rx *= coef;
        ry *= coef;

        cxp = 0.0f;
        cyp = 0.0f;
      }
      else
      {
        // The square-root factor positions the center; its sign selects which of the two candidate
        // ellipses yields the requested large/small, clockwise/counterclockwise combination.
        float sign = (float)Math.Sqrt(((rx2 * ry2) - (rx2 * y1p2) - (ry2 * x1p2)) / ((rx2 * y1p2) + (ry2 * x1p2)));
        if (largeArcFlag == sweepFlag)
          sign = -sign;

        cxp = (sign * rx * y1p) / ry;
        cyp = -(sign * ry * x1p) / rx;
      }

      float cx = ((x1 + x2) / 2.0f) + (cxp * cosPhi) - (cyp * sinPhi);
      float cy = ((y1 + y2) / 2.0f) + (cxp * sinPhi) + (cyp * cosPhi);

      // Angles are measured on the unit circle after dividing by the radii.
      float startAngle = (float)Math.Atan2((y1p - cyp) / ry, (x1p - cxp) / rx);
      float endAngle = (float)Math.Atan2((-y1p - cyp) / ry, (-x1p - cxp) / rx);

      float sweepAngle = endAngle - startAngle;
      // Clockwise sweeps are kept in [0, 2π) and counterclockwise ones in (-2π, 0].
      if (sweepFlag)
      {
        if (sweepAngle < 0.0f)
          sweepAngle = sweepAngle + 2.0f * (float)Math.PI;
      }
      else
      {
        if (sweepAngle > 0.0f)
          sweepAngle = sweepAngle - 2.0f * (float)Math.PI;
      }

      // Number of pieces, each spanning at most π/3; e.g. a sweep of π/2 gives 1.5 + 0.9999,
      // truncated to 2. A zero sweep gives 0 and falls back to a line.
      var segs = (int)(Math.Abs(sweepAngle * 3.0f / ((float)Math.PI)) + 1.0f - 1.0e-4f);

      if (segs == 0)
      {
        AddLine(arcSegment.Point);
        return;
      }

      // From here segs counts the intermediate pieces; the loop runs segs + 1 times with delta per
      // piece, π/4 in the example above.
      --segs;

      var delta = sweepAngle / (segs + 1);
      // 4/3·tan(delta/4) is the handle length that makes a cubic Bezier follow a circular arc of
      // angle delta.
      var t = (float)Math.Tan(0.25f * delta) * 4.0f / 3.0f;

      var sinStartAngle = (float)Math.Sin(startAngle);
      var cosStartAngle = (float)Math.Cos(startAngle);

      for (int i = 0; i < segs + 1; ++i)
      {
        if (i < segs)
        {
          startAngle += delta;
          sweepAngle -= delta;
        }
        else
        {
          // The last piece is recomputed from whatever sweep remains and ends exactly on the
          // requested point, so rounding never leaves a gap.
          startAngle = endAngle;
          if (sweepAngle != delta)
            t = (float)Math.Tan(0.25f * sweepAngle) * 4.0f / 3.0f;
        }

        var sinEndAngle = (float)Math.Sin(startAngle);
        var cosEndAngle = (float)Math.Cos(startAngle);

        float x3, y3;

        if (i < segs)
        {
          x3 = (cosPhi * rx * cosEndAngle) - (sinPhi * ry * sinEndAngle) + cx;
          y3 = (sinPhi * rx * cosEndAngle) + (cosPhi * ry * sinEndAngle) + cy;
        }
        else
        {
          x3 = x2;
          y3 = y2;
        }

        // Tangents at the piece's start and end angles, scaled by t below, become the two control
        // points.
        float p1x = (-cosPhi * rx * sinStartAngle) - (sinPhi * ry * cosStartAngle);
        float p1y = (-sinPhi * rx * sinStartAngle) + (cosPhi * ry * cosStartAngle);

        float p2x = (cosPhi * rx * sinEndAngle) + (sinPhi * ry * cosEndAngle);
        float p2y = (sinPhi * rx * sinEndAngle) - (cosPhi * ry * cosEndAngle);

        AddBezier(new PointF(x1 + p1x * t, y1 + p1y * t), new PointF(x3 + p2x * t, y3 + p2y * t), new PointF(x3, y3));

        sinStartAngle = sinEndAngle;
        cosStartAngle = cosEndAngle;

        x1 = x3;
        y1 = y3;
      }
    }

    public void AddLine(PointF pointTo)
    {
      if (IsClosed)
        return;

      FigureHasSegments = true;
      // The first argument is read before the assignment, so the line runs from the old pen
      // position to the new one.
      Path.AddLine(_current, _current = pointTo);
    }

    public void AddBezier(PointF p1, PointF p2, PointF endPoint)
    {
      if (IsClosed)
        return;

      FigureHasSegments = true;
      Path.AddBezier(_current, p1, p2, _current = endPoint);
    }

    /// <summary>
    /// Elevates a quadratic curve to a cubic: each control point lies two thirds of the way from an
    /// end toward p1; e.g. (0,0), p1 (3,3), end (6,0) give (2,2) and (4,2).
    /// </summary>
    public void AddQuadraticBezier(PointF p1, PointF endPoint)
    {
      if (IsClosed)
        return;

      FigureHasSegments = true;
      PointF c1 = new PointF((p1.X - _current.X) * (2.0f / 3.0f) + _current.X, (p1.Y - _current.Y) * (2.0f / 3.0f) + _current.Y);
      PointF c2 = new PointF(endPoint.X + (2.0f / 3.0f) * (p1.X - endPoint.X), endPoint.Y + (2.0f / 3.0f) * (p1.Y - endPoint.Y));

      Path.AddBezier(_current, c1, c2, endPoint);
      _current = endPoint;
    }

    #endregion
  }
}
