/*
 * Draws a line annotation. It draws an optional horizontal line across the annotation's width,
 * with dash style and arrow caps, then the text in a box as wide as the text and placed by
 * alignment. The base renderer draws the border last. Positions are worked out in inches and
 * converted to device units when drawn.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal sealed class AnnotationLineRenderer : AnnotationRenderer<AnnotationLine>
	{
		public AnnotationLineRenderer(AnnotationLine annotation) : base(annotation)
		{
		}

		public override void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			Color lineColor = this.Annotation.LineColor;
			if (lineColor != Color.Empty)
			{
				float y = 0f;
				// LineWidth divided by resolution.Y gives inches, capped at the annotation height.
				// If DotsPerInchY is 96, a width of 3 gives 0.03125 inch.
				float lineWidth = Math.Min((float)this.Annotation.LineWidth / base.resolution.Y, this.Annotation.Height);
				AnnotationLine.LinePlacement lineLocation = this.Annotation.LineLocation;
				switch (lineLocation)
				{
				// Top and Bottom move the line's center half a line width inward, so the whole
				// stroke stays inside the annotation.
				case AnnotationLine.LinePlacement.Top:
				{
					y = location.Y + this.Annotation.Y + lineWidth / 2f;
					break;
				}
				case AnnotationLine.LinePlacement.Middle:
				{
					y = location.Y + this.Annotation.Y + this.Annotation.Height / 2f;
					break;
				}
				case AnnotationLine.LinePlacement.Bottom:
				{
					y = location.Y + this.Annotation.Y + this.Annotation.Height - lineWidth / 2f;
					break;
				}
				}
				// Multiplying and dividing by resolution.Y cancel. The pen width is therefore
				// lineWidth inches times 100 when printing, or times the graphics DPI otherwise.
				using (Pen pen = new Pen(lineColor, UnitConverter.InchesToDeviceY(graphics, lineWidth * base.resolution.Y, printing) / base.resolution.Y))
				{
					// Custom is drawn as Solid because no dash pattern is set on this pen.
					pen.DashStyle = ((GdiExtensions.ToGdi(this.Annotation.DashStyle) == DashStyle.Custom) ? DashStyle.Solid : GdiExtensions.ToGdi(this.Annotation.DashStyle));
					pen.DashCap = GdiExtensions.ToGdi(this.Annotation.DashCap);
					// Both caps share size and fill. The switch decides which ends get them, and
					// any other value leaves both ends plain. Arrow cap sizes are multiples of the
					// pen width.
					AdjustableArrowCap endCap = new AdjustableArrowCap(this.Annotation.ArrowCapWidth, this.Annotation.ArrowCapHeight, this.Annotation.FillArrowCaps);
					AdjustableArrowCap startCap = new AdjustableArrowCap(this.Annotation.ArrowCapWidth, this.Annotation.ArrowCapHeight, this.Annotation.FillArrowCaps);
					switch (this.Annotation.ShowArrowCaps)
					{
					case AnnotationLine.ShowArrowCap.LeftRight:
					{
						pen.CustomEndCap = endCap;
						pen.CustomStartCap = startCap;
						break;
					}
					case AnnotationLine.ShowArrowCap.LeftOnly:
					{
						pen.CustomStartCap = startCap;
						break;
					}
					case AnnotationLine.ShowArrowCap.RightOnly:
					{
						pen.CustomEndCap = endCap;
						break;
					}
					}
					graphics.DrawLine(pen, UnitConverter.InchesToDevice(graphics, new PointF(location.X + this.Annotation.X, y), printing), UnitConverter.InchesToDevice(graphics, new PointF(location.X + this.Annotation.X + this.Annotation.Width, y), printing));
				}
			}
			using (Brush brush = new SolidBrush(this.Annotation.TextColor))
			{
				StringFormat format = GdiExtensions.ToGdi(this.Annotation.Format);
				// The text box is TextWidth wide and spans the full annotation height, and the
				// alignment picks its left edge. With Width 2 and TextWidth 0.5, left is X+0.75
				// for Center and X+1.5 for Far.
				float left = 0f;
				float top = location.Y + this.Annotation.Y;
				float bottom = top + this.Annotation.Height;
				if (format.Alignment == StringAlignment.Near)
				{
					left = location.X + this.Annotation.X;
				}
				else if (format.Alignment == StringAlignment.Center)
				{
					float centerOffset = this.Annotation.Width / 2f - this.Annotation.TextWidth / 2f;
					left = location.X + this.Annotation.X + centerOffset;
				}
				else if (format.Alignment == StringAlignment.Far)
				{
					left = location.X + this.Annotation.X + (this.Annotation.Width - this.Annotation.TextWidth);
				}
				float right = left + this.Annotation.TextWidth;
				RectangleF layoutRectangle = RectangleF.FromLTRB(left, top, right, bottom);
				graphics.DrawString(this.Annotation.Text, GdiExtensions.ToGdi(this.Annotation.Font), brush, UnitConverter.InchesToDevice(graphics, layoutRectangle, printing), format);
			}
			// The border is drawn over the line and the text.
			base.Render(graphics, location, printing, evaluation);
		}
	}
}
