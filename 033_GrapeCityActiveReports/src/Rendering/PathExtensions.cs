/*
 * Converts a PathEx into a GDI+ GraphicsPath by flattening its segments into parallel point and
 * point-type lists, using GDI+ path point type codes. Move, line and Bezier segments add one or
 * three points. A closed sub-path end sets the close flag on the last point type, and an open one
 * adds nothing. A null path yields null, and a path without points yields an empty GraphicsPath
 * with the same fill mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Rendering
{
  /// <summary>
  /// Extension methods to work with System.Drawing.Drawing2D.GraphicsPath class.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class PathExtensions
  {
    /// <summary>
    /// GDI+ point types: 0 starts a figure, 1 is a line point, 3 is a cubic Bezier point, and the
    /// 128 flag closes the sub-path.
    /// </summary>
    private const int PointTypeStart = 0;
    private const int PointTypeLine = 1;
    private const int PointTypeBezier = 3;

    private const int PointTypeEndSubPath = 128;
    private const int PointTypeLineEndSubPath = PointTypeLine | PointTypeEndSubPath;

    /// <summary>
    /// Converts the PathEx to the equivalent GraphicsPath instance. If the path is null the method
    /// also returns null.
    /// </summary>
    /// <param name="path">The instance of PathEx which should be transformed to GraphicsPath</param>
    /// <returns>An instance of GraphicsPath</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static GraphicsPath ToGdi(this PathEx path)
    {
      if (path== null)
        return null;

      var points = new List<Vector2>();
      var types = new List<byte>();

      var p = path;
      // Only paths with more than two segments get the extra point for a closed sub-path made of a
      // lone MoveTo.
      var skipLastLineForClosedSubPaths = p.Segments.Count > 2;

      foreach (var seg in p.Segments)
      {
        switch (seg.Type)
        {
          case (PathEx.SegmentType.MoveTo):
            points.Add(seg.Point1);
            types.Add(PointTypeStart);
            break;
          case (PathEx.SegmentType.LineTo):
            points.Add(seg.Point1);
            types.Add(PointTypeLine);
            break;
          case (PathEx.SegmentType.BezierTo):
            points.Add(seg.Point1);
            points.Add(seg.Point2);
            points.Add(seg.Point3);
            types.Add(PointTypeBezier);
            types.Add(PointTypeBezier);
            types.Add(PointTypeBezier);
            break;
          case (PathEx.SegmentType.EndSubPath):
            if (seg.Closed)
            {
              // A closed sub-path that has only a start point gets a duplicate point typed
              // line-plus-close, so the start flag is not overwritten. Otherwise the close flag is
              // OR-ed onto the last point; e.g. MoveTo, LineTo, LineTo, closed end gives types 0,
              // 1, 129.
              if (skipLastLineForClosedSubPaths && types[types.Count-1] == PointTypeStart)
              {
                points.Add(points[points.Count-1]);
                types.Add(PointTypeLineEndSubPath);
              }
              else
                types[types.Count - 1] = (byte)(types[types.Count - 1] | PointTypeEndSubPath);
            }
            break;
        }
      }

      var fillMode = path.FillMode == FillModeEx.Alternating
        ? FillMode.Alternate
        : FillMode.Winding;

      // The Vector2 list is converted to points for the GraphicsPath constructor, which takes
      // matching point and type arrays.
      return points.Count == 0
        ? new GraphicsPath(fillMode)
        : new GraphicsPath(points.ToArray().ToPoints(), types.ToArray(), fillMode);
    }
  }
}
