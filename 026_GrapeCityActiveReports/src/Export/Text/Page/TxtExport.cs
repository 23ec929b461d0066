/*
 * Exports a report as plain text by laying it out on a fixed character grid and writing each
 * page's text canvas to a writer. Export measures text with the settings' character cell size in
 * twips, builds the layout with the engine that the report's layout engine factory service
 * supplies, then draws each page onto a fresh canvas and writes it out before the next page.
 * Cancellation is checked by the layout engine through a callback and again between pages.
 * PrepareReport separately clones a report definition and strips spacing according to the
 * settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using ReportExtensions = GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers.ReportExtensions;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// All of the export methods for TxtExport are static methods.
	/// </summary>
	public static class TxtExport
	{
		public static void Export(IReport report, TextWriter writer, TxtSettings settings)
		{
			Export(report, writer, settings, CancellationToken.None);
		}

        public static void Export(IReport report, TextWriter writer, TxtSettings settings, CancellationToken cancel)
        {
	        if (report == null)
		        throw new ArgumentNullException(nameof(report));
	        // The same cell size feeds both the metrics provider and every canvas, so layout
	        // measurements line up with the grid the canvas writes.
	        var charSize = new Size(settings.CharWidthInTwips, settings.CharHeightInTwips);
	        var metricsProvider = new TextMetricsProvider(charSize);
	        var targetDevice = new TargetDevice(TargetDeviceKind.Layout, InteractivityType.None, null, false, true);
	        var layout = GenerateLayoutTree(report, targetDevice, metricsProvider, cancel);
	        // Bookmarks resolve against the layout's metadata, with page numbering offset by the
	        // report's start page number.
	        var bookmarksService = new BookmarkService(layout.MetadataDictionary, report.StartPageNumber);
			foreach (var page in layout.Pages.WithCancellation(cancel))
	        {
		        // A new canvas per page keeps each page's text apart, and the page's line ending
		        // comes from the settings.
		        var canvas = new TextCanvas(charSize, settings.LineEnding);
				GraphicalRenderer.RenderPage(new GraphicsRenderContext(targetDevice, canvas, metricsProvider, RenderersFactory.Instance, bookmarksService, null, true, true, true), page);
		        canvas.Write(writer);
	        }
        }

		public static Report PrepareReport(IReport report, TxtSettings settings, ResourceLocator resourceLocator)
        {
	        var definition = RenderTools.GetReportDefinition(report);
	        return PrepareReport(definition, settings, resourceLocator);
        }

		internal static Report PrepareReport(Report report, TxtSettings settings, ResourceLocator resourceLocator)
        {
	        // RemoveSpacing acts on the clone, not on the definition passed in.
	        var cloned = ReportExtensions.Clone(report, resourceLocator);
	        return ReportExtensions.RemoveSpacing(cloned, settings);
        }

        private static ILayoutTree GenerateLayoutTree(
	        IReport report,
	        ITargetDevice targetDevice,
	        ITextMetricsProvider metricsProvider,
	        CancellationToken cancel)
        {
	        // The callback returns false once cancellation is requested, letting the layout engine
	        // stop early.
	        var layoutInfo = new LayoutInfo(report, targetDevice, metricsProvider, state => !cancel.IsCancellationRequested);
	        return GetLayoutEngine(report).BuildLayout(layoutInfo);
        }

        private static ILayoutEngine GetLayoutEngine(IReport report)
        {
	        // Throws InvalidOperationException when the report has no such service or it is not an
	        // ILayoutEngineFactory.
	        if (!(report.GetService(typeof(ILayoutEngineFactory)) is ILayoutEngineFactory factory))
		        throw new InvalidOperationException("No required ILayoutEngineFactory service!");
	        return factory.GetLayoutEngine();
        }
    }
}
