/*
 * Wraps a PageDocument for a viewer. A document is attached through a constructor, a file or
 * stream load, or LoadFromReportRuntime. SetupReport then fills the rendering settings, builds the
 * prompted-parameter view models, sets the report culture and forwards data-source events. Running
 * the report (LoadImpl) renders that document on a thread-pool task through a
 * GraphicsRenderingExtension. Page counts, document readiness, errors and completion are posted
 * back through the SynchronizationContext to the IDocumentConsumer. SetupExecutionContext must
 * have supplied both before a run, and a run reads _document, which SetupReport assigns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Printing;
using static GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Size = GrapeCity.Viewer.Common.Size;
using PaperSize = GrapeCity.Viewer.Common.Model.PageSetup.PaperSize;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using PageSettings = GrapeCity.Viewer.Common.Model.PageSettings;

	public sealed class RdlReport : ReportModelBase, IParameterizedReport, ILoadableFromFileAndStream, IDataSourceEvents
	{
		/// <summary>
		/// UI context used to marshal every consumer and model update off the rendering thread.
		/// </summary>
		private SynchronizationContext _context;
		private IDocumentConsumer _consumer;
		/// <summary>
		/// Replaced on each run; cancelled by CancelLoad, by Dispose, or by the page handler once
		/// the page limit is reached.
		/// </summary>
		private CancellationTokenSource _cancelTokenSource;

		private PageDocument _document;
		/// <summary>
		/// True only when this instance owns _document; Dispose then disposes it once and clears
		/// the flag.
		/// </summary>
		private bool _doDocumentDisposing;

		/// <summary>
		/// Read-only view models for prompted, non-hidden parameters; _parametersDefaultValues
		/// holds their starting values in the same order so Refresh can restore them by index.
		/// </summary>
		private IList<IReportParameter> _parametersReadonly;

		private IList<object> _parametersDefaultValues;
		/// <summary>
		/// Shared by every InteractiveDocumentModel this report creates, so click history survives
		/// re-runs.
		/// </summary>
		private readonly List<ActionKey> _clickHistory = new List<ActionKey>();
		/// <summary>
		/// The latest rendering task; a new run first waits for it if it has not finished.
		/// </summary>
		private Task _renderingTask;
		private readonly DisposablesCollection _disposablesCollection;


		public RdlReport(SynchronizationContext context, IDocumentConsumer consumer)
			: this(context, consumer, null)
		{
		}

		/// <summary>
		/// Caller-supplied entries are copied in the constructor; SetupReport only adds defaults
		/// for missing keys, while Pagination is rewritten on setup and on every run.
		/// </summary>
		private readonly NameValueCollection _renderingSettings = new NameValueCollection();

		public RdlReport(SynchronizationContext context, IDocumentConsumer consumer, NameValueCollection renderingSettings)
		{
			SetupExecutionContext(context, consumer);

			if (renderingSettings != null)
			{
				if (renderingSettings.Count > 0)
				{
					_renderingSettings.Add(renderingSettings);
				}
			}

			_disposablesCollection = new DisposablesCollection();
		}

		/// <summary>
		/// This path sets no context or consumer, so SetupExecutionContext must be called before
		/// running or LoadImpl throws.
		/// </summary>
		public RdlReport(PageDocument pageDocument, bool doDocumentDisposing)
		{
			if (pageDocument == null)
				throw new ArgumentNullException(nameof(pageDocument));

			_disposablesCollection = new DisposablesCollection();
			SetupReport(pageDocument, doDocumentDisposing);
		}

		public override void Load(IDocumentLoader loader)
		{
			loader.Load(this);
		}

		public override void SetupExecutionContext(SynchronizationContext context, IDocumentConsumer consumer)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			if (consumer == null)
				throw new ArgumentNullException(nameof(consumer));

			_context = context;
			_consumer = consumer;
		}

		protected override IDelegateCommand CreateExecuteCommand()
		{
			// Run is enabled only while refresh is allowed, every parameter is valid and no load
			// is already in progress.
			return new DelegateCommand<RunOptions>(LoadImpl, options =>
				!DisableRefreshCancel && AllParametersValid && LoadState != LoadState.InProgress);
		}

		public IList<IReportParameter> Parameters => _parametersReadonly;

		/// <summary>
		/// Restores each parameter to the value it had when SetupReport built the list, pairing
		/// entries by position.
		/// </summary>
		public void Refresh()
		{
			var i = 0;
			_parametersReadonly.ForEach(p => p.Value = _parametersDefaultValues[i++]);
		}

		protected override void CancelLoad()
		{
			base.CancelLoad();
			_cancelTokenSource.Cancel();
		}

		private Size GetReportPageSize(GraphicsRenderingExtension renderer, int pageIndex)
		{
			var pageSize = renderer.GetPage(pageIndex).Size;

			// Divides by 1440 to turn twips into inches, e.g. a 12240 × 15840 page becomes 8.5 ×
			// 11.
			return new Size(pageSize.Width, pageSize.Height) * (1d / 1440);
		}

		private Size GetReportMaxPageSize(GraphicsRenderingExtension renderer)
		{
			double maxWidth = 0;
			double maxHeight = 0;

			// Width and height maxima are taken independently, so 8.5 × 11 and 11 × 8.5 pages give
			// 11 × 11; with no rendered pages the result is 0 × 0.
			for (var i = 0; i < renderer.RenderedPagesCount; ++i)
			{
				var pageSize = renderer.GetPage(i).Size;
				if (pageSize.Width > maxWidth)
					maxWidth = pageSize.Width;
				if (pageSize.Height > maxHeight)
					maxHeight = pageSize.Height;
			}

			return new Size(maxWidth, maxHeight) * (1d / 1440);
		}

		private void LoadImpl(RunOptions options)
		{
			if (_context == null)
				throw new InvalidOperationException("SynchronizationContext is not initialized!");
			if (_consumer == null)
				throw new InvalidOperationException("DocumentConsumer is not initialized!");

			// Blocks until an unfinished earlier render ends; if it faulted, the exception is
			// swallowed and that task is disposed.
			if (_renderingTask != null && _renderingTask.Status != TaskStatus.RanToCompletion &&
				_renderingTask.Status != TaskStatus.Canceled)
			{
				try
				{
					_renderingTask.Wait();
				}
				catch (Exception)
				{
					_renderingTask.Dispose();
				}

			}

			// Send is synchronous, so the wait message is shown before rendering is set up.
			_context.Send(_ => { _consumer.ShowWaitMessage = true; }, null);

			// Re-applied each run because GalleyMode can change after SetupReport.
			SetPaginationSettings(_renderingSettings, GalleyMode);

			options = options ?? RunOptions.CreateDefault();

			// Renderer errors arrive on the rendering thread and are posted to the UI context;
			// NumberOfPages is handed to the renderer too.
			var renderer = new GraphicsRenderingExtension(
				e =>
				{
					_context.Post(_ =>
					{
						HandleError(_consumer, e);
					}
						, null);
				}, NumberOfPages);

			// TotalPageCount starts at MaxTotalPageCount and is replaced by the real rendered
			// count when the run finishes.
			var model = new InteractiveDocumentModel(_document, renderer, _clickHistory)
			{
				TotalPageCount = MaxTotalPageCount
			};

			void EnableInteractive()
			{
				if (!InteractiveOff)
					model.SetInteractiveOn();
			}

			// Interactivity is enabled both through LoadCompleted and in the finished callback;
			// this handler is removed when the run finishes.
			void OnLoadCompleted(object sender, EventArgs args) => EnableInteractive();

			LoadCompleted += OnLoadCompleted;
			var documentReadyCalled = false;

			_cancelTokenSource = new CancellationTokenSource();

			// Runs on the rendering thread for every produced page; setting e.Cancel stops further
			// pages.
			renderer.PageReady += (s, e) =>
			{
				var args = new CancelEventArgs();
				options.OnPageReady(s, args);
				if (args.Cancel)
				{
					e.Cancel = true;
					return;
				}

				var page = e.CurrentPage;

				// Stops after the last requested page, e.g. NumberOfPages 3 stops once page index
				// 2 is ready; cancelling the token makes later callbacks return early.
				e.Cancel = page == NumberOfPages - 1;
				if (e.Cancel)
				{
					this._cancelTokenSource.Cancel();
				}

				if (page < 0)
					return;

				if (_cancelTokenSource.Token.IsCancellationRequested)
				{
					// After cancellation only the wait message is cleared; the page count is no
					// longer updated.
					_context.Post(_ => { _consumer.ShowWaitMessage = false; }, null);
					return;
				}

				_context.Post(st => model.PageCount = page + 1, null);

				// The document is handed to the consumer at most once per run, from the first page
				// that qualifies.
				if (documentReadyCalled)
					return;

				var size = GetReportPageSize(renderer, page);
				// When the model has a paper height, pages with a zero width or height are skipped
				// until one with a real size arrives.
				if (model.PaperSize.Height != 0 && (size.Width == 0 || size.Height == 0))
					return;

				documentReadyCalled = true;

				_context.Post(_ =>
				{
					_consumer.Document = model;
					_consumer.ShowWaitMessage = false;
				}, null);
			};

			LoadState = LoadState.InProgress;
			// Both bookmark actions leave an empty root node rather than null when there is no
			// layout tree or no bookmarks.
			ExtractBookmarksAction = () =>
			{
				if (renderer.LayoutTree == null)
				{
					model.Bookmarks = new GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode(string.Empty);
				}
				else
				{
					var node = renderer.BookmarkService.ExtractTocBookmarks();
					model.Bookmarks = node ?? new GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode(string.Empty);
				}
			};
			ClearBookmarksAction = () =>
			{
				model.Bookmarks = new GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode(string.Empty);
			};

			// Posted to the UI context. It finalises counts and the maximum page size, fills
			// bookmarks and hands the model over if no page did so. It then sets the final
			// LoadState and unsubscribes OnLoadCompleted so handlers do not pile up across runs.
			Action<bool> finished = cancelled =>
			{
				EnableInteractive();

				_context.Post(_ =>
				{
					model.PageCount = model.TotalPageCount = renderer.RenderedPagesCount;

					model.MaxPageSize = GetReportMaxPageSize(renderer);

					if (ExtractBookmarksAction != null)
						ExtractBookmarksAction();

					if (!documentReadyCalled)
						_consumer.Document = model;

					if (options.LoadCompleteCallback != null)
						options.LoadCompleteCallback();

					if (cancelled)
						_consumer.ShowWaitMessage = false;
					LoadState = cancelled ? LoadState.Cancelled : LoadState.Completed;

					LoadCompleted -= OnLoadCompleted;
				}, null);
			};

			// Created cold with the token; if the token is cancelled before the task starts, it
			// ends Canceled and finished(true) runs.
			_renderingTask = new Task(() =>
			{
				if (options.LoadStartedCallback != null)
				{
					options.LoadStartedCallback(model, _renderingSettings);
				}
				_document.Render(renderer, null, _renderingSettings, options.ForceDataRefresh, false, _cancelTokenSource.Token);
			}, _cancelTokenSource.Token);

			_renderingTask.ContinueWith(t => finished(false), TaskContinuationOptions.OnlyOnRanToCompletion);
			_renderingTask.ContinueWith(t => finished(true), TaskContinuationOptions.OnlyOnCanceled);
			_renderingTask.ContinueWith(t =>
			{
				// if OperationCanceledException, all right, no error, it is just canceled rendering pages.
				if (t.Exception.InnerException is System.OperationCanceledException)
					return;

				_context.Post(_ =>
				{
					HandleError(_consumer, (t.Exception.InnerException ?? t.Exception));
				}
					, null);
			}, TaskContinuationOptions.OnlyOnFaulted);

			// Runs the task body on a pool thread so LoadImpl returns at once while rendering
			// proceeds.
			Task.Run(_renderingTask.RunSynchronously);
		}

		public override bool AllowGalleyMode
		{
			get
			{
				// Without a document this counts as fixed-page and disallows galley mode, whereas
				// IsFplReport() below reports false in that case.
				var isFpl = _document != null && _document.PageReport != null ? IsFplReport(_document.PageReport.Report) : true;
				return !isFpl;
			}
		}

		public override bool AllowBackToParent => true;

		public bool IsFplReport()
		{
			var isFpl = _document != null && _document.PageReport != null ? IsFplReport(_document.PageReport.Report) : false;
			return isFpl;
		}

		/// <summary>
		/// A report is fixed-page when its body holds exactly one item and that item is a
		/// FixedPage. A top-level Body takes precedence over the body of a single report section.
		/// </summary>
		private static bool IsFplReport(Report report)
		{
			ReportItemCollection reportBodyItems = null;
			if (report?.ReportSections.Count == 1)
			{
				reportBodyItems = report.ReportSections[0].Body?.ReportItems;
			}

			if (report?.Body != null)
			{
				reportBodyItems = report.Body.ReportItems;
			}

			return reportBodyItems?.Count == 1 && reportBodyItems[0] is FixedPage;
		}

		public override void Dispose()
		{
			// Cancels any running render before releasing event subscriptions and owned reports.
			if (_cancelTokenSource != null)
				_cancelTokenSource.Cancel();

			_disposablesCollection.Dispose();
			if (_doDocumentDisposing)
			{
				_document.Dispose();
				_doDocumentDisposing = false;
			}

			ClearBookmarksAction = null;
			ExtractBookmarksAction = null;
			_parametersReadonly = null;

			base.Dispose();
		}

		internal PageDocument Document => _document;
		/// <summary>
		/// Falls back to an empty collection when no report is loaded.
		/// </summary>
		public ReportSectionsCollection ReportSections => (Document?.PageReport?.Report?.ReportSections) ?? new ReportSectionsCollection();


		private void SetupReport(PageDocument rr, bool doDocumentDisposing)
		{
			_document = rr;
			_doDocumentDisposing = doDocumentDisposing;
			ViewerType = _document?.PageReport?.Report?.ViewerType ?? ViewerType.Report;
			var defaultSettings = GetSettings();
			// Defaults fill only absent keys, so caller-supplied Target or Interactivity values
			// win.
			foreach (var key in defaultSettings.AllKeys)
			{
				if (_renderingSettings[key] == null)
					_renderingSettings.Set(key, defaultSettings[key]);
			}
			SetPaginationSettings(_renderingSettings, GalleyMode);
			_disposablesCollection.Add(WireDatasourceEvents(_document));

			// Parameter validity refreshes Run's enabled state. A GalleyMode change re-runs the
			// report when AutoRun is set and Run can execute.
			_disposablesCollection.Add(
				this.Listen(m => m.AllParametersValid, () => Run.RaiseCanExecuteChanged()),
				this.Listen(m => m.GalleyMode, () =>
				{
					if (AutoRun)
					{
						if (Run.CanExecute(null))
						{
							Run.Execute(null);
						}
					}
				}));

			// Only parameters that prompt the user and are not hidden are exposed.
			var pp = _document.Parameters.Where(p => p.PromptUser && !p.Hidden).ToList();
			_parametersReadonly = pp.Select(p => (IReportParameter)new ReportParameterViewModel(p)).ToList().AsReadOnly();
			_parametersDefaultValues = new List<object>();
			_parametersReadonly.ForEach(p => _parametersDefaultValues.Add(p.Value));

			// Changes to Value, Values or SelectAll on any parameter recompute dependent
			// properties across the whole list.
			_disposablesCollection.Add(_parametersReadonly.Cast<ReportParameterViewModel>().Select(p => p.Listen(pv => pv.Value, () => p.UpdateDependentProperties(_parametersReadonly))).ToArray());
			_disposablesCollection.Add(_parametersReadonly.Cast<ReportParameterViewModel>().Select(p => p.Listen(pv => pv.Values, () => p.UpdateDependentProperties(_parametersReadonly))).ToArray());
			_disposablesCollection.Add(_parametersReadonly.Cast<ReportParameterViewModel>().Select(p => p.Listen(pv => pv.SelectAll, () => p.UpdateDependentProperties(_parametersReadonly))).ToArray());

			ReportCulture = ExctractReportCulture(_document.PageReport.Report.Language);

			OnParametersUpdate();
		}

		private IDisposable WireDatasourceEvents(PageDocument rr)
		{
			rr.LocateDataSource += OnLocateDataSource;
			rr.LocateCredentials += OnLocateCredentials;
			return DisposablesCollection.From(() =>
			{
				rr.LocateDataSource -= OnLocateDataSource;
				rr.LocateCredentials -= OnLocateCredentials;
			});
		}

		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs args)
		{
			LocateCredentialsEventHandler handler = LocateCredentials;
			handler?.Invoke(sender, args);
		}

		private void OnLocateDataSource(object sender, LocateDataSourceEventArgs args)
		{
			LocateDataSourceEventHandler handler = LocateDataSource;
			handler?.Invoke(sender, args);
		}

		public event LocateDataSourceEventHandler LocateDataSource;

		public event LocateCredentialsEventHandler LocateCredentials;

		/// <summary>
		/// Returns null for a missing, empty or unrecognised language. A neutral culture such as
		/// "fr" is widened to a specific one such as "fr-FR".
		/// </summary>
		private static CultureInfo ExctractReportCulture(ExpressionInfo languageExpression)
		{
			if (languageExpression == null)
				return null;

			string localeString = EvaluateExpressionAsString(languageExpression);
			CultureInfo culture = null;
			if (!string.IsNullOrEmpty(localeString))
			{
				try
				{
					culture = new CultureInfo(localeString);
				}
				catch (ArgumentException)
				{
				}
			}
			if (culture != null && culture.IsNeutralCulture)
				culture = CultureInfo.CreateSpecificCulture(culture.Name);
			return culture;
		}

		private static string EvaluateExpressionAsString(ExpressionInfo expression)
		{
			if (IsEmptyExpression(expression))
				return string.Empty;
			// Constant expressions yield their literal text; others yield their ToString form.
			return expression.IsConstant ? expression.Expression : expression.ToString();
		}

		private static bool IsEmptyExpression(ExpressionInfo expression)
		{
			// Null, the empty string and the quoted empty literal "" all count as empty.
			if (expression != null && expression != ExpressionInfo.FromString(string.Empty))
				return expression == ExpressionInfo.FromString(@"""""");
			return true;
		}

		void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
		{
			// The extension match is case-insensitive: .json and .bson load a saved snapshot, and
			// anything else is read as a report definition.
			switch (f.Extension.ToLowerInvariant())
			{
				case ".json":
				case ".bson":
					var d = PageDocument.LoadSnapshot(f);
					var p = d.PageReport;
					_disposablesCollection.Add(p);
					SetupReport(d, true);
					break;
				default:
					var pp = new PageReport();

					pp.Load(f);
					_disposablesCollection.Add(pp);
					SetupReport(new PageDocument(pp), true);
					break;
			}
		}

		void ILoadableFromFileAndStream.LoadFromStream(Stream s)
		{
			var pp = new PageReport(new StreamReader(s));
			_disposablesCollection.Add(pp);
			SetupReport(new PageDocument(pp), true);
		}

		void ILoadableFromFileAndStream.LoadFromStream(Stream s, Uri baseUri)
		{
			var pp = new PageReport();
			// BaseUri lets the report resolve resources referenced by relative paths from the
			// stream.
			pp.ResourceLocator.BaseUri = baseUri;

			var reader = new StreamReader(s);

			pp.Load(reader);
			_disposablesCollection.Add(pp);
			SetupReport(new PageDocument(pp), true);
		}

		public void LoadFromReportRuntime(PageDocument pageDocument, int pagesToLoad, bool interactiveOff)
		{
			// At least one page must be requested; the caller keeps ownership of the document, so
			// Dispose will not dispose it.
			if (pagesToLoad <= 0)
				throw new ArgumentOutOfRangeException(nameof(pagesToLoad));

			NumberOfPages = pagesToLoad;
			InteractiveOff = interactiveOff;

			SetupReport(pageDocument, false);
		}

		public void UpdateRenderingSettings(NameValueCollection settings)
		{
			// Existing keys are overwritten, but Pagination is rewritten from GalleyMode on the
			// next run anyway.
			foreach (var key in settings.AllKeys)
			{
				_renderingSettings.Set(key, settings[key]);
			}
		}

		private PageSettings _settings;

		/// <summary>
		/// Built on first access and cached, so it reflects the document present at that moment.
		/// </summary>
		public override GrapeCity.Viewer.Common.Model.PageSettings PageSettings => _settings ?? (_settings = CreatePageSettingsFromReport(_document));

		private PageSettings CreatePageSettingsFromReport(PageDocument document)
		{
			var orientation = PrinterSettings.GetFirstPageLandscapeState(_document.PageReport.Report);

			PaperSize paperSize = CalculatePaperSize(document, out bool defaultPaperSize);

			var pageSettings = new PageSettings(orientation ? Orientation.Landscape : Orientation.Portrait, paperSize, defaultPaperSize);

			return pageSettings;
		}

		private static PaperSize CalculatePaperSize(PageDocument document, out bool defaultPaperSize)
		{
			(PaperSizes pageKind, Length width, Length height) = PrinterSettings.GetPaperSize(document.PageReport.Report);

			// The printer size is in hundredths of an inch, and a match within 0.025 inch uses the
			// printer's paper name. For example, an 8.5 in report width matches a printer width of
			// 850.
			if (ApproxEqualsInInches(width.ToInches(), document.Printer.PaperSize.Width / 100f) && ApproxEqualsInInches(height.ToInches(), document.Printer.PaperSize.Height / 100f))
			{
				defaultPaperSize = true;
				return new PaperSize(document.Printer.PaperSize.PaperName,
					document.Printer.PaperSize.Kind == PaperKind.Custom,
					PaperSizeUnit.US, new Size(width.ToInches(), height.ToInches()));
			}

			defaultPaperSize = false;
			// A positive paper kind names the size; otherwise the custom name is used, and the
			// custom flag is set when the kind is Default.
			return new PaperSize(
				pageKind > 0 ? pageKind.ToString() : PaperSize.CustomPaperName,
				pageKind == PaperSizes.Default,
				PaperSizeUnit.US, new Size(width.ToInches(), height.ToInches()));
		}
		private static bool ApproxEqualsInInches(double a, double b) => Math.Abs(a - b) <= 0.025f;

		internal static void SetPaginationSettings(NameValueCollection settings, bool isGalleyMode)
		{
			// Galley mode renders one continuous page, so pagination is switched off.
			var paginationValue = isGalleyMode ? "false" : "true";
			settings["Pagination"] = paginationValue;
		}

		private static NameValueCollection GetSettings()
		{
			return new NameValueCollection
			{
				["Target"] = "Screen",
				["Interactivity"] = "true",
			};
		}
	}
}
