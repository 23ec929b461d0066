/*
 * Base for the annotation renderers. It holds the non-null annotation, stores the DeviceResolution
 * dots per inch, and by default draws only the border; the line and rectangle renderers call it
 * last.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal class AnnotationRenderer<T0> : IPrintableRenderer where T0 : Annotation
	{
		/// <summary>
		/// The line renderer uses this field to turn LineWidth into inches.
		/// </summary>
		protected PointF resolution;

		public T0 Annotation
		{
			get;
			private set;
		}

		public AnnotationRenderer(T0 annotation)
		{
			if (annotation == null)
			{
				throw new ArgumentNullException("annotation");
			}
			this.Annotation = annotation;
			this.resolution = new PointF(DeviceResolution.DotsPerInchX, DeviceResolution.DotsPerInchY);
		}

		public virtual void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			BorderRenderingExtensions.Render(this.Annotation.Border, graphics, location, printing);
		}
	}
}
