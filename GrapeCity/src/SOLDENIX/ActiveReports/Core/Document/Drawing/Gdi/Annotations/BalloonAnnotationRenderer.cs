/*
 * Draws a speech-balloon annotation: a rounded rectangle with a triangular tail on the side and
 * end named by Quadrant, filled, outlined and written into. BuildPath lays out the tail and clamps
 * it inside the bounds. It then traces the outline corner by corner with arcs, inserting the tail
 * into the edge it belongs to, and stores the text rectangle between the corners. Sizes scale with
 * a line width taken from the Graphics, or 1 when none is given. The path is built on the first
 * Render, rebuilt on property changes, and rebuilt whenever the DPI or printing flag differs from
 * the cached ones.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal class BalloonAnnotationRenderer : AnnotationTextRenderer<AnnotationBalloon>
	{
		/// <summary>
		/// Outline in device units relative to the annotation's top-left corner; each BuildPath
		/// disposes and replaces it.
		/// </summary>
		private GraphicsPath _balloonPath;
		private bool _printing;
		/// <summary>
		/// Tail and margin sizes are multiples of the line width, so they scale with it.
		/// </summary>
		private static readonly int TIPMARGIN = 4;
		private static readonly int TIPTAIL = 23;
		/// <summary>
		/// Area between the corner arcs where the text is drawn, in the same space as _balloonPath.
		/// </summary>
		private RectangleF _textBounds = RectangleF.Empty;

		public BalloonAnnotationRenderer(AnnotationBalloon annotation) : base(annotation)
		{
			// No path is built here; the first Render finds _balloonPath null and builds it.
			annotation.PropertyChanged += OnAnnotationPropertyChanged;
		}
		private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			BuildPath(null, false);
		}
		/// <summary>
		/// With no Graphics, the default device resolution is recorded and lineWidth stays 1. That
		/// makes tailSize 23, margin 4, the corner radius 12 and the diameter 24 device units.
		/// </summary>
		private void BuildPath(Graphics graphics, bool printing)
		{
			RectangleF bounds;
			var lineWidth = 1f;
			if (graphics == null)
			{
				resolution.X = DeviceResolution.DotsPerInchX;
				resolution.Y = DeviceResolution.DotsPerInchY;
				bounds = UnitConverter.InchesToDevice(Annotation.Bounds);
			}
			else
			{
				resolution.X = graphics.DpiX;
				resolution.Y = graphics.DpiY;
				bounds = UnitConverter.InchesToDevice(graphics, Annotation.Bounds, printing);
				lineWidth = UnitConverter.InchesToDeviceX(graphics, 0.0069444445f, printing);
			}
			float tailSize = TIPTAIL * lineWidth;
			float margin = TIPMARGIN * lineWidth;
			SizeF size = bounds.Size;
			PointF[] tip = new PointF[3];
			PointF topLeft = PointF.Empty;
			// topLeft and bottomRight start at the full size; the quadrant moves one of them in by
			// tailSize to leave room for the tail outside the body.
			PointF bottomRight = (PointF)size;
			switch (Annotation.Quadrant)
			{
				// Top and bottom tails sit a quarter of the way along the free width (width −
				// tailSize) for the Left variants and three quarters for the Right ones. tip[1] is
				// the point, one unit inside the outer edge, and it lines up with one base point
				// so the tail has one straight side. For TopLeft with width 200 and tailSize 23:
				// the quarter is 44.25, the base runs from x 45.25 to 67.25 at y 23, and the point
				// is at (45.25, 1).
				case AnnotationBalloon.BallonQuadrant.TopLeft:
					topLeft.Y = tailSize;
					tip[2].X = (size.Width - tailSize) / 4f + tailSize;
					tip[2].Y = tailSize;
					tip[0].X = (size.Width - tailSize) / 4f + 1f;
					tip[0].Y = tip[2].Y;
					tip[1].X = tip[0].X;
					tip[1].Y = 1f;
					break;

				case AnnotationBalloon.BallonQuadrant.TopRight:
					topLeft.Y = tailSize;
					tip[0].X = (size.Width - tailSize) / 4f * 3f;
					tip[0].Y = tailSize;
					tip[2].X = (size.Width - tailSize) / 4f * 3f + tailSize - 1f;
					tip[2].Y = tip[0].Y;
					tip[1].X = tip[2].X;
					tip[1].Y = 1f;
					break;

				case AnnotationBalloon.BallonQuadrant.BottomLeft:
					bottomRight.Y = size.Height - tailSize;
					tip[0].X = (size.Width - tailSize) / 4f + tailSize - 1f;
					tip[0].Y = size.Height - tailSize;
					tip[2].X = (size.Width - tailSize) / 4f;
					tip[2].Y = tip[0].Y;
					tip[1].X = tip[2].X;
					tip[1].Y = size.Height - 1f;
					break;

				case AnnotationBalloon.BallonQuadrant.BottomRight:
					bottomRight.Y = size.Height - tailSize;
					tip[2].X = (size.Width - tailSize) / 4f * 3f;
					tip[2].Y = size.Height - tailSize;
					tip[0].X = (size.Width - tailSize) / 4f * 3f + tailSize - 1f;
					tip[0].Y = tip[2].Y;
					tip[1].X = tip[0].X;
					tip[1].Y = size.Height - 1f;
					break;

				// Side tails mirror this along the height: the base lies on the body's left or
				// right edge, and the point is one unit inside the outer edge.
				case AnnotationBalloon.BallonQuadrant.LeftTop:
					topLeft.X = tailSize;
					tip[2].X = tailSize;
					tip[2].Y = (size.Height - tailSize) / 4f - 1f;
					tip[0].X = tailSize;
					tip[0].Y = (size.Height - tailSize) / 4f + tailSize;
					tip[1].X = 1f;
					tip[1].Y = tip[2].Y;
					break;

				case AnnotationBalloon.BallonQuadrant.LeftBottom:
					topLeft.X = tailSize;
					tip[2].X = tailSize;
					tip[2].Y = (size.Height - tailSize) / 4f * 3f;
					tip[0].X = tailSize;
					tip[0].Y = (size.Height - tailSize) / 4f * 3f + tailSize - 1f;
					tip[1].X = 1f;
					tip[1].Y = tip[0].Y;
					break;

				case AnnotationBalloon.BallonQuadrant.RightTop:
					bottomRight.X = size.Width - tailSize;
					tip[0].X = size.Width - tailSize;
					tip[0].Y = (size.Height - tailSize) / 4f - 1f;
					tip[2].X = size.Width - tailSize;
					tip[2].Y = (size.Height - tailSize) / 4f + tailSize;
					tip[1].X = size.Width - 1f;
					tip[1].Y = tip[0].Y;
					break;

				case AnnotationBalloon.BallonQuadrant.RightBottom:
					bottomRight.X = size.Width - tailSize;
					tip[0].X = size.Width - tailSize;
					tip[0].Y = (size.Height - tailSize) / 4f * 3f;
					tip[2].X = size.Width - tailSize;
					tip[2].Y = (size.Height - tailSize) / 4f * 3f + tailSize - 1f;
					tip[1].X = size.Width - 1f;
					tip[1].Y = tip[2].Y;
					break;
			}
			// Keeps each tail coordinate along its edge at least margin away from both ends of the
			// bounds; the None quadrant is left unclamped.
			switch (Annotation.Quadrant)
			{
				case AnnotationBalloon.BallonQuadrant.TopLeft:
				case AnnotationBalloon.BallonQuadrant.TopRight:
				case AnnotationBalloon.BallonQuadrant.BottomLeft:
				case AnnotationBalloon.BallonQuadrant.BottomRight:
					if (tip[0].X < margin)
					{
						tip[0].X = margin;
					}
					if (tip[0].X > size.Width - margin)
					{
						tip[0].X = size.Width - margin;
					}
					if (tip[1].X < margin)
					{
						tip[1].X = margin;
					}
					if (tip[1].X > size.Width - margin)
					{
						tip[1].X = size.Width - margin;
					}
					if (tip[2].X < margin)
					{
						tip[2].X = margin;
					}
					if (tip[2].X > size.Width - margin)
					{
						tip[2].X = size.Width - margin;
					}
					break;

				case AnnotationBalloon.BallonQuadrant.LeftTop:
				case AnnotationBalloon.BallonQuadrant.LeftBottom:
				case AnnotationBalloon.BallonQuadrant.RightTop:
				case AnnotationBalloon.BallonQuadrant.RightBottom:
					if (tip[0].Y < margin)
					{
						tip[0].Y = margin;
					}
					if (tip[0].Y > size.Height - margin)
					{
						tip[0].Y = size.Height - margin;
					}
					if (tip[1].Y < margin)
					{
						tip[1].Y = margin;
					}
					if (tip[1].Y > size.Height - margin)
					{
						tip[1].Y = size.Height - margin;
					}
					if (tip[2].Y < margin)
					{
						tip[2].Y = margin;
					}
					if (tip[2].Y > size.Height - margin)
					{
						tip[2].Y = size.Height - margin;
					}
					break;
			}
			if (_balloonPath != null)
			{
				_balloonPath.Dispose();
			}
			_balloonPath = new GraphicsPath(FillMode.Alternate);
			// The corner radius is three margins; left, right, top and bottom mark where the
			// straight edges end and the arcs begin. With the defaults and TopLeft on a 200×100
			// size, the body runs from (0, 23) to (200, 100), with left 12, right 188, top 35 and
			// bottom 88.
			float radius = margin * 3f;
			float diameter = radius * 2f;
			float left = topLeft.X + radius;
			float right = bottomRight.X - radius;
			float top = topLeft.Y + radius;
			float bottom = bottomRight.Y - radius;
			_balloonPath.StartFigure();
			// Each case starts at a different corner. The edge holding the tail is drawn as a line
			// to the tail base, then the three tip points, then a line on from the other base
			// point. None draws a plain rounded rectangle.
			switch (Annotation.Quadrant)
			{
				case AnnotationBalloon.BallonQuadrant.TopLeft:
				case AnnotationBalloon.BallonQuadrant.TopRight:
					{
						_balloonPath.Transform(new Matrix(0f, 0f, 0f, 0f, bounds.X, bounds.Y));
						_balloonPath.AddArc(topLeft.X, bottom - radius, diameter, diameter, 90f, 90f);
						_balloonPath.AddLine(topLeft.X, bottom, topLeft.X, top);
						_balloonPath.AddArc(topLeft.X, topLeft.Y, diameter, diameter, 180f, 90f);
						_balloonPath.AddLine(left, topLeft.Y, tip[0].X, topLeft.Y);
						_balloonPath.AddLines(tip);
						_balloonPath.AddLine(tip[2].X, topLeft.Y, right, topLeft.Y);
						_balloonPath.AddArc(right - radius, topLeft.Y, diameter, diameter, 270f, 90f);
						_balloonPath.AddLine(bottomRight.X, top, bottomRight.X, bottom);
						_balloonPath.AddArc(right - radius, bottom - radius, diameter, diameter, 0f, 90f);
						_balloonPath.AddLine(right, bottomRight.Y, left, bottomRight.Y);
						break;
					}
				case AnnotationBalloon.BallonQuadrant.BottomLeft:
				case AnnotationBalloon.BallonQuadrant.BottomRight:
					{
						_balloonPath.AddLine(left, topLeft.Y, right, topLeft.Y);
						_balloonPath.AddArc(right - radius, topLeft.Y, diameter, diameter, 270f, 90f);
						_balloonPath.AddLine(bottomRight.X, top, bottomRight.X, bottom);
						_balloonPath.AddArc(right - radius, bottom - radius, diameter, diameter, 0f, 90f);
						_balloonPath.AddLine(right, bottomRight.Y, tip[0].X, bottomRight.Y);
						_balloonPath.AddLines(tip);
						_balloonPath.AddLine(tip[2].X, bottomRight.Y, left, bottomRight.Y);
						_balloonPath.AddArc(topLeft.X, bottom - radius, diameter, diameter, 90f, 90f);
						_balloonPath.AddLine(topLeft.X, bottom, topLeft.X, top);
						_balloonPath.AddArc(topLeft.X, topLeft.Y, diameter, diameter, 180f, 90f);
						break;
					}
				case AnnotationBalloon.BallonQuadrant.LeftTop:
				case AnnotationBalloon.BallonQuadrant.LeftBottom:
					{
						_balloonPath.Transform(new Matrix(0f, 0f, 0f, 0f, bounds.X, bounds.Y));
						_balloonPath.AddLine(left, topLeft.Y, right, topLeft.Y);
						_balloonPath.AddArc(right - radius, topLeft.Y, diameter, diameter, 270f, 90f);
						_balloonPath.AddLine(bottomRight.X, top, bottomRight.X, bottom);
						_balloonPath.AddArc(right - radius, bottom - radius, diameter, diameter, 0f, 90f);
						_balloonPath.AddLine(right, bottomRight.Y, left, bottomRight.Y);
						_balloonPath.AddArc(topLeft.X, bottom - radius, diameter, diameter, 90f, 90f);
						_balloonPath.AddLine(topLeft.X, bottom, tip[0].X, tip[0].Y);
						_balloonPath.AddLines(tip);
						_balloonPath.AddLine(tip[2].X, tip[2].Y, topLeft.X, top);
						_balloonPath.AddArc(topLeft.X, topLeft.Y, diameter, diameter, 180f, 90f);
						break;
					}
				case AnnotationBalloon.BallonQuadrant.RightTop:
				case AnnotationBalloon.BallonQuadrant.RightBottom:
					{
						_balloonPath.AddLine(left, topLeft.Y, right, topLeft.Y);
						_balloonPath.AddArc(right - radius, topLeft.Y, diameter, diameter, 270f, 90f);
						_balloonPath.AddLine(bottomRight.X, top, tip[0].X, tip[0].Y);
						_balloonPath.AddLines(tip);
						_balloonPath.AddLine(tip[2].X, tip[2].Y, bottomRight.X, bottom);
						_balloonPath.AddArc(right - radius, bottom - radius, diameter, diameter, 0f, 90f);
						_balloonPath.AddLine(right, bottomRight.Y, left, bottomRight.Y);
						_balloonPath.AddArc(topLeft.X, bottom - radius, diameter, diameter, 90f, 90f);
						_balloonPath.AddLine(topLeft.X, bottom, topLeft.X, top);
						_balloonPath.AddArc(topLeft.X, topLeft.Y, diameter, diameter, 180f, 90f);
						break;
					}
				case AnnotationBalloon.BallonQuadrant.None:
					{
						_balloonPath.AddLine(left, topLeft.Y, right, topLeft.Y);
						_balloonPath.AddArc(right - radius, topLeft.Y, diameter, diameter, 270f, 90f);
						_balloonPath.AddLine(bottomRight.X, top, bottomRight.X, bottom);
						_balloonPath.AddArc(right - radius, bottom - radius, diameter, diameter, 0f, 90f);
						_balloonPath.AddLine(right, bottomRight.Y, left, bottomRight.Y);
						_balloonPath.AddArc(topLeft.X, bottom - radius, diameter, diameter, 90f, 90f);
						_balloonPath.AddLine(topLeft.X, bottom, topLeft.X, top);
						_balloonPath.AddArc(topLeft.X, topLeft.Y, diameter, diameter, 180f, 90f);
						break;
					}
			}
			// Text bounds exclude the corner arcs on every side; in the TopLeft example they are
			// (12, 35, 176, 53).
			_textBounds = new RectangleF(left, top, right - left, bottom - top);
			_balloonPath.CloseFigure();
		}

		public override void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			// Rebuilds on first use, or when the DPI or printing flag differs from what the cached
			// path was built for.
			if (resolution.X != graphics.DpiX || resolution.Y != graphics.DpiY || _balloonPath == null || _printing != printing)
			{
				_printing = printing;
				BuildPath(graphics, printing);
			}

			// The border width is a fixed length in inches; the same conversion in BuildPath sized
			// the tail and corners.
			float lineWidth = UnitConverter.InchesToDeviceX(graphics, 0.0069444445f, printing);
			using (Pen pen = new Pen(Annotation.Border.Color, lineWidth))
			{
				using (SolidBrush fillBrush = new SolidBrush(Annotation.Color))
				{
					using (SolidBrush textBrush = new SolidBrush(Annotation.TextColor))
					{
						// Saving the state lets one Restore at the end undo both the translation
						// and the clip below.
						GraphicsState gs = graphics.Save();

						// The origin moves to the caller's location plus the annotation's
						// position, both converted from inches. The path and _textBounds are built
						// relative to the annotation, so they need no offset.
						PointF structure =
							UnitConverter.InchesToDevice(graphics, location, printing) +
							new SizeF(UnitConverter.InchesToDevice(graphics, Annotation.Bounds.Location, printing))
						;
						graphics.TranslateTransform(structure.X, structure.Y);

						RectangleF device = UnitConverter.InchesToDevice(graphics, new RectangleF(PointF.Empty, Annotation.Bounds.Size), printing);
						// The clip is the annotation's size in device units grown by 2 on every
						// side, so a border stroke lying on the outer edge is kept while anything
						// farther out is cut.
						graphics.SetClip(RectangleF.Inflate(device, 2f, 2f));

						// Fill comes before the outline so the border is drawn on top.
						graphics.FillPath(fillBrush, _balloonPath);
						graphics.DrawPath(pen, _balloonPath);
						graphics.DrawString(
							Annotation.Text, GdiExtensions.ToGdi(Annotation.Font), textBrush,
							_textBounds, GdiExtensions.ToGdi(Annotation.Format)
						);

						graphics.Restore(gs);
					}
				}
			}
		}
	}
}
