/*
 * Renders one layout area by handing its owning report item to a renderer obtained from a factory,
 * clipped to the area's bounds. If rendering throws, the area is painted as an error box instead:
 * a white fill, a red outline, and the exception text in black 9-point Arial. The canvas state is
 * pushed before clipping and popped in a finally block, so the clip is gone before the error box
 * is drawn. IGraphicsRenderer.Render only pulls the canvas and metrics provider out of the context
 * and calls RenderArea.
 */
using System;
using System.Drawing;

using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ErrorBoundaryRenderer : IGraphicsRenderer, IRenderer
	{
		/// <summary>
		/// Invoked once per RenderArea call, so every rendered area asks the factory for its
		/// renderer.
		/// </summary>
		readonly Func<IReportItemRenderer> rendererFactory;

		public ErrorBoundaryRenderer(Func<IReportItemRenderer> renderer)
		{
			if (renderer == null)
				throw new ArgumentNullException(nameof(renderer));
			rendererFactory = renderer;
		}

		internal void RenderArea(ILayoutArea layout, IDrawingCanvas canvas, ITextMetricsProvider metricsProvider)
		{
			IReportItem reportItem = layout.ContentRange.Owner;
			// An area with no owning item is skipped silently, before the canvas is even checked.
			if (reportItem == null)
				return;

			var rect = new RectangleF(layout.Left, layout.Top, layout.Width, layout.Height);

			// Thrown outside the try, so a null canvas propagates and does not produce an error
			// box.
			if (canvas == null)
				throw new ArgumentNullException(nameof(canvas));

			try
			{
				try
				{
					canvas.PushState();
					canvas.IntersectClip(rect);

					var staticCellContentRange = layout.ContentRange as IStaticContentRange;
					if (staticCellContentRange != null)
					{
						// For a static range the item is drawn at its full size, shifted back by
						// the range start, while the clip keeps the visible slice. Example: Left
						// 100 and StartHorzRange 30 give X 70, so the item's content from offset
						// 30 lands at 100.
						rect = new RectangleF(layout.Left - staticCellContentRange.StartHorzRange,
											  layout.Top - staticCellContentRange.StartVertRange, 
											  (float)staticCellContentRange.ItemWidth,
											  (float)staticCellContentRange.ItemHeight);
					}

					rendererFactory().Render(reportItem, canvas, metricsProvider, rect);
				}
				finally
				{
					canvas.PopState();
				}
			}
			catch (Exception e)
			{
                // The error box uses rect as it stood when the exception occurred, which may be
                // the shifted item rectangle.
                using (var brush = canvas.CreateSolidBrush(Color.FromArgb(255, 255, 255, 255)))
                    canvas.FillRectangle(brush, rect);

                using (var pen = canvas.CreatePen(Color.FromArgb(255, 255, 0, 0)))
					canvas.DrawPolygon(pen,
									 new[]
									{
										new PointF(rect.X, rect.Y),
										new PointF(rect.X + rect.Width, rect.Y),
										new PointF(rect.X + rect.Width, rect.Y + rect.Height),
										new PointF(rect.X, rect.Y + rect.Height),
										new PointF(rect.X, rect.Y)
									});

				var font = new FontInfo("Arial", 9);
				using (var brush = canvas.CreateSolidBrush(Color.FromArgb(255, 0, 0, 0)))
				{
                    var stringFormat = StringFormatEx.GetGenericDefault;
					canvas.DrawString(e.ToString(), font, brush, rect, stringFormat);
				}
			}
		}

		void IGraphicsRenderer.Render(GraphicsRenderContext context, ILayoutArea area)
		{
			RenderArea(area, context.Canvas, context.MetricsProvider);
		}
	}
}
