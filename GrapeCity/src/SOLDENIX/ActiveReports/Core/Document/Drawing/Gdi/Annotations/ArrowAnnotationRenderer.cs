/*
 * Draws an arrow annotation: a filled and outlined seven-point polygon pointing in the
 * annotation's ArrowDirection, with its text drawn inside the arrow's shaft. BuildPath computes
 * the polygon and the shaft rectangle in device units relative to the annotation's own top-left
 * corner, and records the DPI it used. The constructor and every PropertyChanged event rebuild
 * them at the default device resolution. Render rebuilds them again whenever the target Graphics
 * has a different DPI or the printing flag changes, then translates to the annotation's position
 * to draw.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal class ArrowAnnotationRenderer : AnnotationTextRenderer<AnnotationArrow>
	{
		/// <summary>
		/// Cached outline in device units, with its origin at the annotation's top-left; each
		/// BuildPath disposes and replaces it.
		/// </summary>
		private GraphicsPath _arrowPath;
		/// <summary>
		/// Printing flag the cached path was built for; compared in Render.
		/// </summary>
		private bool _printing;
		/// <summary>
		/// Shaft rectangle for the text, in the same space as _arrowPath; Render offsets a copy of
		/// it.
		/// </summary>
		private RectangleF _textBounds = RectangleF.Empty;

		public ArrowAnnotationRenderer(AnnotationArrow annotation) : base(annotation)
		{
			annotation.PropertyChanged += OnAnnotationPropertyChanged;
			UpdatePath(null);
		}

		private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdatePath(null);
		}

		/// <summary>
		/// Only the size of the converted bounds is used, so the points start at (0, 0). The shaft
		/// spans the middle half across the arrow (0.25 to 0.75), and the head takes the 30% of the
		/// length at the pointed end. For Top with a 100×200 size the points are (25,200), (25,60),
		/// (0,60), (50,0), (100,60), (75,60), (75,200), and the text rectangle is (25, 60, 50,
		/// 140).
		/// </summary>
		private void BuildPath(Graphics graphics, bool printing)
		{
			RectangleF bounds;
			if (graphics == null)
			{
				// The resolution used is stored in resolution so that Render can tell whether the cached
				// path still matches the target graphics.
				resolution.X = DeviceResolution.DotsPerInchX;
				resolution.Y = DeviceResolution.DotsPerInchY;
				bounds = UnitConverter.InchesToDevice(Annotation.Bounds);
			}
			else
			{
				resolution.X = graphics.DpiX;
				resolution.Y = graphics.DpiY;
				bounds = UnitConverter.InchesToDevice(graphics, Annotation.Bounds, printing);
			}
			SizeF size = bounds.Size;
			PointF[] points = new PointF[7];
			// An ArrowDirection outside the four cases leaves all points at (0, 0) and the text
			// bounds unchanged.
			switch (Annotation.ArrowDirection)
			{
				case ArrowDirection.Top:
					points[0].X = size.Width * 0.25f;
					points[0].Y = size.Height;
					points[1].X = points[0].X;
					points[1].Y = size.Height * 0.3f;
					points[2].X = 0f;
					points[2].Y = points[1].Y;
					points[3].X = size.Width * 0.5f;
					points[3].Y = 0f;
					points[4].X = size.Width;
					points[4].Y = points[1].Y;
					points[5].X = size.Width * 0.75f;
					points[5].Y = points[1].Y;
					points[6].X = points[5].X;
					points[6].Y = size.Height;

					_textBounds.X = points[1].X;
					_textBounds.Y = points[1].Y;
					_textBounds.Width = points[5].X - points[1].X;
					_textBounds.Height = points[0].Y - points[1].Y;
					break;

				case ArrowDirection.Left:
					points[0].X = size.Width;
					points[0].Y = size.Height * 0.25f;
					points[1].X = size.Width * 0.3f;
					points[1].Y = points[0].Y;
					points[2].X = points[1].X;
					points[2].Y = 0f;
					points[3].X = 0f;
					points[3].Y = size.Height * 0.5f;
					points[4].X = points[1].X;
					points[4].Y = size.Height;
					points[5].X = points[1].X;
					points[5].Y = size.Height * 0.75f;
					points[6].X = size.Width;
					points[6].Y = points[5].Y;

					_textBounds.X = points[1].X;
					_textBounds.Y = points[1].Y;
					_textBounds.Width = points[0].X - points[1].X;
					_textBounds.Height = points[6].Y - points[1].Y;
					break;

				case ArrowDirection.Bottom:
					points[0].X = size.Width * 0.25f;
					points[0].Y = 0f;
					points[1].X = points[0].X;
					points[1].Y = size.Height * 0.7f;
					points[2].X = 0f;

					points[2].Y = points[1].Y;
					points[3].X = size.Width * 0.5f;
					points[3].Y = size.Height;
					points[4].X = size.Width;
					points[4].Y = points[1].Y;
					points[5].X = size.Width * 0.75f;
					points[5].Y = points[1].Y;
					points[6].X = points[5].X;
					points[6].Y = 0f;

					// For Bottom and Right the shaft starts at the flat end, so the text rectangle
					// is anchored at points[0] instead of points[1].
					_textBounds.X = points[0].X;
					_textBounds.Y = points[0].Y;
					_textBounds.Width = points[6].X - points[0].X;
					_textBounds.Height = points[1].Y - points[0].Y;
					break;

				case ArrowDirection.Right:
					points[0].X = 0f;
					points[0].Y = size.Height * 0.25f;
					points[1].X = size.Width * 0.7f;
					points[1].Y = points[0].Y;
					points[2].X = points[1].X;
					points[2].Y = 0f;
					points[3].X = size.Width;
					points[3].Y = size.Height * 0.5f;
					points[4].X = points[1].X;
					points[4].Y = size.Height;
					points[5].X = points[1].X;
					points[5].Y = size.Height * 0.75f;
					points[6].X = 0f;
					points[6].Y = points[5].Y;

					_textBounds.X = points[0].X;
					_textBounds.Y = points[0].Y;
					_textBounds.Width = points[1].X - points[0].X;
					_textBounds.Height = points[6].Y - points[0].Y;
					break;
			}
			// The previous path is disposed before it is replaced, so its GDI+ resources are
			// released.
			if (_arrowPath != null)
			{
				_arrowPath.Dispose();
			}
			// AddLines joins the seven points in order, and CloseFigure connects the last point
			// back to the first, closing the flat end of the shaft.
			_arrowPath = new GraphicsPath(FillMode.Alternate);
			_arrowPath.StartFigure();
			_arrowPath.AddLines(points);
			_arrowPath.CloseFigure();
		}

		private void UpdatePath(Graphics graphics)
		{
			BuildPath(graphics, false);
		}
		public override void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			// Rebuilds only when the cached path is missing or was built for another DPI or
			// printing mode; otherwise the cached geometry is reused.
			if (_arrowPath == null || resolution.X != graphics.DpiX || resolution.Y != graphics.DpiY || _printing != printing)
			{
				_printing = printing;
				BuildPath(graphics, printing);
			}
			Color fillColor = Annotation.Color;
			PointF offset = UnitConverter.InchesToDevice(graphics, location, printing);
			PointF boundsLocation = UnitConverter.InchesToDevice(graphics, Annotation.Bounds.Location, printing);
			// The path is relative to the annotation, so the Graphics is moved by the annotation's
			// position plus the caller's location, both converted from inches.
			graphics.TranslateTransform(boundsLocation.X + offset.X, boundsLocation.Y + offset.Y);
			using (SolidBrush fillBrush = new SolidBrush(fillColor))
			{
				graphics.FillPath(fillBrush, _arrowPath);
			}
			// The border width is a fixed length in inches converted to device units, so it keeps
			// the same physical thickness at any DPI.
			float borderWidth = UnitConverter.InchesToDeviceX(graphics, 0.0069444445f, printing);
			using (Pen borderPen = new Pen(Annotation.Border.Color, borderWidth)
			{
				LineJoin = LineJoin.Bevel
			})
			{
				graphics.DrawPath(borderPen, _arrowPath);
			}
			// Undoes the translation by applying its negation, so the text is placed by offsetting
			// a copy of the rectangle instead.
			graphics.TranslateTransform(-(boundsLocation.X + offset.X), -(boundsLocation.Y + offset.Y));
			RectangleF textBounds = _textBounds;
			textBounds.Offset(boundsLocation.X + offset.X, boundsLocation.Y + offset.Y);
			using (Brush textBrush = new SolidBrush(Annotation.TextColor))
			{
				graphics.DrawString(Annotation.Text, GdiExtensions.ToGdi(Annotation.Font), textBrush, textBounds, GdiExtensions.ToGdi(Annotation.Format));
			}
		}
	}
}
