/*
 * Converts a PathEx segment list into a GcGraphics path: MoveTo opens a figure, lines and Bezier
 * curves are scaled by the graphics resolution, and boundary segments end figures. When a MoveTo
 * follows drawn segments without a NewPath before it, a marker is inserted and the caller gets
 * back a rebuilt PathEx through the ref parameter.
 */
using GrapeCity.ActiveReports.Drawing.Core.Canvas;
using GrapeCity.Documents.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Support
{
	internal static class GcPathConverter
	{
		internal static IPath ToGcPath(ref PathEx path, GcGraphics g)
		{
			var gcPath = g.CreatePath();
			gcPath.SetFillMode(path.FillMode == FillModeEx.Winding
				? FillMode.Winding
				: FillMode.Alternate);

			// newPath records whether any marker was inserted; pathHasSegment is true while
			// nothing has been added since the last boundary, starting true so the first MoveTo
			// ends nothing.
			bool newPath = false;
			bool pathHasSegment = true;
			// A copy lets markers be inserted while the caller's segments stay untouched until the
			// path is rebuilt.
			var segments = path.Segments.ToList();
			for (int i = 0; i < segments.Count; i++)
			{
				var seg = segments[i];
				if (seg.Type == PathEx.SegmentType.NewPath ||
					(!pathHasSegment && seg.Type == PathEx.SegmentType.MoveTo))
				{
					// The boundary segment's Closed flag decides whether the previous figure ends
					// closed or open.
					AddEndFigureToPath(gcPath, seg);
					if (seg.Type == PathEx.SegmentType.NewPath)
					{
						pathHasSegment = true;
						continue;
					}
					newPath = true;
					// For MoveTo, LineTo, MoveTo, LineTo the list becomes MoveTo, LineTo, NewPath,
					// MoveTo, LineTo; i++ steps past the marker back onto the MoveTo, which is
					// then added below.
					segments.Insert(i, new PathEx.Segment() { Closed = seg.Closed, Type = PathEx.SegmentType.NewPath });
					i++;
				}

				AddSegmentToPath(gcPath, seg, g);
				pathHasSegment = false;
			}
			// end last figure
			if (!pathHasSegment && path.Segments.Count > 0)
				gcPath.EndFigure(FigureEnd.Open);
			// close figure
			if (!gcPath.IsClosed)
				gcPath.Close();

			if (newPath)
				path = new PathEx(segments, path.FillMode);

			return gcPath;
		}

		private static void AddSegmentToPath(IPath path, PathEx.Segment seg, GcGraphics g)
		{
			if (path == null || g == null)
				return;

			switch (seg.Type)
			{
				case PathEx.SegmentType.MoveTo:
					path.BeginFigure(Converter.ToPoint(seg.Point1, g.Resolution));
					break;
				case PathEx.SegmentType.LineTo:
					path.AddLine(Converter.ToPoint(seg.Point1, g.Resolution));
					break;
				case PathEx.SegmentType.Curve:
					path.AddBezier(Converter.ToPoint(seg.Point1, g.Resolution), Converter.ToPoint(seg.Point2, g.Resolution),
						Converter.ToPoint(seg.Point3, g.Resolution));
					break;
			}
		}

		private static void AddEndFigureToPath(IPath path, PathEx.Segment seg)
		{
			if (path == null)
				return;

			switch (seg.Type)
			{
				case PathEx.SegmentType.NewPath:
				case PathEx.SegmentType.MoveTo:
					path.EndFigure(seg.Closed ? FigureEnd.Closed : FigureEnd.Open);
					break;
			}
		}
	}
}
