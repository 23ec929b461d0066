namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Export.Word.Page.Renderers;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering.Components.ToC;

	/// <summary>
	/// The state of one Word HTML (.doc) export: the writer on the primary stream, the settings, the pages' stacking
	/// order, the images written so far and the item renderers.
	/// </summary>
	internal sealed class WordRendererContext : IDisposable
	{
		public WordRendererContext(StreamProvider streams, Settings wordSettings, ILayoutTree layout, IRenderersFactory renderersFactory, ITextMetricsProvider metricsProvider)
		{
			StreamProvider = streams;
			WordSettings = wordSettings;
			Layout = layout;
			RenderersFactory = renderersFactory;
			MetricsProvider = metricsProvider;
			Target = wordSettings.Target;
			var primary = streams.CreatePrimaryStream("application/msword", "doc");
			WordHtmlWriter = new WordHtmlWriter(new StreamWriter(primary.OpenStream(), new UTF8Encoding(false)));
		}

		public StreamProvider StreamProvider { get; }

		public Settings WordSettings { get; }

		public ILayoutTree Layout { get; }

		public IRenderersFactory RenderersFactory { get; }

		public ITextMetricsProvider MetricsProvider { get; }

		public TargetDeviceKind Target { get; }

		public WordHtmlWriter WordHtmlWriter { get; }

		public BookmarkService BookmarkService { get; set; }

		public ImageManager ImageManager { get; } = new ImageManager();

		/// <summary>
		/// Each area's place in the stacking order of its page.
		/// </summary>
		public Dictionary<ILayoutArea, int> ZIndexes { get; } = new Dictionary<ILayoutArea, int>();

		/// <summary>
		/// Text boxes written after their page, with the id each one gets.
		/// </summary>
		public Dictionary<ILayoutArea, string> RenderAfterPage { get; } = new Dictionary<ILayoutArea, string>();

		/// <summary>
		/// The renderer of an area's item: text items write their text, areas holding other areas write those (null for
		/// an item this export does not write).
		/// </summary>
		public ReportItemRenderer GetRenderer(ILayoutArea area, TargetDeviceKind target)
		{
			if (area.ReportItem is ITextItem)
				return TextBoxRenderer.Instance;
			return area.Children != null && area.Children.Count > 0 ? ContainerRenderer.Instance : null;
		}

		/// <summary>
		/// The service that gives an area's image data, as the report offers it.
		/// </summary>
		public IImageLocatorService GetImageLocator(ILayoutArea area)
		{
			var provider = (area.ReportItem as IServiceProvider) ?? Layout.MasterReport;
			return provider?.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
		}

		/// <summary>
		/// A secondary stream's address relative to the document (its name beside it), or the whole address.
		/// </summary>
		public string GetRelativeUri(Uri uri)
		{
			var primary = StreamProvider.GetPrimaryStream()?.Uri;
			if (primary != null && uri.IsAbsoluteUri && primary.IsAbsoluteUri)
				return primary.MakeRelativeUri(uri).ToString();
			return uri.ToString();
		}

		public void Dispose()
		{
		}
	}
}
