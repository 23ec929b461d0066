using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Export.Rdf;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Common.Rdf;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Tools;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Chart.Designer;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ViewerApi : IDisposable
	{
		private readonly ViewerModel _viewerModel;
		private readonly ViewerViewModel _viewerViewModel;
		private readonly IApplicationContext _context;
		private readonly Action _refreshToolbar;

		private int _index;
		private GrapeCity.Viewer.Common.Size _maxPageSize;
		private bool _resetViewerSearchResult = true;
		private bool _resetDocumentSearchResult = true;

		public ViewerApi(
			ViewerModel viewerModel,
			ViewerViewModel viewerViewModel,
			IApplicationContext context,
			Action refreshToolbar)
		{
			_viewerModel = viewerModel;
			_viewerViewModel = viewerViewModel;
			_context = context;
			_refreshToolbar = refreshToolbar;

			// ActiveModel support functions
			_viewerModel.Listen(m => m.Report, ResetExternalRunVariables);
			// This runs when the document's HighlightSearchResult changes. The paired flags stop
			// this handler and OnSearchResultChanged from triggering each other in a loop.
			_viewerModel.Listen(m => m.Document, d => d.HighlightSearchResult, () =>
			{
				if (_viewerModel.Document == DocumentModel.NullInstance) return;
				if (_resetDocumentSearchResult && Document != null)
				{
					// If Document search result is reset by the user using ViewerApi then don't reset it here otherwise reset
					// viewer search result to avoid unnecessary search result updations for Document search result using
					// ViewerApi.
					_resetViewerSearchResult = false;
					Document.ClearFindTextSelection();
					InvalidateCachesOnSearch();
					_resetViewerSearchResult = true;
				}
			});
			// Each of these triggers rewrites all four preferences, so the document always matches
			// the current model values.
			_viewerModel.Listen(m => m.Document, ApplyHyperlinkSettings);
			_viewerModel.Listen(m => m.UseHyperlinkSettings, ApplyHyperlinkSettings);
			_viewerModel.Listen(m => m.HyperlinkBackColor, ApplyHyperlinkSettings);
			_viewerModel.Listen(m => m.HyperlinkForeColor, ApplyHyperlinkSettings);
			_viewerModel.Listen(m => m.HyperlinkUnderline, ApplyHyperlinkSettings);
		}

		public void Dispose()
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
		}

		public static void OnLoadCompleted(ReportModelBase report, Action loadCompletedAction)
		{
			// Unsubscribes after the first Completed or Cancelled state, so the action runs at
			// most once. If the state is already final and never changes again, the action never
			// runs.
			var unsubscribe = new DisposablesCollection();
			var runOnce = false;

			unsubscribe.Add(report.Observe(r => r.LoadState, null, (state) =>
			{
				if (!runOnce)
				{
					if (report.LoadState == LoadState.Completed || report.LoadState == LoadState.Cancelled)
					{
						runOnce = true;
						loadCompletedAction();
						unsubscribe.Dispose();
					}
				}
			}));
		}

		private void ApplyHyperlinkSettings()
		{
			if (!(_viewerModel.Document is RdfDocumentModel rdfDoc))
				return;

			var userPreferences = rdfDoc.Document.UserPreferences;
			if (_viewerModel.UseHyperlinkSettings)
			{
				userPreferences.HyperLinkBackColor = _viewerModel.HyperlinkBackColor.ToSystem();
				userPreferences.HyperLinkForeColor = _viewerModel.HyperlinkForeColor.ToSystem();
				userPreferences.HyperLinkUnderline = _viewerModel.HyperlinkUnderline;
			}
			else
			{
				userPreferences.HyperLinkBackColor = System.Drawing.Color.Transparent;
				userPreferences.HyperLinkForeColor = System.Drawing.Color.Black;
				userPreferences.HyperLinkUnderline = false;
			}
			userPreferences.UseHyperLinkSettings = _viewerModel.UseHyperlinkSettings;
		}

		/// <summary>
		/// Gets true if appropriate report pages are available for exporting.
		/// Does not depend on <see cref="IDocumentExport"/>.
		/// </summary>
		public bool CanExport
		{
			get
			{
				if (_viewerModel.Document is RdfDocumentModel rdfDoc)
					return !rdfDoc.Document.InProgress;
				if (_viewerModel.Document is RdlxDocumentModel rdlxDoc)
					return rdlxDoc.PageCount > 0;
				return false;
			}
		}

		/// <summary>
		/// Exports report document in specified format.
		/// </summary>
		/// <param name="filter">File export filter.</param>
		/// <param name="file">File object to export document to.</param>
		/// <param name="pageRange">The page range to export.</param>
		public void Export(IDocumentExport filter, FileInfo file, string? pageRange)
		{
			if (_viewerModel.Document is RdfDocumentModel rdfDoc)
			{
				if (rdfDoc.Document == null)
					throw new InvalidOperationException("No document is loaded");
				filter.Export(rdfDoc.Document, file.FullName, pageRange);
				return;
			}
			if (_viewerModel.Document is RdlxDocumentModel rdlxDoc)
			{
				if (rdlxDoc.Document == null)
					throw new InvalidOperationException("No document is loaded");
				// Page reports are converted to a temporary SectionDocument first, and it is
				// disposed after export. An empty string replaces a null range for this filter
				// overload.
				using var found = ExportPageReport(rdlxDoc.Document, filter);
				filter.Export(found, file.FullName, pageRange ?? string.Empty);
			}
		}

		/// <summary>
		/// Exports report document in specified format.
		/// </summary>
		/// <param name="filter">File export filter.</param>
		/// <param name="stream">Stream to export document to.</param>
		/// <param name="pageRange">The page range to export.</param>
		public void Export(IDocumentExport filter, Stream stream, string? pageRange)
		{
			if (_viewerModel.Document is RdfDocumentModel rdfDoc)
			{
				if (rdfDoc.Document == null)
					throw new InvalidOperationException("No document is loaded");
				filter.Export(rdfDoc.Document, stream, pageRange);
				return;
			}
			if (_viewerModel.Document is RdlxDocumentModel rdlxDoc)
			{
				if (rdlxDoc.Document == null)
					throw new InvalidOperationException("No document is loaded");
				using var found = ExportPageReport(rdlxDoc.Document, filter);
				filter.Export(found, stream, pageRange ?? string.Empty);
			}
		}

		private static SectionDocument ExportPageReport(PageDocument pageDocument, IDocumentExport filter)
		{
			const string rdfExtensionName = "GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension";
			const string rdfExtensionAssemby = "SOLDENIX.ActiveReports.Export.Rdf";

			var renderingExtension = (IRenderingExtension)Activator.CreateInstance(
				Assembly.Load(AssemblyNames2.GetAssemblyFullName(rdfExtensionAssemby))
				.GetType(rdfExtensionName, true, true));
			var toSection = new SectionDocument();
			var provider = new MemoryStreamProvider();
			// The page report is rendered to an in-memory RDF stream and loaded back as a
			// SectionDocument.
			pageDocument.Render(renderingExtension, provider, GetRdfRenderSettings(filter));
			using (var stream = provider.GetPrimaryStream().OpenStream())
			{
				toSection.Load(stream);
			}

			// Font resolution is carried over so that the exported section document measures text
			// the same way. An explicit resolver wins over a configured font factory, and the
			// default configuration provider is skipped.
			if (pageDocument.PageReport.FontResolver != null)
			{
				toSection.FontResolver = pageDocument.PageReport.FontResolver;
			}
			else if (pageDocument.PageReport.ConfigurationProvider != null
					 && !(pageDocument.PageReport.ConfigurationProvider is DefaultConfigurationProvider))
			{
				var config = new ReportingConfiguration(pageDocument.PageReport.ConfigurationProvider);
				if (config.FontFactory != null)
				{
					var configFactory = GlobalFonts.CreateConfigFactory(config.FontFactory);
					if (configFactory != null)
					{
						toSection.FontResolver = new FontResolverBridge(configFactory);
					}
				}
			}
			return toSection;

			static NameValueCollection GetRdfRenderSettings(IDocumentExport filter)
			{
				var renderSettings = new NameValueCollection();
				// A filter without a Pagination property reads as false.
				if (GetPropertyValue<IDocumentExport, bool>(filter, "Pagination"))
					renderSettings["Pagination"] = true.ToString();
				else
					renderSettings["Pagination"] = false.ToString();
				// Matched by simple type name, so any export class named XlsExport gets Excel
				// borders.
				if (filter.GetType().Name == "XlsExport")
					renderSettings["ExcelBorders"] = true.ToString();
				else
					renderSettings["ExcelBorders"] = false.ToString();
				return renderSettings;
			}

			static TProperty? GetPropertyValue<TSource, TProperty>(object component, string name)
			{
				if (component == null)
					return default(TProperty);
				PropertyInfo componentsPropertyInfo = component.GetType().GetProperty(name);
				if (componentsPropertyInfo != null)
				{
					return (TProperty)componentsPropertyInfo.GetValue(component);
				}
				return default(TProperty);
			}
		}

		/// <summary>
		/// Renders report document using specified rendering extension.
		/// </summary>
		/// <param name="extension">Rendering extension.</param>
		/// <param name="streamProvider">Provider of streams used during rendering.</param>
		/// <param name="settings">Rendering settings they are passed directly to the rendering extension.</param>
		public void Render(IRenderingExtension extension, StreamProvider streamProvider, NameValueCollection? settings)
		{
			// Only page (RDLX) documents can be rendered here. Section documents throw.
			switch (_viewerModel.Document)
			{
				case RdlxDocumentModel rdlxDoc:
					if (rdlxDoc.Document == null)
						throw new InvalidOperationException("No document is loaded");
					rdlxDoc.Document.Render(extension, streamProvider, settings ?? new NameValueCollection());
					break;
				case NullDocumentModel _:
					throw new InvalidOperationException("No document is loaded");
				default:
					throw new InvalidOperationException("Operation is not supported for section report");
			}
		}

		/// <summary>
		/// If not set, 0 or negative, 'Load' function or related 'ReportViewer' event
		/// fires after a complete loading only.
		/// If greater than 0, 'Load' function or related 'ReportViewer' event fires when
		/// at least <see cref="PreviewPages"/> pages is loaded.
		/// </summary>
		public int PreviewPages { get; set; }

		/// <summary>
		/// Gets or sets loaded document, for a code-based report only.
		/// </summary>
		public SectionDocument? Document
		{
			get
			{
				if (_viewerModel.Report is RdfDocumentReportBase rdfReport)
				{
					return rdfReport.Document;
				}
				// With nothing loaded, the getter loads an empty document as a side effect and
				// returns it. In any other case it returns null.
				if (_viewerModel.Document == DocumentModel.NullInstance)
				{
					var sectionDoc = new SectionDocument();
					LoadDocument(sectionDoc);
					return sectionDoc;
				}
				return null;
			}
			set
			{
				var document = value ?? (new SectionDocument());
				LoadDocument(document);
			}
		}

		/// <summary>
		/// Loads a document specified with an object that implements
		/// functions required for passing the loaded document as a stream.
		/// </summary>
		/// <param name="parameter">Document loader.</param>
		public void LoadDocument(IDocumentLoader parameter)
		{
			// Handlers are detached from the previous document before replacing it, so stale
			// documents do not push page counts into the viewer.
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
			// A value of zero or less means no limit. For example, PreviewPages = 5 loads up to 5
			// pages before the load is reported.
			var numberOfPagesToLoad = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
			var command = _viewerViewModel.Load;
			_viewerViewModel.NumberOfPagesToLoad = numberOfPagesToLoad;
			if (command.CanExecute(parameter))
			{
				command.Execute(parameter);
			}
			RefreshToolbar();
		}

		/// <summary>
		/// Loads the document into the viewer.
		/// </summary>
		public void LoadDocument(PageReport pageReport)
		{
			LoadDocument(pageReport.Document);
		}

		/// <summary>
		/// Loads the document into the viewer.
		/// </summary>
		public void LoadDocument(PageDocument pageDocument)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
			var command = _viewerViewModel.SetReport;
			var report = _context.CreateReport(DocumentFormat.Rdlx);
			((RdlReport)report).LoadFromReportRuntime(
				pageDocument,
				PreviewPages <= 0 ? int.MaxValue : PreviewPages,
				false);
			if (command.CanExecute(report))
			{
				command.Execute(report);
			}
			RefreshToolbar();
		}

		/// <summary>
		/// Faster loading for main report.
		/// </summary>
		public void LoadDocument(SectionReport report)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
			var command = _viewerViewModel.SetReport;
			var rpx = (RpxReport)_context.CreateReport(DocumentFormat.Rpx);
			// PreviewPages takes precedence, and the report's MaxPages is used only when
			// PreviewPages is not set. For example, PreviewPages = 0 and MaxPages = 20 gives 20;
			// both at 0 or less gives int.MaxValue. MaxPages above int.MaxValue wraps when cast.
			var numberOfPagesToLoad = PreviewPages <= 0 ? report.MaxPages <= 0 ? int.MaxValue : (int)report.MaxPages : PreviewPages;
			rpx.LoadFromReport(report, numberOfPagesToLoad, false);
			if (command.CanExecute(rpx))
			{
				command.Execute(rpx);
			}
			RefreshToolbar();
		}

		/// <summary>
		/// Faster loading for detail report.
		/// </summary>
		public void LoadDocument(SectionReport report, bool isolated, LocateCredentialsEventHandler? credentialsLocator)
		{
			if (!isolated)
			{
				// The handler is added to the caller's report and never removed, so repeated calls
				// stack up handlers.
				report.LocateCredentials += credentialsLocator;
				LoadDocument(report);
				return;
			}

			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
			var command = _viewerViewModel.SetReport;
			var external = new IsolatedRpxReport(_context.Context, _viewerModel);
			external.LocateCredentials += credentialsLocator;
			var numberOfPagesToLoad = PreviewPages <= 0 ? report.MaxPages <= 0 ? int.MaxValue : (int)report.MaxPages : PreviewPages;
			external.LoadFromReport(report, numberOfPagesToLoad, false);
			if (command.CanExecute(external))
			{
				command.Execute(external);
			}
			RefreshToolbar();
		}

		/// <summary>
		/// Runtime reporting approach via the viewer.
		/// </summary>
		public void LoadDocument(Type reportType, string binPath)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
			var command = _viewerViewModel.SetReport;
			var external = new CodeBasedReport(_context.Context, _viewerModel);
			var numberOfPagesToLoad = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
			external.Init(reportType, binPath, numberOfPagesToLoad);
			if (command.CanExecute(external))
			{
				command.Execute(external);
			}
			RefreshToolbar();
		}

		/// <summary>
		/// Loads into the viewer an object representation of a saved rendered document.
		/// Can be used to show an existing document in the viewer.
		/// Provides faster loading process than if the document was created from a stream.
		/// </summary>
		public void LoadDocument(SectionDocument document)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
			var command = _viewerViewModel.SetReport;
			var external = (RdfDocumentReport)_context.CreateReport(DocumentFormat.Rdf);
			var numberOfPagesToLoad = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
			external.LoadFromInstance(document, numberOfPagesToLoad);
			if (command.CanExecute(external))
			{
				command.Execute(external);
			}
			// Subscribed after SetReport so that CurrentSectionDocument already refers to this
			// document when events arrive.
			SubscribeToDocumentEventsOnce(document);
			RefreshToolbar();
		}

		private SectionDocument? CurrentSectionDocument => (_viewerModel.Report as RdfDocumentReport)?.Document;

		private void RefreshToolbar()
		{
			_refreshToolbar();
		}

		private void SubscribeToDocumentEventsOnce(SectionDocument? document)
		{
			if (document == null)
				return;
			// Removing before adding makes repeated calls leave exactly one handler of each kind.
			document.StateChanged -= OnSectionDocumentStateChanged;
			document.SearchResultChanged -= OnSearchResultChanged;
			document.Pages.Changed -= OnPagesChanged;
			document.StateChanged += OnSectionDocumentStateChanged;
			document.SearchResultChanged += OnSearchResultChanged;
			document.Pages.Changed += OnPagesChanged;
		}

		private void UnsubscribeFromDocumentEvents(SectionDocument? document)
		{
			if (document == null)
				return;
			document.StateChanged -= OnSectionDocumentStateChanged;
			document.SearchResultChanged -= OnSearchResultChanged;
			document.Pages.Changed -= OnPagesChanged;
		}

		/// <summary>
		/// Set the find text highlight in the viewer so that the caches of viewer and document are in sync.
		/// </summary>
		private void OnSearchResultChanged(object? sender, EventArgs eventArgs)
		{
			// False while the document selection is being cleared from the model-side handler,
			// which avoids re-entry.
			if (!_resetViewerSearchResult) return;

			_resetDocumentSearchResult = false;
			_viewerModel.Document.HighlightSearchResult = SearchResult.BeforeBegin;
			InvalidateCachesOnSearch();
			_resetDocumentSearchResult = true;
		}

		/// <summary>
		/// Loads available pages on the fly.
		/// </summary>
		private void OnPagesChanged(object? sender, EventArgs eventArgs)
		{
			var document = CurrentSectionDocument;
			if (document == null)
				return;
			// Document events may come from a worker thread, so model updates are marshalled
			// synchronously to the UI context.
			Send(_context.Context, () =>
			{
				var pageCount = document.Pages.Count;
				_viewerModel.Document.PageCount = pageCount;
				// _index carries the position reached so far, so only pages added since the last
				// call are measured.
				_maxPageSize = RdfDocumentReportBase.CalcMaxPageSize(document, pageCount, _maxPageSize, ref _index);
				// Some cache may have a valid data, it will be reset only after a full recalculation or changing the current document.
				_viewerModel.Document.MaxPageSize = _maxPageSize;
			});
		}

		/// <summary>
		/// Loads entire document at once, refresh a cache of cached pages.
		/// </summary>
		private void OnSectionDocumentStateChanged(object sender, StateChangedArgs e)
		{
			if (e.State == State.Finished)
			{
				Send(_context.Context, () =>
				{
					var finishedDocument = (SectionDocument)sender;
					// On finish the scan restarts from page 0 for a full recalculation, and the
					// document is then reloaded so the viewer shows the final page set.
					_index = 0;
					_maxPageSize = RdfDocumentReportBase.CalcMaxPageSize(finishedDocument, finishedDocument.Pages.Count, _maxPageSize, ref _index);
					_viewerModel.Document.MaxPageSize = _maxPageSize;
					LoadDocument(sender as SectionDocument);
				});
			}
			else
			{
				// While generation is still running, the total is set to a large placeholder
				// because the real page count is not known yet.
				Send(_context.Context, () => _viewerModel.Document = new RdfDocumentModel(sender as SectionDocument) { TotalPageCount = 1000000 });
			}
		}

		private static void Send(System.Threading.SynchronizationContext context, Action action)
		{
			context.Send(_ => { action(); }, null);
		}

		/// <summary>
		/// Refresh cache one time after a new document is loaded.
		/// </summary>
		private void ResetExternalRunVariables()
		{
			_index = 0;
			_maxPageSize = GrapeCity.Viewer.Common.Size.Empty;
		}

		/// <summary>
		/// Force redraw of page because the page might not have drawn after the cache was cleared.
		/// </summary>
		private void InvalidateCachesOnSearch()
		{
			// Only section documents that are fully generated are invalidated. Both panes and both
			// view modes are refreshed so none of them shows stale highlights.
			if (_viewerModel.Document is RdfDocumentModel != true) return;
			if (Document == null || Document.InProgress == true) return;

			_viewerViewModel.PrimaryReportPane.SinglePageViewModel.InvalidateCache();
			_viewerViewModel.PrimaryReportPane.MultiPageViewModel.InvalidateCache();
			_viewerViewModel.SecondaryReportPane.SinglePageViewModel.InvalidateCache();
			_viewerViewModel.SecondaryReportPane.MultiPageViewModel.InvalidateCache();
		}

		private sealed class FontResolverBridge : IFontResolver, IFontScope, IGlobalFontsProvider
		{
			private readonly IFontsFactory _fontsFactory;

			public FontResolverBridge(IFontsFactory fontsFactory)
			{
				_fontsFactory = fontsFactory;
			}

			Documents.Text.FontCollection IFontResolver.GetFonts(string familyName, bool isBold, bool isItalic)
			{
				// Size 10 is a fixed placeholder. Lookup depends only on the family name, weight
				// and style.
				return _fontsFactory.GetFonts(new Drawing.FontInfo(familyName, 10f,
					isItalic ? Drawing.FontStyle.Italic : Drawing.FontStyle.Normal,
					isBold ? Drawing.FontWeight.Bold : Drawing.FontWeight.Normal, Drawing.FontDecoration.None));
			}

			/// <summary>
			/// When the factory exposes no scope, the defaults are Forced fallback and EUDC
			/// enabled.
			/// </summary>
			Documents.Text.FontFallbackScope IFontScope.FontFallbackScope =>
				(_fontsFactory as IFontScope)?.FontFallbackScope ?? Documents.Text.FontFallbackScope.Forced;

			bool IFontScope.WithEudc => (_fontsFactory as IFontScope)?.WithEudc ?? true;

			Documents.Text.FontCollection IGlobalFontsProvider.GetFonts() =>
				(_fontsFactory as IGlobalFontsProvider)?.GetFonts();
		}
	}
}
