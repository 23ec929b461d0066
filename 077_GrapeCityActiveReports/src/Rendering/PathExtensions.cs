/*
 * Converts a PathEx into a GDI+ GraphicsPath by flattening its segments into parallel point and
 * point-type arrays. Each segment appends its points with the matching GDI+ point type, and a
 * closed figure end sets the close-subpath flag on the last point. The fill mode is mapped at the
 * end. A null path yields null, and a path with no points yields an empty GraphicsPath.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class PathExtensions
	{
		/// <summary>
		/// These are GDI+ PathPointType values for start, line and cubic Bézier, plus the
		/// close-subpath flag; the last constant combines line and close.
		/// </summary>
		const int PointTypeStart = 0;
		const int PointTypeLine = 1;
		const int PointTypeBezier = 3;
		const int PointTypeEndSubPath = 0x80;
		const int PointTypeLineEndSubPath = 0x81;

		/// <summary>
		/// Converts <see cref="PathEx"/> to the GDI+ <see cref="GraphicsPath"/>.
		/// </summary>
		/// <param name="path">The <see cref="PathEx"/> path to convert.</param>
		/// <returns>The <see cref="GraphicsPath"/> object.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static GraphicsPath ToGdi(this PathEx path)
		{
			if (path == null)
			{
				return null;
			}

			var points = new List<System.Numerics.Vector2>();
			var types = new List<byte>();
			// More than two segments counts as non-empty for the closing rule below.
			var nonEmpty = path.Segments.Count > 2;
			foreach (var p in path.Segments)
			{
				if (p.Type == PathEx.SegmentType.Start)
				{
					points.Add(p.Point1);
					types.Add(PointTypeStart);
				}
				else if (p.Type == PathEx.SegmentType.LineTo)
				{
					points.Add(p.Point1);
					types.Add(PointTypeLine);
				}
				else if (p.Type == PathEx.SegmentType.BezierTo)
				{
					// A cubic contributes its two control points and its end point, each typed
					// Bezier.
					points.Add(p.Point1);
					points.Add(p.Point2);
					points.Add(p.Point3);
					types.Add(PointTypeBezier);
					types.Add(PointTypeBezier);
					types.Add(PointTypeBezier);
				}
				else if (p.Type == PathEx.SegmentType.FigureEnd && p.Closed)
				{
					// A closed figure whose last point is a bare start, in a non-empty path, gets
					// a duplicate of that point as a closing line. Otherwise the close flag is
					// ORed onto the last point's type. Open figure ends add nothing.
					if (nonEmpty && types[types.Count - 1] == PointTypeStart)
					{
						points.Add(points[points.Count - 1]);
						types.Add(PointTypeLineEndSubPath);
					}
					else
					{
						types[types.Count - 1] |= PointTypeEndSubPath;
					}
				}
			}

			// Alternate maps to GDI+ Alternate (0), and any other mode maps to Winding (1).
			var fillMode = (System.Drawing.Drawing2D.FillMode)(path.FillMode == PathEx.FillMode.Alternate ? 0 : 1);

			if (points.Count == 0)
			{
				return new GraphicsPath(fillMode);
			}
			return new GraphicsPath(points.ToArray().ToPoints(), types.ToArray(), fillMode);
		}
	}
}
