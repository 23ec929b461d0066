using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Export.Rdf;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Drawing.Core;
using System.IO.Compression;
using GrapeCity.ActiveReports.Chart.Designer;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Provides access to <see cref="GrapeCity.ActiveReports.SectionReport"/>.
	/// </summary>
	public class ViewerApi : IDisposable
	{
		private readonly ViewerModel _viewerModel;
		private readonly ViewerViewModel _viewerViewModel;
		private readonly IApplicationContext _context;
		private readonly Action _refreshToolbar;
		private int _index;
		private Size _maxPageSize;
		private bool _resetViewerSearchResult = true;
		private bool _resetDocumentSearchResult = true;

		/// <summary>
		/// Initializes new instance of the <see cref="ViewerApi"/>.
		/// </summary>
		/// <param name="viewerModel"><see cref="ViewerModel"/> it accesses.</param>
		/// <param name="viewerViewModel"><see cref="ViewerViewModel"/> it accesses.</param>
		/// <param name="context">Provides access to object of the current application context for the Viewer.</param>
		public ViewerApi(ViewerModel viewerModel, ViewerViewModel viewerViewModel, IApplicationContext context, Action refreshToolbar)
		{
			_viewerModel = viewerModel;
			_viewerViewModel = viewerViewModel;
			_context = context;
			_refreshToolbar = refreshToolbar;

			_viewerModel.Listen(x => x.Report, ResetExternalRunVariables);
			// A new document or a new viewer highlight clears the text found by a search inside
			// the SectionDocument. It is skipped when no document is loaded or when the change
			// came from OnSearchResultChanged.
			_viewerModel.Listen(x => x.Document, x => x.HighlightSearchResult, () =>
			{
				if (_viewerModel.Document == DocumentModel.NullInstance)
				{
					return;
				}
				if (!_resetDocumentSearchResult)
				{
					return;
				}
				if (Document == null)
				{
					return;
				}
				// Clearing the find selection raises the document's SearchResultChanged event.
				// This flag makes OnSearchResultChanged skip that echo, so the viewer's highlight
				// is not reset a second time in a loop.
				_resetViewerSearchResult = false;
				Document.ClearFindTextSelection();
				InvalidateCachesOnSearch();
				_resetViewerSearchResult = true;
			});
			_viewerModel.Listen(x => x.Document, ApplyHyperlinkSettings);
			_viewerModel.Listen(x => x.UseHyperlinkSettings, ApplyHyperlinkSettings);
			_viewerModel.Listen(x => x.HyperlinkBackColor, ApplyHyperlinkSettings);
			_viewerModel.Listen(x => x.HyperlinkForeColor, ApplyHyperlinkSettings);
			_viewerModel.Listen(x => x.HyperlinkUnderline, ApplyHyperlinkSettings);
		}

		public void Dispose()
		{
			// Only handlers attached to the current RDF document are removed. The model listeners
			// from the constructor are left in place.
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);
		}

		/// <summary>
		/// Executes the specified action once report load state becomes either completed or cancelled.
		/// </summary>
		/// <param name="report">Report to listen to.</param>
		/// <param name="loadCompletedAction">Action to execute.</param>
		public static void OnLoadCompleted(ReportModelBase report, Action loadCompletedAction)
		{
			// The observer removes itself after the first Completed or Cancelled state. runOnce
			// guards against a further notification that arrives before the disposal takes effect.
			var unsubscribe = new DisposablesCollection();
			bool runOnce = false;
			unsubscribe.Add(report.Observe(r => r.LoadState, null, state =>
			{
				if (!runOnce)
				{
					if (report.LoadState == LoadState.Completed ||
						report.LoadState == LoadState.Cancelled)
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
			var docModel = _viewerModel.Document as SectionDocumentModel;
			if (docModel == null)
			{
				return;
			}

			GrapeCity.ActiveReports.Document.Section.UserPreferences preferences = docModel.Document.UserPreferences;
			if (_viewerModel.UseHyperlinkSettings)
			{
				preferences.HyperLinkBackColor = _viewerModel.HyperlinkBackColor.ToSystem();
				preferences.HyperLinkForeColor = _viewerModel.HyperlinkForeColor.ToSystem();
				preferences.HyperLinkUnderline = _viewerModel.HyperlinkUnderline;
			}
			else
			{
				// With hyperlink settings off, fixed defaults are written back, so earlier custom
				// colors do not stay in the document.
				preferences.HyperLinkBackColor = System.Drawing.Color.Transparent;
				preferences.HyperLinkForeColor = System.Drawing.Color.Black;
				preferences.HyperLinkUnderline = false;
			}
			preferences.UseHyperLinkSettings = _viewerModel.UseHyperlinkSettings;
		}

		/// <summary>
		/// Determines whether report can be exported.
		/// </summary>
		public bool CanExport
		{
			get
			{
				{
					var document = _viewerModel.Document as SectionDocumentModel;
					if (document != null)
					{
						// A section document can be exported only once generation has finished. A
						// page document needs at least one page.
						return !document.Document.InProgress;
					}
				}
				{
					var pageDocument = _viewerModel.Document as InteractiveDocumentModel;
					if (pageDocument != null)
					{
						return pageDocument.PageCount > 0;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Export document to a file at the path specified by filename.
		/// </summary>
		/// <param name="filter">Contains several parameters of export operaion.</param>
		/// <param name="file">The file to export the generated report to.</param>
		/// <param name="pageRange">The page ranges to export to the file.</param>
		public void Export(IDocumentExport filter, FileInfo file, string pageRange)
		{
			{
				var document = _viewerModel.Document as SectionDocumentModel;
				if (document != null)
				{
					if (document.Document == null)
					{
						throw new InvalidOperationException("No document is loaded");
					}
					filter.Export(document.Document, file.FullName, pageRange);
					return;
				}
			}
			{
				var pageDocument = _viewerModel.Document as InteractiveDocumentModel;
				if (pageDocument != null)
				{
					if (pageDocument.Document == null)
					{
						throw new InvalidOperationException("No document is loaded");
					}

					// Page documents are converted to a temporary SectionDocument, which is
					// disposed once the export finishes. A null page range is passed on as an
					// empty string.
					using (var sectionDocument = ExportPageReport(pageDocument.Document, filter))
						filter.Export(sectionDocument, file.FullName, pageRange ?? string.Empty);
				}
			}
		}

		/// <summary>
		/// Export document to a <see cref="Stream"/>.
		/// </summary>
		/// <param name="filter">Contains several parameters of export operaion.</param>
		/// <param name="stream">The <see cref="Stream"/> to export the generated report to.</param>
		/// <param name="pageRange">The page ranges to export to the stream.</param>
		public void Export(IDocumentExport filter, Stream stream, string pageRange)
		{
			{
				var document = _viewerModel.Document as SectionDocumentModel;
				if (document != null)
				{
					if (document.Document == null)
					{
						throw new InvalidOperationException("No document is loaded");
					}
					filter.Export(document.Document, stream, pageRange);
					return;
				}
			}
			{
				var pageDocument = _viewerModel.Document as InteractiveDocumentModel;
				if (pageDocument != null)
				{
					if (pageDocument.Document == null)
					{
						throw new InvalidOperationException("No document is loaded");
					}

					using (var sectionDocument = ExportPageReport(pageDocument.Document, filter))
						filter.Export(sectionDocument, stream, pageRange ?? string.Empty);
				}
			}
		}

		/// <summary>
		/// Renders a page document to RDF in memory and loads the result as a SectionDocument, so
		/// section-document export filters can process it. The caller owns the returned document
		/// and must dispose it.
		/// </summary>
		private static SectionDocument ExportPageReport(PageDocument pageDocument, IDocumentExport filter)
		{
			// The RDF renderer is loaded by name through reflection. A partial-name load is tried
			// first, and the full assembly name is the fallback. GetType is called with
			// throwOnError set, so a missing type throws instead of returning null.
			var renderResult = (IRenderingExtension)Activator.CreateInstance(
				(Assembly.LoadWithPartialName("SOLDENIX.ActiveReports.Export.Rdf") ?? Assembly.Load(AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf")))
				.GetType("GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension", true, true));

			var sectionDocument = new SectionDocument();
			var ioProvider = new MemoryStreamProvider();
			pageDocument.Render(renderResult, ioProvider, GetRdfRenderSettings(filter));
			using (Stream stream = ioProvider.GetPrimaryStream().OpenStream())
				sectionDocument.Load(stream);

			// An explicit FontResolver on the report wins. Otherwise the font factory from a
			// non-default configuration is used. If neither applies, the document keeps its own
			// resolver.
			if (pageDocument.PageReport.FontResolver != null)
				sectionDocument.FontResolver = pageDocument.PageReport.FontResolver;
			else if (pageDocument.PageReport.ConfigurationProvider != null &&
				!(pageDocument.PageReport.ConfigurationProvider is GrapeCity.ActiveReports.Configuration.DefaultConfigurationProvider))
			{
				// Apply font factory settings from configuration
				var config = new GrapeCity.ActiveReports.Configuration.ReportingConfiguration(pageDocument.PageReport.ConfigurationProvider);
				if (config.FontFactory != null)
				{
					var fontFactory = GlobalFonts.CreateConfigFactory(config.FontFactory);
					if (fontFactory != null)
						sectionDocument.FontResolver = new FontsFactoryResolver(fontFactory);
				}
			}

			return sectionDocument;
		}

		private static NameValueCollection GetRdfRenderSettings(IDocumentExport filter)
		{
			return new NameValueCollection
			{
				["Pagination"] = GetPropertyValue<IDocumentExport, bool>(filter, "Pagination").ToString(),
				["ExcelBorders"] = (filter.GetType().Name == "XlsExport").ToString()
			};
		}

		private static TProperty GetPropertyValue<TSource, TProperty>(object component, string name)
		{
			if (component == null)
			{
				return default;
			}
			var property = component.GetType().GetProperty(name);
			if (property != null)
			{
				// The cast throws if the property exists but its value is not of type TProperty.
				return (TProperty) property.GetValue(component);
			}
			return default;
		}

		/// <summary>
		/// Renders the document using the specified rendering extension.
		/// </summary>
		/// <param name="extension"><see cref="IRenderingExtension"/>, used to render the document.</param>
		/// <param name="streamProvider">Provides access to all streams accessed by the <see cref="IRenderingExtension"/>.</param>
		/// <param name="settings">Provides environmental settings for the rendering process. The set of settings depends on the renderer implementation.</param>
		public void Render(IRenderingExtension extension, StreamProvider streamProvider, NameValueCollection settings)
		{
			switch (_viewerModel.Document)
			{
				case InteractiveDocumentModel pageDocument:
				{
					{
						if (pageDocument.Document == null)
						{
							throw new InvalidOperationException("No document is loaded");
						}
						// Null settings are replaced by an empty collection before rendering.
						pageDocument.Document.Render(extension, streamProvider, settings ?? new NameValueCollection());
					}
					break;
				}
				case NullDocumentModel _:
					throw new InvalidOperationException("No document is loaded");
				default:
					throw new InvalidOperationException("Operation is not supported for section report");
			}
		}

		/// <summary>
		/// Gets or sets the number of pages to generate by load method <see cref="LoadDocument(SectionReport)"/> and <see cref="LoadDocument(SectionReport, bool, GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventHandler)"/>
		/// </summary>
		public int PreviewPages { get; set; }

		/// <summary>
		/// Gets access to a <see cref="SectionDocument"/> that holds rendered report information.
		/// </summary>
		/// <remarks>
		/// Use this property to create your own implementation of print from custom toolbar item.
		/// </remarks>
		public SectionDocument Document
		{
			get
			{
				// For an RDF-backed report this returns the live document. When some other
				// document kind is loaded it returns null. Only when nothing is loaded does the
				// getter create an empty SectionDocument and load it, so reading this property can
				// change the viewer's state.
				if (_viewerModel.Report is RdfDocumentReportBase report)
				{
					return report.Document;
				}
				if (_viewerModel.Document != DocumentModel.NullInstance)
				{
					return null;
				}
				var documentAdapter = new SectionDocument();
				LoadDocument(documentAdapter);
				return documentAdapter;
			}

			set
			{
				// A null value loads an empty SectionDocument, which clears the viewer rather than
				// throwing.
				var document = value ?? new SectionDocument();
				LoadDocument(document);
			}
		}

		/// <summary>
		/// Loads document using IDocumentLoader.
		/// </summary>
		/// <param name="parameter">A stream containing report data or path to the file.</param>
		public void LoadDocument(IDocumentLoader parameter)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);

			// A PreviewPages value of zero or below means no page limit, so int.MaxValue is used.
			int maxPages = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
			IDelegateCommand load = _viewerViewModel.Load;
			_viewerViewModel.NumberOfPagesToLoad = maxPages;
			if (load.CanExecute(parameter))
			{
				load.Execute(parameter);
			}

			RefreshToolbar();
		}

		/// <summary>
		/// Loads the specified <see cref="PageReport"/>.
		/// </summary>
		/// <param name="pageReport">RDF report</param>
		public void LoadDocument(PageReport pageReport)
		{
			LoadDocument(pageReport.Document);
		}

		/// <summary>
		/// Loads the specified <see cref="PageDocument"/>.
		/// </summary>
		/// <param name="pageDocument">The document to load</param>
		public void LoadDocument(PageDocument pageDocument)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);

			IDelegateCommand setReport = _viewerViewModel.SetReport;
			ReportModelBase report = _context.CreateReport(DocumentFormat.Rdlx);
			((RdlReport)(object)report).LoadFromReportRuntime(pageDocument, PreviewPages <= 0 ? int.MaxValue : PreviewPages, false);
			if (setReport.CanExecute(report))
			{
				setReport.Execute(report);
			}

			RefreshToolbar();
		}

		/// <summary>
		/// Starts generating the specified <see cref="SectionReport"/>.
		/// </summary>
		/// <param name="report"><see cref="SectionReport"/> to generate and display it's document.</param>
		public void LoadDocument(SectionReport report)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);

			IDelegateCommand setReport = _viewerViewModel.SetReport;
			ReportModelBase m = _context.CreateReport(DocumentFormat.Rpx);
			// PreviewPages takes precedence when it is positive. Otherwise the report's own
			// MaxPages is used, with zero or below meaning no limit. For example, PreviewPages=0
			// and MaxPages=5 gives 5; PreviewPages=3 gives 3.
			var maxPages = PreviewPages <= 0 ? report.MaxPages <= 0 ? int.MaxValue : (int)report.MaxPages : PreviewPages;
			((RpxReport)(object)m).LoadFromReport(report, maxPages, false);
			if (setReport.CanExecute(m))
			{
				setReport.Execute(m);
			}

			RefreshToolbar();
		}

		/// <summary>
		/// Starts generating the specified <see cref="SectionReport"/>.
		/// </summary>
		/// <param name="report"><see cref="SectionReport"/> to generate and display it's document.</param>
		/// <param name="isolated">Indicates whether the report should be isolated in an application domain to be prevented from accessing file system and network.</param>
		/// <param name="credentialsLocator">The reference to the delegate that will be subscribed to the new report object.</param>
		public void LoadDocument(SectionReport report, bool isolated, LocateCredentialsEventHandler credentialsLocator)
		{
			// Without isolation the credentials handler is attached to the caller's report and the
			// normal load path is used. With isolation the handler goes on the IsolatedRpxReport
			// wrapper instead.
			if (!isolated)
			{
				report.LocateCredentials += credentialsLocator;
				LoadDocument(report);
				return;
			}
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);

			IDelegateCommand setReport = _viewerViewModel.SetReport;
			var isolatedReport = new IsolatedRpxReport(_context.Context, _viewerModel);
			isolatedReport.LocateCredentials += credentialsLocator;
			var maxPages = PreviewPages <= 0 ? report.MaxPages <= 0 ? int.MaxValue : (int)report.MaxPages : PreviewPages;
			isolatedReport.LoadFromReport(report, maxPages, false);
			if (setReport.CanExecute(isolatedReport))
			{
				setReport.Execute(isolatedReport);
			}

			RefreshToolbar();
		}

		/// <summary>
		/// Loads the report of the specified type.
		/// </summary>
		/// <param name="reportType">Type of the report to load.</param>
		/// <param name="binPath"> Path to the binaries the report depends on.</param>
		public void LoadDocument(Type reportType, string binPath)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);

			IDelegateCommand setReport = _viewerViewModel.SetReport;
			var report = new CodeBasedReport(_context.Context, _viewerModel);
			var maxPages = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
			report.Init(reportType, binPath, maxPages);
			if (setReport.CanExecute(report))
			{
				setReport.Execute(report);
			}

			RefreshToolbar();
		}

		/// <summary>
		/// Display the specified <see cref="SectionDocument"/>.
		/// </summary>
		/// <param name="document"><see cref="SectionDocument"/> to display.</param>
		public void LoadDocument(SectionDocument document)
		{
			UnsubscribeFromDocumentEvents(CurrentSectionDocument);

			IDelegateCommand setReport = _viewerViewModel.SetReport;
			var report = (RdfDocumentReport)_context.CreateReport(DocumentFormat.Rdf);
			var maxPages = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
			report.LoadFromInstance(document, maxPages);
			if (setReport.CanExecute(report))
			{
				setReport.Execute(report);
			}
			SubscribeToDocumentEventsOnce(document);

			RefreshToolbar();
		}

		private SectionDocument CurrentSectionDocument
		{
			get
			{
				if (_viewerModel.Report is RdfDocumentReport report)
				{
					return report.Document;
				}
				return null;
			}
		}

		private void RefreshToolbar()
		{
			_refreshToolbar();
		}

		private void SubscribeToDocumentEventsOnce(SectionDocument document)
		{
			if (document == null)
			{
				return;
			}
			// Removing the handlers before adding them means a second call for the same document
			// still leaves exactly one subscription of each handler.
			document.StateChanged -= OnSectionDocumentStateChanged;
			document.SearchResultChanged -= OnSearchResultChanged;
			document.Pages.Changed -= OnPagesChanged;

			document.StateChanged += OnSectionDocumentStateChanged;
			document.SearchResultChanged += OnSearchResultChanged;
			document.Pages.Changed += OnPagesChanged;
		}

		private void UnsubscribeFromDocumentEvents(SectionDocument document)
		{
			if (document == null)
			{
				return;
			}
			document.StateChanged -= OnSectionDocumentStateChanged;
			document.SearchResultChanged -= OnSearchResultChanged;
			document.Pages.Changed -= OnPagesChanged;
		}

		void OnSearchResultChanged(object sender, EventArgs eventArgs)
		{
			if (!_resetViewerSearchResult)
			{
				return;
			}
			// Setting HighlightSearchResult triggers the Document/HighlightSearchResult listener
			// from the constructor. This flag stops that listener from clearing the document's
			// find selection in return. The two flags together keep either side from bouncing the
			// change back.
			_resetDocumentSearchResult = false;
			_viewerModel.Document.HighlightSearchResult = SearchResult.BeforeBegin;
			InvalidateCachesOnSearch();
			_resetDocumentSearchResult = true;
		}

		void OnPagesChanged(object sender, EventArgs eventArgs)
		{
			var document = CurrentSectionDocument;
			if (document == null)
			{
				return;
			}
			// Document events may arrive on a worker thread. Send runs the update synchronously on
			// the viewer's SynchronizationContext, so the model is only changed from that context.
			Send(_context.Context, () =>
			{
				var pageCount = document.Pages.Count;
				_viewerModel.Document.PageCount = pageCount;
				// The scan is incremental. _index and _maxPageSize carry over between
				// Pages.Changed calls, so only pages added since the last call are measured.
				// ResetExternalRunVariables sets both back when the report changes.
				_maxPageSize = RdfDocumentReportBase.CalcMaxPageSize(document, pageCount, _maxPageSize, ref _index);
				_viewerModel.Document.MaxPageSize = _maxPageSize;
			});
		}
		
		void OnSectionDocumentStateChanged(object sender, StateChangedArgs e)
		{
			if (e.State == State.Finished)
			{
				Send(_context.Context, () =>
				{
					var document = (SectionDocument) sender;
					// The page-size scan restarts at index 0 once the document is finished, so
					// every page is measured again. Otherwise the partial results gathered from
					// OnPagesChanged would be carried over.
					_index = 0;
					_maxPageSize = RdfDocumentReportBase.CalcMaxPageSize(document, document.Pages.Count, _maxPageSize, ref _index);
					_viewerModel.Document.MaxPageSize = _maxPageSize;
					// Reloading the finished document goes through LoadDocument(SectionDocument).
					// That unsubscribes from the current document, sets the final report model,
					// re-subscribes once and refreshes the toolbar.
					LoadDocument(sender as SectionDocument);
				});
			}
			else
			{
				Send(_context.Context, () =>
				{
					// Until the document reaches State.Finished, the model gets a fresh
					// SectionDocumentModel with a placeholder total of 1000000 pages, because the
					// real count is not yet known. Each non-finished state change replaces the
					// model again.
					_viewerModel.Document = new SectionDocumentModel(sender as SectionDocument) {TotalPageCount = 1000000};
				});
			}
		}

		private static void Send(SynchronizationContext context, Action action)
		{
			context.Send(_ => { action(); }, null);
		}

		private void ResetExternalRunVariables()
		{
			_index = 0;
			_maxPageSize = Size.Empty;
		}

		private void InvalidateCachesOnSearch()
		{
			// Caches are only invalidated for a finished section document. While generation is in
			// progress this is skipped.
			if (!(_viewerModel.Document is SectionDocumentModel) || Document == null || Document.InProgress)
			{
				return;
			}
			_viewerViewModel.PrimaryReportPane.SinglePageViewModel.InvalidateCache();
			_viewerViewModel.PrimaryReportPane.MultiPageViewModel.InvalidateCache();
			_viewerViewModel.SecondaryReportPane.SinglePageViewModel.InvalidateCache();
			_viewerViewModel.SecondaryReportPane.MultiPageViewModel.InvalidateCache();
		}

		private sealed class FontsFactoryResolver : IFontResolver, IFontScope, IGlobalFontsProvider
		{
			private readonly IFontsFactory _fontsFactory;

			public FontsFactoryResolver(IFontsFactory fontsFactory)
			{
				_fontsFactory = fontsFactory;
			}

			GrapeCity.Documents.Text.FontCollection IFontResolver.GetFonts(string familyName, bool isBold, bool isItalic)
			{
				return _fontsFactory.GetFonts(new GrapeCity.ActiveReports.Drawing.FontInfo(
					familyName,
					10f, // doesn't actually matter here, used to ensure FontInfo validity
					isItalic ? GrapeCity.ActiveReports.Drawing.FontStyle.Italic : GrapeCity.ActiveReports.Drawing.FontStyle.Normal,
					isBold ? GrapeCity.ActiveReports.Drawing.FontWeight.Bold : GrapeCity.ActiveReports.Drawing.FontWeight.Normal));
			}

			/// <summary>
			/// When the wrapped factory does not provide font scope, the fallback is Local and EUDC
			/// is enabled.
			/// </summary>
			GrapeCity.Documents.Text.FontFallbackScope IFontScope.FontFallbackScope => (_fontsFactory as IFontScope)?.FontFallbackScope ?? GrapeCity.Documents.Text.FontFallbackScope.Local;

			bool IFontScope.WithEudc => (_fontsFactory as IFontScope)?.WithEudc ?? true;

			GrapeCity.Documents.Text.FontCollection IGlobalFontsProvider.GetFonts()
			{
				return (_fontsFactory as IGlobalFontsProvider)?.GetFonts();
			}
		}
	}
}
