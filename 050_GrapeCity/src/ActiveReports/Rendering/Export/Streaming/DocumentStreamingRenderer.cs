/*
 * Renders a report page by page into a streaming generator. Render builds a layout for a target
 * device taken from the settings and initializes the generator with a bookmark service. For each
 * layout page in the requested range it then creates a generator page, paints the layout page and
 * any watermark onto an interactive canvas, flushes the page and reports progress. The delayed
 * content queue, evaluation message info and bookmark service are shared across pages, while the
 * canvas, the render context and the ActionsRenderer, which routes collected links and actions to
 * the page's interactivity, are created anew for each page.
 */
using System;
using System.Threading;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Export.Streaming;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Numerics;

namespace GrapeCity.ActiveReports.Rendering.Export.Streaming
{
	using Internal = GrapeCity.ActiveReports.Core.Rendering.Internal;
	using Components = GrapeCity.ActiveReports.Rendering.Components;
	public class DocumentStreamingRenderer
	{
		private readonly ITextMetricsProvider _textMetricsProvider;
		private readonly IRenderersFactory _renderersFactory;
		private readonly IStreamingGenerator _generator;

		public DocumentStreamingRenderer(ITextMetricsProvider textMetricsProvider, IStreamingGenerator generator, IRenderersFactory renderersFactory)
		{
			_textMetricsProvider = textMetricsProvider;
			_generator = generator;
			_renderersFactory = renderersFactory;
		}

		public void Render(IReport report, StreamingRendererSettings settings, CancellationToken cancel, IProgress<ProgressInfo> progress)
		{
			// The layout engine is obtained from the report's ILayoutEngineFactory service.
			ILayoutEngine engine = ((ILayoutEngineFactory) report.GetService(typeof(ILayoutEngineFactory))).GetLayoutEngine();
			// Page margins are always passed as included and the pro flag as false, so conditional
			// visibility is not offered. The IncludePageMargins setting is used only for the
			// evaluation message.
			var target = new TargetDevice(report, settings.TargetDeviceKind, settings.InteractivitySupport, true, settings.PageSettings.IsPaginated, false);
			var layoutInfo = new LayoutInfo(report, target, _textMetricsProvider);
			// The using block disposes the layout after the last page, or when an exception leaves
			// the loop.
			using (IReportLayout layout = engine.BuildReportLayout(layoutInfo))
			{
				var bookmarkService = new Components.ToC.BookmarkService(layout.MetadataDictionary, report.StartPageNumber);
				_generator.Init(bookmarkService);
				var messageInfo = new EvalMessageInfo(layout.EvaluationMessage, settings.IncludePageMargins, settings.EvalPosition);
				// Lets the text renderers hand values known only later (total pages ...) to the page canvas,
				// which keeps them as delayed texts resolved when the page is replayed; the queue itself is
				// not rendered: the pages are flushed by then.
				var delayedContent = new Internal.DelayedContentQueue();
				foreach (ILayoutPage layoutPage in layout.Pages.WithCancellation(cancel))
				{
					// A StartPage or EndPage of zero or less means no bound on that side. Pages
					// outside the range are still enumerated but not rendered; for example,
					// StartPage 3 with EndPage 5 renders pages 3 to 5.
					if (settings.PageSettings.StartPage > 0 && layoutPage.PageNumber < settings.PageSettings.StartPage)
						continue;
					if (settings.PageSettings.EndPage > 0 && layoutPage.PageNumber > settings.PageSettings.EndPage)
						continue;

					IPage page = _generator.CreatePage(new PageInfo(new System.Drawing.SizeF(layoutPage.Width, layoutPage.Height), layoutPage.PageNumber));
					var actionsRenderer = new ActionsRenderer(page.Interactivity);
					var canvas = new Internal.InteractiveReportCanvas(page.Canvas, delayedContent, actionsRenderer);
					var context = new GraphicsRenderContext(target, canvas,
						_textMetricsProvider, _renderersFactory, bookmarkService,
						messageInfo, true, true, true);
					GraphicalRenderer.RenderPage(context, layoutPage);
					WatermarkSettings watermark = settings.Watermark;
					// The watermark is drawn after the page content, across the whole page
					// rectangle starting at the origin.
					if (watermark != null)
					{
						watermark.Draw(context.Canvas, new System.Drawing.RectangleF(0, 0, layoutPage.Width, layoutPage.Height));
					}
					// Flush has to come after all drawing, the watermark included. Progress is
					// reported only after the flush and tells whether the page is the last in the
					// document.
					page.Flush();
					progress.Report(new ProgressInfo(layoutPage.PageNumber, layoutPage.IsLastInDocument));
				}
			}
		}

		/// <summary>
		/// Adapts the canvas's link collector callbacks to the page's interactivity; the page number and
		/// transform arguments are not used.
		/// </summary>
		private class ActionsRenderer : Internal.ILinkCollector, IInteractiveAreaRenderer
		{
			private readonly IInteractivity _interactivity;

			public ActionsRenderer(IInteractivity interactivity)
			{
				_interactivity = interactivity;
			}

			public void FinishLinks()
			{
			}

			public void AddToggle(string bookmarkLink, int pageNumber, System.Drawing.RectangleF area) 
				=> _interactivity.AddInteractivity(bookmarkLink, area);

			public void AddSorting(string link, int pageNumber, System.Drawing.RectangleF area)
				=> _interactivity.AddInteractivity(link, area);

			public void AddAction(ActionBase action, System.Drawing.RectangleF bounds, int pageNumber, Matrix3x2 transform) => _interactivity.AddAction(action, bounds);

			/// <summary>
			/// Interactive areas reach the page only when its interactivity also implements
			/// IInteractiveAreaRenderer; otherwise the call does nothing.
			/// </summary>
			public void RenderInteractiveArea(Components.InteractiveArea area)
				=> (_interactivity as IInteractiveAreaRenderer)?.RenderInteractiveArea(area);
		}
	}
}
