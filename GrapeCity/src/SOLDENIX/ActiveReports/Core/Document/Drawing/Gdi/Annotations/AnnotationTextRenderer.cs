/*
 * Renders text annotations in three steps: background fill, then text, then border. Each step is
 * exposed to derived renderers, so the image renderer can paint its picture between the fill and
 * the text. Every step works from the annotation's bounds, offset by location and converted to
 * device units.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal class AnnotationTextRenderer<T0> : AnnotationRenderer<T0> where T0 : AnnotationText
	{
		/// <summary>
		/// The cast throws InvalidCastException when the annotation is not a T0.
		/// </summary>
		public AnnotationTextRenderer(AnnotationText annotation) : base((T0)((object)annotation))
		{
		}

		protected void FillBackground(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			Color color = base.Annotation.Color;
			// An Empty color leaves the background unpainted.
			if (color != Color.Empty)
			{
				using (Brush brush = new SolidBrush(color))
				{
					RectangleF rect = base.Annotation.Bounds;
					rect.Offset(location);
					graphics.FillRectangle(brush, Rectangle.Round(UnitConverter.InchesToDevice(graphics, rect, printing)));
				}
			}
		}

		protected void DrawText(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			using (Brush brush = new SolidBrush(base.Annotation.TextColor))
			{
				RectangleF rect = base.Annotation.Bounds;
				rect.Offset(location);
				rect = UnitConverter.InchesToDevice(graphics, rect, printing);
				// The text is laid out in the full bounds with the annotation's font and string
				// format, so that format controls wrapping and alignment.
				graphics.DrawString(base.Annotation.Text, GdiExtensions.ToGdi(base.Annotation.Font), brush, rect, GdiExtensions.ToGdi(base.Annotation.Format));
			}
		}

		protected void DrawBorder(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			BorderRenderingExtensions.Render(base.Annotation.Border, graphics, location, printing);
		}

		public override void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			this.FillBackground(graphics, location, printing, evaluation);
			this.DrawText(graphics, location, printing, evaluation);
			this.DrawBorder(graphics, location, printing, evaluation);
		}
	}
}
