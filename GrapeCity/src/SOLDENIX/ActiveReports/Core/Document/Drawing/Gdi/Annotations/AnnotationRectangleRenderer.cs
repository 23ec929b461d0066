/*
 * Fills the annotation's rectangle with its color unless that color is Empty, then draws the
 * border through the base renderer so it lies over the fill.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal sealed class AnnotationRectangleRenderer : AnnotationRenderer<AnnotationRectangle>
	{
		public AnnotationRectangleRenderer(AnnotationRectangle annotation) : base(annotation)
		{
		}

		public override void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			Color color = this.Annotation.Color;
			if (color != Color.Empty)
			{
				using (Brush brush = new SolidBrush(color))
				{
					RectangleF rect = this.Annotation.Bounds;
					rect.Offset(location);
					rect = UnitConverter.InchesToDevice(graphics, rect, printing);
					// Rectangle.Round snaps position and size to whole device units.
					graphics.FillRectangle(brush, Rectangle.Round(rect));
				}
			}
			base.Render(graphics, location, printing, evaluation);
		}
	}
}
