/*
 * Fills an ellipse in the annotation's bounds, shifted by the location, converted from inches to
 * device units and rounded to whole pixels, then calls the base renderer.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section.Annotations;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	internal sealed class CircleAnnotationRenderer : AnnotationRenderer<AnnotationCircle>
	{
		public CircleAnnotationRenderer(AnnotationCircle annotation) : base(annotation)
		{
		}

		public override void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			var color = Annotation.Color;
			// An empty Color skips the fill but still reaches the base Render.
			if (color != Color.Empty)
			{
				var device = Annotation.Bounds;
				device.Offset(location);
				device = UnitConverter.InchesToDevice(graphics, device, printing);
				using (Brush brush = new SolidBrush(color))
				{
					graphics.FillEllipse(brush, Rectangle.Round(device));
				}
			}
			base.Render(graphics, location, printing, evaluation);
		}
	}
}
