/*
 * Converts SVG-style path data into a PathEx of move, line, cubic Bézier, arc and close segments,
 * and can also scale it by a 'scale(x, y)' transform. FromString hands the string to ParsePath,
 * which splits it into tokens and walks them while tracking the current point, the start of the
 * current subpath and the last quadratic control point. Because of that shared state, each
 * command's output depends on the commands before it. Quadratic commands become cubic segments
 * through ConvertToCubicBezier. Arcs get their circle center from CenterX, CenterY and
 * IsAboveLine, and their signed sweep from CalculateSweep.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace GrapeCity.ActiveReports.Drawing
{
  /// <summary>
  /// Helper class to build path svg
  /// </summary>
  public class PathBuilder
  {
     /// <summary>
     /// Parse data into PathEx object
     /// </summary>
     /// <param name="data">data to parse</param>
     /// <param name="transform">transform matrix value</param>
    public static PathEx FromString(string data, string transform = null)
    {
      PathEx path = ParsePath(data);
      if(!string.IsNullOrEmpty(transform))
      {
        // Only a transform whose text starts exactly with 'scale(' is applied; any other transform
        // is ignored. For 'scale(2, 3)' the split gives 'scale' and '2, 3)', so x = 2 and y = 3.
        var matrix = transform.Split('(');
        if (matrix[0] == "scale")
        {
          // Two comma-separated values are expected here, because vec[1] is read unconditionally.
          var vec = matrix[1].Split(',');
          float x = float.Parse(vec[0].Trim(), CultureInfo.InvariantCulture);
          float y = float.Parse(vec[1].TrimEnd(')').Trim(), CultureInfo.InvariantCulture);
          path.Transform(Matrix3x2.CreateScale(x, y));
        }
      }
      return path;
    }

    private static PathEx ParsePath(string data)
    {
      PathEx path = new PathEx();
      // Winding matches SVG's default nonzero fill rule.
      path.FillMode = FillModeEx.Winding;

      //Split data by space
      var raw = data.Split(' ').Where(x => !string.IsNullOrEmpty(x)).ToArray();
      List<string> split = new List<string>();
      //Split alphabet from coordinate value
      for (int i = 0; i < raw.Length; i++)
      {
        string item = raw[i];
        // A token of two or more characters ending in a non-digit is split into its body and that
        // last character, so '20L' becomes '20' and 'L'. A letter at the front, as in 'M10', is
        // not split off; the token stays whole and, being longer than one character, is later
        // skipped.
        char last = item[item.Length - 1];
        string tail = last.ToString();
        int temp;
        if (item.Length > 1 && !int.TryParse(tail, out temp))
        {
          split.Add(item.Substring(0, item.Length - 1));
          split.Add(tail);
        }
        else
        {
          split.Add(item);
        }
      }

      // These carry state across commands: the current point, the point a close returns to, and
      // the last quadratic control used by T.
      var prevPoint = Vector2.Zero;
      var subpathStart = Vector2.Zero;
      var quadControl = Vector2.Zero;
      char lastCmd = ' ';
      for (int i = 0; i < split.Count; i++)
      {
        string item = split[i];
        if (item == null)
          continue;
        int length = item.Length;
        // Only one-character tokens are read as commands. Each command consumes its numbers by
        // advancing i past them. Leftover numbers are skipped, though a one-digit leftover still
        // passes through the switch and updates lastCmd.
        if (length == 1)
        {
          char cmd = item[0];
          switch (cmd)
          {
            case 'A':
              {
                float startX = prevPoint.X;
                float startY = prevPoint.Y;
                // Tokens are laid out as radius at i+1, flags at i+4 and i+5, and end point at i+6
                // and i+7. The token at i+2 is never read, and the value at i+3 is parsed but not
                // used. The arc is drawn on a circle of this single radius. Too few tokens make
                // the split indexer throw.
                float radius = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float.Parse(split[i + 3], CultureInfo.InvariantCulture);
                float largeArc = float.Parse(split[i + 4], CultureInfo.InvariantCulture);
                int sweep = int.Parse(split[i + 5], CultureInfo.InvariantCulture);
                float endX = float.Parse(split[i + 6], CultureInfo.InvariantCulture);
                float endY = float.Parse(split[i + 7], CultureInfo.InvariantCulture);

                double startangle = 0;
                double centerX = 0;
                double centerY = 0;
                double sweepAngle = 0;

                // These are the two circles of this radius that pass through both the start and
                // end points, one on each side of the chord.
                var centerX1 = CenterX(startX, startY, endX, endY, radius, true);
                var centerY1 = CenterY(startX, startY, endX, endY, radius, true);

                var centerX2 = CenterX(startX, startY, endX, endY, radius, false);
                var centerY2 = CenterY(startX, startY, endX, endY, radius, false);

                float midPointX = (startX + endX) / 2;
                float midPointY = (startY + endY) / 2;

                bool var = IsAboveLine(startX, startY, endX, endY, centerX1, centerY1);
                double xDelta = 0, yDelta = 0;
                // CenterX yields NaN when the radius is less than half the chord, or when start
                // equals end. The center then falls back to the chord midpoint while the radius
                // stays unchanged.
                if(double.IsNaN(centerX1))
                {
                  centerX = midPointX;
                  centerY = midPointY;
                }
                else if (largeArc == 0 && sweep == 0)
                {
                  // Flag pairs (0,0) and (1,1) pick the center whose cross product against the
                  // chord is negative: centerX1 when var is true, otherwise centerX2. Pairs (0,1)
                  // and (1,0) pick the other side. Flag values other than 0 and 1 match no branch
                  // and leave the center at (0,0).
                  centerX = var ? centerX1 : centerX2;
                  centerY = var ? centerY1 : centerY2;
                }
                else if (largeArc == 0 && sweep == 1)
                {
                  centerX = var ? centerX2 : centerX1;
                  centerY = var ? centerY2 : centerY1;
                }
                else if (largeArc == 1 && sweep == 1)
                {
                  centerX = var ? centerX1 : centerX2;
                  centerY = var ? centerY1 : centerY2;
                }
                else if (largeArc == 1 && sweep == 0)
                {
                  centerX = var ? centerX2 : centerX1;
                  centerY = var ? centerY2 : centerY1;
                }

                // Both angles are in degrees within (-180, 180]; sweepAngle holds the end point's
                // angle, not a sweep. For center (0,0), start (0,-5) and end (0,5), they are -90
                // and 90.
                startangle = Math.Atan2(startY - centerY, startX - centerX) * 180 / Math.PI;
                sweepAngle = Math.Atan2(endY - centerY, endX - centerX) * 180 / Math.PI;
                var sweepDiff = CalculateSweep(startangle, sweepAngle, sweep);

                // AddArc takes the circle's bounding square, so its corner is the center minus the
                // radius on both axes and its side is 2r.
                xDelta = centerX - radius;
                yDelta = centerY - radius;

                // A full-turn sweep is added as two consecutive half arcs, the second starting
                // where the first ends.
                if (sweepDiff == 360 || sweepDiff == -360)
                {
                  path.AddArc((float)xDelta, (float)yDelta, radius * 2, radius * 2, (float)startangle, (float)sweepDiff / 2);
                  path.AddArc((float)xDelta, (float)yDelta, radius * 2, radius * 2, ((float)startangle + ((float)sweepDiff / 2)), (float)sweepDiff / 2);
                }
                else
                  path.AddArc((float)xDelta, (float)yDelta, radius * 2, radius * 2, (float)startangle, (float)sweepDiff);

                prevPoint = new Vector2(endX, endY);
                // This skips the seven argument tokens, so the loop's own increment lands on the
                // next command.
                i = i + 7;
              }
              break;
            case 'T':
              {
                // After a Q or T, the new control is the previous control reflected through the
                // current point; otherwise it is the current point. For example, end (10,0) and
                // control (5,5) give (15,-5).
                bool smooth = lastCmd == 'Q' || lastCmd == 'T';
                float controlLastX = prevPoint.X;
                float controlLastY = prevPoint.Y;
                float lastX = smooth ? quadControl.X : prevPoint.X;
                float lastY = smooth ? quadControl.Y : prevPoint.Y;
                float controlX = controlLastX + (controlLastX - lastX);
                float controlY = controlLastY + (controlLastY - lastY);
                float endX = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float endY = float.Parse(split[i + 2], CultureInfo.InvariantCulture);
                path.SegmentsInternal.Add(ConvertToCubicBezier(controlLastX, controlLastY, controlX, controlY, endX, endY));
                // Saving the reflected control lets a chain of T commands keep reflecting from
                // each other.
                quadControl = new Vector2(controlX, controlY);
                prevPoint = new Vector2(endX, endY);
                i = i + 2;
              }
              break;
            case 'Q':
              {
                // The start point is the current point.
                float startX = prevPoint.X;
                float startY = prevPoint.Y;
                float controlX = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float controlY = float.Parse(split[i + 2], CultureInfo.InvariantCulture);
                float endX = float.Parse(split[i + 3], CultureInfo.InvariantCulture);
                float endY = float.Parse(split[i + 4], CultureInfo.InvariantCulture);
                path.SegmentsInternal.Add(ConvertToCubicBezier(startX, startY, controlX, controlY, endX, endY));
                // Remembered so that a following T can reflect this control through the new end
                // point.
                quadControl = new Vector2(controlX, controlY);
                prevPoint = new Vector2(endX, endY);
                i = i + 4;
              }
              break;
            case 'C':
              {
                float controlX = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float controlY = float.Parse(split[i + 2], CultureInfo.InvariantCulture);
                float controlX2 = float.Parse(split[i + 3], CultureInfo.InvariantCulture);
                float controlY2 = float.Parse(split[i + 4], CultureInfo.InvariantCulture);
                float endX = float.Parse(split[i + 5], CultureInfo.InvariantCulture);
                float endY = float.Parse(split[i + 6], CultureInfo.InvariantCulture);
                // This case reads only absolute coordinates. Because lastCmd becomes 'C', a
                // following T uses the current point as its control.
                prevPoint = new Vector2(endX, endY);
                path.SegmentsInternal.Add(PathEx.Segment.BezierTo(new Vector2(controlX, controlY), new Vector2(controlX2, controlY2), prevPoint));
                i = i + 6;
              }
              break;
            case 'M':
              {
                float param1 = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float param2 = float.Parse(split[i + 2], CultureInfo.InvariantCulture);
                path.SegmentsInternal.Add(PathEx.Segment.MoveTo(prevPoint = new Vector2(param1, param2)));
                // Recorded so that a later Z or z can return the current point here.
                subpathStart = prevPoint;
                i = i + 2;
              }
              break;
            case 'm':
              {
                float param1 = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float param2 = float.Parse(split[i + 2], CultureInfo.InvariantCulture);
                // Offsets are relative to the current point. A leading 'm 5 5' starts from zero
                // and so acts like an absolute move to (5,5).
                prevPoint = new Vector2(param1 + prevPoint.X, param2 + prevPoint.Y);
                path.SegmentsInternal.Add(PathEx.Segment.MoveTo(prevPoint));
                subpathStart = prevPoint;
                i = i + 2;
              }
              break;
            case 'L':
              {
                float param1 = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float param2 = float.Parse(split[i + 2], CultureInfo.InvariantCulture);
                // The assignment inside the call updates the current point before the segment is
                // stored.
                path.SegmentsInternal.Add(PathEx.Segment.LineTo(prevPoint = new Vector2(param1, param2)));
                i = i + 2;
              }
              break;
            case 'l':
              {
                float param1 = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                float param2 = float.Parse(split[i + 2], CultureInfo.InvariantCulture);
                prevPoint = new Vector2(param1 + prevPoint.X, param2 + prevPoint.Y);
                path.SegmentsInternal.Add(PathEx.Segment.LineTo(prevPoint));
                i = i + 2;
              }
              break;
            case 'v':
              {
                // Only lowercase, relative v and h are handled; uppercase H and V fall to the
                // default case and their numbers are skipped.
                float param1 = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                prevPoint = new Vector2(prevPoint.X, prevPoint.Y + param1);
                path.SegmentsInternal.Add(PathEx.Segment.LineTo(prevPoint));
                i = i + 1;
              }
              break;
            case 'h':
              {
                float param1 = float.Parse(split[i + 1], CultureInfo.InvariantCulture);
                prevPoint = new Vector2(prevPoint.X + param1, prevPoint.Y);
                path.SegmentsInternal.Add(PathEx.Segment.LineTo(prevPoint));
                i = i + 1;
              }
              break;
            case 'Z':
            case 'z':
              path.SegmentsInternal.Add(PathEx.Segment.FigureEnd(true));
              // After a close, the current point returns to the start of the closed subpath, so a
              // following relative move is measured from there.
              prevPoint = subpathStart;
              break;
            // Unsupported letters, such as S or relative q, t, c and a, add nothing. Their numbers
            // are then skipped as leftovers.
            default:
              break;
          }
          // This runs for every one-character token, so only a T that directly follows a Q or T
          // reflects a control.
          lastCmd = cmd;

        }
      }
      return path;
    }

    private static bool IsAboveLine(double x1, double y1, double x2, double y2, double pointX, double pointY)
    {
      // This is the sign of the 2D cross product of start→end with start→point. For start (0,0),
      // end (10,0) and point (5,-5) it is 10·(-5) − 0·5 = -50, so the result is true.
      return ((x2 - x1) * (pointY - y1) - (y2 - y1) * (pointX - x1)) < 0;
    }

    private static double CalculateSweep(double startangle, double sweepAngle, int svgSweep)
    {
      // The angles are rounded to whole degrees before differencing. The start angle used by the
      // caller stays unrounded, so the drawn end can be off by up to one degree.
      startangle = Math.Round(startangle);
      sweepAngle = Math.Round(sweepAngle);
      double result = 0;
      // With svgSweep 1 the result is a positive sweep in (0, 360]. For example, start -90 and end
      // 90 give 180; start 30 and end 10 give 360 - 30 + 10 = 340; and equal angles give 360, a
      // full turn.
      if (svgSweep == 1)
      {
        if ((startangle >= 0 && sweepAngle >= 0) || (startangle <= 0 && sweepAngle <= 0))
        {
          if (sweepAngle > startangle)
            result = sweepAngle - startangle;
          else
            result = 360 - (startangle) + sweepAngle;
        }
        else if (startangle >= 0 && sweepAngle <= 0)
        {
          result = 360 - Math.Abs(startangle) - Math.Abs(sweepAngle);
        }
        else if (startangle <= 0 && sweepAngle >= 0)
        {
          result = sweepAngle - startangle;
        }
      }
      else
      {
        // Otherwise the result mirrors the positive case as a negative sweep in [-360, 0). For
        // example, start 30 and end 10 give -20, and equal angles give -360.
        if ((startangle >= 0 && sweepAngle >= 0) || (startangle <= 0 && sweepAngle <= 0))
        {
          if (sweepAngle < startangle)
            result = -(startangle - sweepAngle);
          else
            result = -(360 - (sweepAngle) + startangle);
        }
        else if (startangle >= 0 && sweepAngle <= 0)
        {
          result = -(startangle - sweepAngle);
        }
        else if (startangle <= 0 && sweepAngle >= 0)
        {
          result = -(360 - Math.Abs(startangle) - Math.Abs(sweepAngle));
        }
      }
      return result;
    }

    private static PathEx.Segment ConvertToCubicBezier(float startX, float startY, float controlX, float controlY, float endX, float endY)
    {
      //From http://fontforge.sourceforge.net/bezier.html
      float oneThird = 2.0f / 3;
      float controlStartX = startX + oneThird * (controlX - startX);
      float controlStartY = startY + oneThird * (controlY - startY);
      float controlEndX = endX + oneThird * (controlX - endX);
      float controlEndY = endY + oneThird * (controlY - endY);
      return PathEx.Segment.BezierTo(new Vector2(controlStartX, controlStartY), new Vector2(controlEndX, controlEndY), new Vector2(endX, endY));
    }

    private static double CenterX(double x1, double y1, double x2, double y2, double radius, bool minus)
    {
      double radius_power_two = radius * radius;
      // This is the full chord length; the formula below halves it. The offset from the midpoint
      // is sqrt(r² − (d/2)²) along the chord's unit normal ((y1−y2)/d, (x2−x1)/d).
      double distToMid = Math.Sqrt(((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)));
      double midX = (x1 + x2) / 2f;

      // minus selects the center on the opposite side of the chord. For start (0,0), end (10,0)
      // and r = 5, both candidates coincide at (5,0).
      if (!minus)
        return midX + Math.Sqrt((radius_power_two - (distToMid / 2) * (distToMid / 2))) * ((y1 - y2) / distToMid);
      else
        return midX - Math.Sqrt((radius_power_two - (distToMid / 2) * (distToMid / 2))) * ((y1 - y2) / distToMid);
    }

    private static double CenterY(double x1, double y1, double x2, double y2, double radius, bool minus)
    {
      double radius_power_two = radius * radius;
      double distToMid = Math.Sqrt(((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)));
      // This mirrors CenterX using the normal's y component, (x2 − x1)/d, so the same minus value
      // yields the matching coordinate of the same center.
      double midY = (y1 + y2) / 2f;

      if (!minus)
        return midY + Math.Sqrt((radius_power_two - (distToMid / 2) * (distToMid / 2))) * ((x2 - x1) / distToMid);
      else
        return midY - Math.Sqrt((radius_power_two - (distToMid / 2) * (distToMid / 2))) * ((x2 - x1) / distToMid);
    }
  }
}
