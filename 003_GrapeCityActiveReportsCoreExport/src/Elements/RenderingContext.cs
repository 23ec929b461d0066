/*
 * Shared state for one HTML export, used by every page it renders. A caller-supplied callback
 * yields a named stream plus URI for each output: pages as "_pageN" with text/html, and the shared
 * CSS as an empty name with text/css. The CSS stream is opened lazily on first use of StyleUri or
 * StyleWriter. The context also owns the style and image registries, the renderer factory, a
 * per-page store of deferred content, the document map names per layout area, and the bookmark
 * dictionary set by ApplyMetadataBookmarks. Dispose closes the CSS stream and drops the
 * registries.
 */
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    using StyleRegistry = GrapeCity.ActiveReports.Core.Export.Html.Page.I.HtmlStyleWriter;
    /// <summary>
    /// Class used to provide different methods used during rendering
    /// </summary>
    internal class HtmlRenderingContext : HtmlMainContext, IDisposable
    {
        #region Local Fields
        private bool m_disposed = false;
        /// <summary>
        /// Adapts the caller's HtmlStreamInfo-based callback into a (name, mimeType) function.
        /// </summary>
        private readonly Func<string, string, HtmlStream> m_getStream;
        private PageStream m_styleUtfSpooler;

		/// <summary>
		/// Created on first access and then reused for the rest of the export.
		/// </summary>
		public AreaRendererBase EmailPageRenderer => m_emailPageRenderer ?? (m_emailPageRenderer = new EmailRenderer());

        private StyleRegistry m_styleManager;

        private ImageRegistry m_imageManager;

        private IBookmarkService m_bookmarkService;

        private TocRenderer m_documentMapRenderer;

        private int m_imageCount;

        private readonly bool m_bodyDivOut;

        private readonly Encoding m_encoding;

        private RendererFactory m_rendererFactory;

        private readonly HybridDictionary m_namedAreas;

        private readonly TargetDeviceKind m_iTarget;

        private readonly HtmlSettings m_settings;

        private readonly bool m_isMailMessageMode;

        private readonly bool m_withoutQueryString;
		private AreaRendererBase m_emailPageRenderer;

        private readonly ILinkProvider m_linkProvider;

        private IMetadataDictionary m_BookmarkDictionary;

        private readonly ITextMetricsProvider m_MetricsProvider ;

        private readonly DrillthroughContext m_drillthroughContext;

        private readonly DeferredContentStore m_deferredContents;
		#endregion

		#region Constructors
		/// <summary>
		/// The private constructor runs first, so the style manager already exists when prefixes
		/// are added. External CSS is used only when settings exist, StyleStream is on and
		/// MhtOutput is off. With null settings the target is Mobile and external CSS is off.
		/// </summary>
		internal HtmlRenderingContext(Func<HtmlStreamInfo, HtmlStream> getStream, ITextMetricsProvider metricsProvider, IRenderersFactory rendererFactory, HtmlSettings settings, ILinkProvider linkProvider, bool isMailMessageMode, bool withoutQueryString)
            : this(getStream, settings?.Target ?? TargetDeviceKind.Mobile, settings != null && settings.StyleStream && !settings.MhtOutput, Encoding.UTF8, RendererFactory.Create(rendererFactory, isMailMessageMode), metricsProvider, linkProvider)
        {
            m_documentMapRenderer = new TocRenderer(this);
            m_settings = settings;
            m_deferredContents = new DeferredContentStore();
            m_isMailMessageMode = isMailMessageMode;
            m_withoutQueryString = withoutQueryString;
            if (!string.IsNullOrEmpty(settings?.StylePrefix))
            {
                this.StyleManager?.AddStylesPrefix(settings?.StylePrefix);
            }

            // For the Print target, "printing-" is added after any custom StylePrefix.
            if (settings?.Target == TargetDeviceKind.Print)
            {
                this.StyleManager?.AddStylesPrefix("printing-");
            }
        }

        private HtmlRenderingContext(Func<HtmlStreamInfo, HtmlStream> getStream, TargetDeviceKind iTarget, bool generateExternalCss, Encoding encoding, RendererFactory rendererFactory, ITextMetricsProvider metricsProvider, ILinkProvider linkProvider)
		{
			m_getStream = (name, mimeType) => getStream(new HtmlStreamInfo(name, mimeType));
            m_bodyDivOut = generateExternalCss;
			m_encoding = encoding;
			m_rendererFactory = rendererFactory;
			// A missing link provider falls back to DefaultLinkProvider, so LinkProvider is never
			// null.
			m_linkProvider = linkProvider ?? new DefaultLinkProvider();
			m_imageManager = new ImageRegistry();
			m_MetricsProvider = metricsProvider;
			m_namedAreas = new HybridDictionary();
			m_styleManager = new StyleRegistry();
			m_iTarget = iTarget;
			m_drillthroughContext = new DrillthroughContext();
		}
        #endregion

        /// <summary>
        /// Matches loaded of the bookmark dictionary to HtmlSettings
        /// </summary>
        internal void ApplyMetadataBookmarks(IMetadataDictionary bookmarkDictionary)
        {
            // Does nothing for null input, missing settings or mail-message mode, leaving
            // ContainsDocumentMap and the bookmark dictionary unchanged.
            if (bookmarkDictionary == null || m_settings == null || m_isMailMessageMode)
                return;
            // The document map is on only when OutputTOC is set and the dictionary has a ".TOC"
            // entry.
            ContainsDocumentMap = m_settings.OutputTOC && bookmarkDictionary[".TOC"] != null;
            // If the ".Bookmarks" entry is missing or is not a dictionary, any bookmark dictionary
            // set earlier is kept.
            var valueBDictionary = bookmarkDictionary[".Bookmarks"] as IMetadataDictionary;
            if (valueBDictionary == null)
                return;
            m_BookmarkDictionary = valueBDictionary;
        }

        public IDeferredContents DeferredContents { get { return m_deferredContents; } }

        internal HtmlPage CreatePage(int pageNumber, bool isLastInDocument)
        {
            // For example, page 3 requests a stream named "_page3".
            var stream = m_getStream("_page" + pageNumber, "text/html");
            // The external-CSS flag is passed as doNotWriteHeaderFooter, so pages skip head/body
            // spooling in that mode. The query-string flag is passed as
            // isSnapshotLimitedInteractivity.
            return new HtmlPage(new PageStream(m_encoding, stream.Stream, stream.Uri), this,
                m_bodyDivOut, pageNumber, isLastInDocument, m_encoding, m_withoutQueryString);
        }

        /// <summary>
        /// Retrieves a unique identifier that identifies a specific image stream.
        /// </summary>
        /// <param name="name">The name of the image.</param>
        /// <param name="pageContext">The page the image belongs to.</param>
        /// <returns>A unique identifier.</returns>
        public string GetImageName(string name, RenderContext pageContext)
        {
            // The counter makes each name unique within this context. For example, with a count of
            // 0, the web viewer on, page 2, name "logo" and mode Paginated, the result is
            // "ReportItemImage0_2logoPaginated". With null settings the mode part is empty.
            var result = $@"ReportItemImage{m_imageCount}{GetPageSuffix(pageContext)}{name}{(m_settings?.Mode.ToString() ?? string.Empty)}";
            m_imageCount += 1;
            return result;
        }

        private string GetPageSuffix(RenderContext pageContext)
        {
            // A suffix appears only in web-viewer mode and only after page 1. For example, page 1
            // gives "" and page 4 gives "_4".
            return (m_settings?.PreviewSettings.WebViewer ?? false) && pageContext.PageNumber > 1 ? $"_{pageContext.PageNumber}" : string.Empty;
        }
        public void SetBookmarkService(IBookmarkService service)
        {
            m_bookmarkService = service;
        }

        public IBookmarkService BookmarkService => m_bookmarkService;

        /// <summary>
        /// Gets the <see cref="IImageManager"/> object responsible for working with the collection of already rendered images.
        /// </summary>
        public IImageManager ImageManager => m_imageManager;

        /// <summary>
        /// Gets the method that retrieves a <see cref="HtmlStream"/> for the specified report item.
        /// </summary>
        public Func<string, string, HtmlStream> GetImageStream => m_getStream;

        public Uri StyleUri
        {
            get
            {
                // Opens the CSS stream on first access, so reading the URI alone already requests
                // a stream from the callback.
                if (m_styleUtfSpooler == null)
                    InitializeStyleStream();
                return m_styleUtfSpooler.StreamUri;
            }
        }
        public IStyleManager StyleManager => m_styleManager;

        private void InitializeStyleStream()
        {
            if (m_styleUtfSpooler != null)
                return;
            // The empty name with text/css identifies the shared stylesheet to the stream
            // callback.
            var stream = m_getStream(string.Empty, "text/css");
            m_styleUtfSpooler = new PageStream(m_encoding, stream.Stream, stream.Uri);
        }

        /// <summary>
        /// Gets the HTML text writer for the shared CSS styles.
        /// </summary>
        public HtmlWriter StyleWriter
        {
            get
            {
                if (m_styleUtfSpooler?.Writer == null)
                    InitializeStyleStream();
                return m_styleUtfSpooler.Writer;
            }
        }

        /// <summary>
        /// Flushes and closes all streams that are open
        /// </summary>
        public void CloseStyleWriter()
        {
            // Clearing the reference means the next StyleUri or StyleWriter access requests a new
            // CSS stream from the callback.
            m_styleUtfSpooler?.Close();
            m_styleUtfSpooler = null;
        }

        public bool IsMailMessageMode => m_isMailMessageMode;

        public ILinkProvider LinkProvider => m_linkProvider;

        public IMetadataDictionary BookmarkDictionary
        {
            get => m_BookmarkDictionary;
            set => m_BookmarkDictionary = value;
        }

        public string GetTocBookmark(ILayoutArea area)
        {
            if (area.ReportItem is ITocAnchoredItem anchoredItem)
            {
                return anchoredItem.Anchor;
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the measurement unit for this rendering.
        /// </summary>
        public Length.Unit Units => Length.Unit.Millimeters;

        public AreaRendererBase GetRenderer(ILayoutArea area)
        {
            return m_rendererFactory.GetRenderer(area, m_iTarget);
        }

        public IImageRenderer GetImageRenderer(ILayoutArea area) => m_rendererFactory.GetImageRenderer(area);

        public bool IncludeQueryString => m_settings?.PreviewSettings.WebViewer ?? false;
        public HtmlSettings HtmlSettings => m_settings;

        public ITextMetricsProvider MetricsProvider => m_MetricsProvider;

        public bool ContainsDocumentMap { get; set; }

        public TocRenderer DocumentMapRenderer => m_documentMapRenderer;

        public DrillthroughContext ReportDrillthroughContext => m_drillthroughContext;

        /// <summary>
        /// Adds layout area to the named areas list
        /// </summary>
        public void AddDocumentMapArea(ILayoutArea layoutArea, string metadataDictionaryEntryName)
        {
            if (layoutArea == null) return;

            if (m_namedAreas.Contains(layoutArea))
            {
                var currentValue = (string[])m_namedAreas[layoutArea];
                // The array grows by copying into one a single slot longer. For example, ["a"]
                // plus "b" becomes ["a","b"].
                var list = new string[currentValue.Length + 1];
                currentValue.CopyTo(list, 0);
                list.SetValue(metadataDictionaryEntryName, list.GetUpperBound(0));
                m_namedAreas[layoutArea] = list;
            }
            else
            {
                var list = new string[] { metadataDictionaryEntryName };
                m_namedAreas[layoutArea] = list;
            }
        }

        /// <summary>
        /// Gets the named areas for a layout area 
        /// </summary>
        /// <param name="layoutArea">layout area to get the named areas for</param>
        /// <returns>the entries </returns>
        public string[] GetDocumentMapName(ILayoutArea layoutArea)
        {
            var result = (string[])m_namedAreas[layoutArea];
            // An unknown area yields an empty array, so callers never receive null.
            if (result == null)
                return new string[] { };
            return result;
        }

        public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#region Dispose pattern

		private void Dispose(bool disposing)
		{
			// The flag makes repeat calls do nothing. Since no finalizer is shown, the
			// disposing=false path only sets the flag.
			if (m_disposed) return;
			if (disposing)
			{
				m_documentMapRenderer = null;
				m_styleUtfSpooler?.Close();
				m_imageManager = null;
				m_styleManager = null;
				m_rendererFactory = null;
			}
			m_disposed = true;
		}

		#endregion
	}
    /// <summary>
    /// Keeps deferred layout areas per page number. Each page holds its own map from generated id
    /// to the area and its render flags.
    /// </summary>
    internal sealed class DeferredContentStore : IDeferredContents
    {
        private readonly ConcurrentDictionary<int, System.Collections.Generic.Dictionary<string, Tuple<ILayoutArea, RenderFlags>>> m_deferredContent;
        public IDictionary<int, System.Collections.Generic.Dictionary<string, Tuple<ILayoutArea, RenderFlags>>> Content
        {
            get
            {
                return m_deferredContent;
            }
        }
        public DeferredContentStore()
        {
            m_deferredContent = new ConcurrentDictionary<int, System.Collections.Generic.Dictionary<string, Tuple<ILayoutArea, RenderFlags>>>();
        }

        public string Add(ILayoutArea layoutArea, RenderFlags renderInfo, int pageNumber)
        {
            System.Collections.Generic.Dictionary<string, Tuple<ILayoutArea, RenderFlags>> areas;

            if (!m_deferredContent.TryGetValue(pageNumber, out areas))
            {
                areas = new System.Collections.Generic.Dictionary<string, Tuple<ILayoutArea, RenderFlags>>();
                m_deferredContent[pageNumber] = areas;
            }

            // Ids number from the page's current count, so numbering restarts on each page. For
            // example, the third area added to page 2 gets "ardc_2".
            var id = string.Format("ardc_{0}", areas.Count);
            areas[id] = new Tuple<ILayoutArea, RenderFlags>(layoutArea, renderInfo);
            return id;
        }
        
        public int Count(int pageNumber)
        {
            System.Collections.Generic.Dictionary<string, Tuple<ILayoutArea, RenderFlags>> areas;
            // An unknown page counts as 0, and no entry is created for it.
            if (!m_deferredContent.TryGetValue(pageNumber, out areas))
            {
                areas = new System.Collections.Generic.Dictionary<string, Tuple<ILayoutArea, RenderFlags>>();
            }
            return areas.Count;
        }
    }
}
