/*
 * Draws one map line element, a line string or multi-line string, in passes chosen by layer level:
 * a shifted dark shadow, a wider border stroke, the line itself with interactive-area tracking,
 * and its label. Each pass adds the element's own offset to the incoming point transform, builds a
 * round-capped pen through PenFactory and strokes every line string through the Draw overloads.
 * The label is cut across successive segments: each segment takes as many leading characters as
 * fit its on-screen length and draws them rotated about its midpoint, until the text runs out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GeoData = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
using Drawing = GrapeCity.ActiveReports.Drawing;
internal sealed class MapLineRenderer : IMapLayerRenderer
{
	private readonly IMapLineElement _line;

	public MapLineRenderer(IMapLineElement line)
	{
		if (line == null)
			throw new ArgumentNullException(nameof(line));
		_line = line;
	}

	private float LineWidth => _line.Width.ToTwips();

	private float BorderWidth => _line.Style.DefaultBorderWidth.ToTwips();

	public void Render(IMapRenderDevice device, IPointTransform transformation, MapLayerLevel level)
	{
		// Prepended so the element offset applies in map space before the caller's transform;
		// levels not listed draw nothing.
		transformation = TransformHelper.PrependOffset(transformation, _line.OffsetX, _line.OffsetY);
		switch (level)
		{
			case MapLayerLevel.Shadow:
				RenderShadow(device.Canvas, transformation);
				break;
			case MapLayerLevel.Border:
				RenderBorder(device.Canvas, transformation);
				break;
			case MapLayerLevel.Element:
				RenderElement(device, transformation);
				break;
			case MapLayerLevel.MarkerAndLabel:
				RenderLabel(device, transformation);
				break;
		}
	}

	private void RenderShadow(Drawing.IDrawingCanvas canvas, IPointTransform transformation)
	{
		var offset = _line.Style.ShadowOffset.ToTwips();
		if (offset <= 0)
			return;

		// The shadow is the same stroke moved right and down by ShadowOffset; a zero or negative
		// offset means no shadow.
		transformation = TransformHelper.AppendOffset(transformation, offset, offset);
		// ShadowIntensity is read as a percentage of opacity on black, e.g. 50 gives (byte)127.5 =
		// 127.
		var color = Color.FromArgb((byte)(_line.ShadowIntensity * 255.0 / 100.0), 0, 0, 0);

		// Same width as the border stroke, so the shadow matches the outlined line.
		using (var pen = PenFactory.Create(canvas, color, LineWidth + BorderWidth * 2, _line.Transparency))
		{
			Draw(canvas, transformation, pen);
		}
	}

	private void RenderElement(IMapRenderDevice device, IPointTransform transformation)
	{
		var trackingEnabled = GrapeCity.ActiveReports.Rendering.Components.Map.Map.ResolveElementAction(_line).IsActionEmpty();
		using (device.TrackInteractiveArea(_line, trackingEnabled))
		{
			// The stroke color comes from the style's BackgroundColor and its dash style from the
			// style, while the label uses Style.Color.
			using (var pen = PenFactory.Create(device.Canvas, _line.Style, LineWidth, _line.Transparency))
			{
				Draw(device.Canvas, transformation, pen);
			}
		}
	}

	private void RenderBorder(Drawing.IDrawingCanvas canvas, IPointTransform transformation)
	{
		if (BorderWidth <= 0)
			return;

		var color = _line.Style.DefaultBorderColor.ToColor();
		// Drawn at the border level beneath the element stroke, this line is wider by BorderWidth
		// on each side, leaving that much border color visible.
		using (var pen = PenFactory.Create(canvas, color, LineWidth + BorderWidth * 2, _line.Transparency))
		{
			Draw(canvas, transformation, pen);
		}
	}

	private void RenderLabel(IMapRenderDevice device, IPointTransform transformation)
	{
		var label = _line.Label;
		if (string.IsNullOrEmpty(label))
			return;

		var canvas = device.Canvas;
		var measurementProvider = device.TextMetricsProvider;
		var color = _line.Style.Color.ToColor().ApplyTransparency(_line.Transparency);
		var font = StyleTextExtensions.CreateFontInfo(_line.Style);
		using (var brush = canvas.CreateSolidBrush(color))
		{
			var format = new Drawing.StringFormatEx { WrapMode = Drawing.WrapMode.WordWrap };
			// Segments too short for even one character are skipped, and the remaining text waits
			// for the next segment; text left after the last segment is not drawn.
			foreach (var segment in FindLineSegments(_line.Shape))
			{
				var start = segment.Start;
				var end = segment.End;
				var t = transformation.Transform(new[] { new PointF((float)start.X, (float)start.Y), new PointF((float)end.X, (float)end.Y) }).ToArray();

				var dx = t[1].X - t[0].X;
				var dy = t[1].Y - t[0].Y;
				// The segment's length in canvas units, e.g. dx 30 and dy 40 give 50, serves as
				// the wrap width; the height is unbounded, so only width limits the fit.
				var width = (float)Math.Sqrt(dx * dx + dy * dy); // Like a hypotenuse
				var height = float.MaxValue;
				var measurement = Drawing.TextMetricsProviderExtensions.MeasureString(measurementProvider, font, label, _line.Style, format, width, height);
				if (measurement.CharsFitted == 0) // no chars fits
					continue;

				var text = label.Substring(0, measurement.CharsFitted);
				label = label.Substring(measurement.CharsFitted, label.Length - measurement.CharsFitted);

				DrawLabelSegment(canvas, text, t, new SizeF(measurement.Width, measurement.Height), font, brush, format);

				if (label.Length == 0)
					return;
			}
		}
	}

	private void DrawLabelSegment(Drawing.IDrawingCanvas canvas, string text, PointF[] span, SizeF textSize, Drawing.FontInfo font, Drawing.BrushEx brush, Drawing.StringFormatEx format)
	{
		try
		{
			canvas.PushState();

			var center = new PointF(span[0].X + (span[1].X - span[0].X) / 2.0f, span[0].Y + (span[1].Y - span[0].Y) / 2.0f);
			var p2 = span[1];
			var angle = ComputeAngle(center, p2);
			// Keeps text upright: a leftward segment at 135° is turned to -45°, and -135° becomes
			// -315°, which is the same as 45°.
			if (Math.Abs(angle) > 90.0f)
				angle -= 180.0f;
			var matrix = canvas.Transform;
			// Both steps are prepended, so text is rotated about the origin and then moved to the
			// segment midpoint; this is why GetLabelArea centers the text on the origin.
			matrix = Drawing.MatrixEx.Translate(matrix, center.X, center.Y, Drawing.MatrixOrderEx.Prepend);
			matrix = Drawing.MatrixEx.RotateDeg(matrix, angle, Drawing.MatrixOrderEx.Prepend);
			canvas.Transform = matrix;
			var area = GetLabelArea(textSize);
			canvas.DrawString(text, font, brush, area, format);
		}
		finally
		{
			canvas.PopState();
		}
	}

	private RectangleF GetLabelArea(SizeF textSize)
	{
		// The distance from the line's center to the outer edge of its border, e.g. LineWidth 40
		// and BorderWidth 10 give 30.
		var lineWidth = LineWidth / 2.0f + BorderWidth;
		float top;
		switch (_line.LabelPlacement)
		{
			case MapLineLabelPlacement.Above:
				// Above puts the text's bottom at that edge, e.g. height 200 gives top -230; Below
				// starts at +30; Center straddles the line; any other placement throws.
				top = -textSize.Height - lineWidth;
				break;

			case MapLineLabelPlacement.Center:
				top = -textSize.Height / 2.0f;
				break;

			case MapLineLabelPlacement.Below:
				top = lineWidth;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return new RectangleF(-textSize.Width / 2.0f, top, textSize.Width, textSize.Height);
	}

	private static IEnumerable<LineSegment> FindLineSegments(GeoData.GeoShape shape)
	{
		if (shape is GeoData.GeoLineString)
			return FindLineSegments((GeoData.GeoLineString)shape);

		if (shape is GeoData.GeoMultiLineString)
			return ((GeoData.GeoMultiLineString)shape).Lines.SelectMany(line => FindLineSegments(line));

		// Shapes other than line strings yield no segments, so no label is drawn for them.
		return Enumerable.Empty<LineSegment>();
	}

	private static IEnumerable<LineSegment> FindLineSegments(GeoData.GeoLineString lineString)
	{
		GeoData.GeoPoint previous = null;
		// Each point is paired with the one before it, so n points give n-1 segments, and fewer
		// than two points give none.
		foreach (var point in lineString.Points)
		{
			if (previous != null)
				yield return new LineSegment(previous, point);

			previous = point;
		}
	}

	private struct LineSegment
	{
		public LineSegment(GeoData.GeoPoint start, GeoData.GeoPoint end)
		{
			Start = start;
			End = end;
		}

		public GeoData.GeoPoint Start { get; private set; }

		public GeoData.GeoPoint End { get; private set; }
	}

	private static float ComputeAngle(PointF a, PointF b)
	{
		var xDiff = b.X - a.X;
		var yDiff = b.Y - a.Y;
		var angle = (float)(Math.Atan2(yDiff, xDiff) * 180.0f / Math.PI);
		return angle;
	}

	private void Draw(Drawing.IDrawingCanvas canvas, IPointTransform transformation, Drawing.PenEx pen)
	{
		var shape = _line.Shape;
		// Shapes of any other type are not stroked.
		if (shape is GeoData.GeoLineString)
			Draw((GeoData.GeoLineString)shape, canvas, transformation, pen);
		else if (shape is GeoData.GeoMultiLineString)
			Draw((GeoData.GeoMultiLineString)shape, canvas, transformation, pen);
	}

	private static void Draw(GeoData.GeoMultiLineString lineString, Drawing.IDrawingCanvas canvas, IPointTransform transformation, Drawing.PenEx pen)
	{
		foreach (GeoData.GeoLineString ls in lineString.Lines)
			Draw(ls, canvas, transformation, pen);
	}

	private static void Draw(GeoData.GeoLineString linearRing, Drawing.IDrawingCanvas canvas, IPointTransform transformation, Drawing.PenEx pen)
	{
		canvas.DrawLines(pen, transformation.Transform(
			from geographicalPoint in linearRing.Points
			select new PointF((float)geographicalPoint.X, (float)geographicalPoint.Y)).ToArray());
	}

	private static class PenFactory
	{
		public static Drawing.PenEx Create(Drawing.IDrawingCanvas canvas, Color color, float width, double transparency)
		{
			// This overload sets the width only through ApplyRoundStyle.
			var pen = canvas.CreatePen(color.ApplyTransparency(transparency));
			ApplyRoundStyle(pen, width);
			return pen;
		}

		public static Drawing.PenEx Create(Drawing.IDrawingCanvas canvas, IStyle style, float width, double transparency)
		{
			var pen = canvas.CreatePen(style.BackgroundColor.ToColor().ApplyTransparency(transparency), width);
			pen.DashStyle = DrawingCanvasExtension.GetDefaultPenStyle(style);
			ApplyRoundStyle(pen, width);
			return pen;
		}

		private static void ApplyRoundStyle(Drawing.PenEx pen, float width)
		{
			// Round caps and joins keep wide strokes from showing square ends or spiky corners at
			// sharp turns.
			pen.StartCap = pen.EndCap = Drawing.LineCap.Round;
			pen.LineJoin = Drawing.LineJoin.Round;
			pen.DashCap = Drawing.DashCap.Round;
			pen.Width = width;
		}
	}
}
}
