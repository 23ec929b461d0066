/*
 * Picks the renderer for an annotation by testing its runtime type in a fixed order and wrapping
 * it in the matching renderer.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal static class RendererFactory
	{
		public static IPrintableRenderer CreateRenderer(Annotation annotation)
		{
			// The order matters. AnnotationImage is an AnnotationText, since its renderer requires
			// one. The AnnotationText test must therefore stay last, or images would get the plain
			// text renderer.
			AnnotationArrow annotationArrow = annotation as AnnotationArrow;
			IPrintableRenderer result;
			if (annotationArrow == null)
			{
				AnnotationBalloon annotationBalloon = annotation as AnnotationBalloon;
				if (annotationBalloon == null)
				{
					AnnotationCircle annotationCircle = annotation as AnnotationCircle;
					if (annotationCircle == null)
					{
						AnnotationImage annotationImage = annotation as AnnotationImage;
						if (annotationImage == null)
						{
							AnnotationLine annotationLine = annotation as AnnotationLine;
							if (annotationLine == null)
							{
								AnnotationRectangle annotationRectangle = annotation as AnnotationRectangle;
								if (annotationRectangle == null)
								{
									AnnotationText annotationText = annotation as AnnotationText;
									if (annotationText == null)
									{
										// A null annotation also reaches this throw, because every
										// as test yields null for it. Callers get
										// NotImplementedException rather than
										// ArgumentNullException.
										throw new NotImplementedException();
									}
									result = new AnnotationTextRenderer<AnnotationText>(annotationText);
								}
								else
								{
									result = new AnnotationRectangleRenderer(annotationRectangle);
								}
							}
							else
							{
								result = new AnnotationLineRenderer(annotationLine);
							}
						}
						else
						{
							result = new AnnotationImageRenderer(annotationImage);
						}
					}
					else
					{
						result = new CircleAnnotationRenderer(annotationCircle);
					}
				}
				else
				{
					result = new BalloonAnnotationRenderer(annotationBalloon);
				}
			}
			else
			{
				result = new ArrowAnnotationRenderer(annotationArrow);
			}
			return result;
		}
	}
}
