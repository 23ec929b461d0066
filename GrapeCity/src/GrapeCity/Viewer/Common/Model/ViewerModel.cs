/*
 * Holds the state a report viewer binds to: the current report and document, two report panes,
 * display colors, panel flags, an error list and a drill-through history. Drilling into a report
 * calls PushCurrentReport to stack the current report, document and page, and BackToParent pops
 * that entry, restores it and disposes what it replaced. Listeners registered in the constructor
 * and SubscribeToChanges keep IsDashboard, the derived PagesBackColor and the error list in step
 * with changes to Report, Document and the current page. Errors pile up through HandleError until
 * ClearErrors runs, which happens on every Document change and on each BackToParent.
 */
namespace GrapeCity.Viewer.Common.Model
{
	using GrapeCity.ActiveReports.Viewer.Common.Internal;
	using GrapeCity.Viewer.Common.Model.Annotations;
	using GrapeCity.Viewer.Common.Model.Interactivity;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Input;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering.Tools;

	public sealed class ViewerModel : ActiveModel, IDocumentConsumer, IErrorHandler
	{
		public ViewerModel()
		{
			// Null objects stand in for "no report" and "no document", so Report and Document are
			// never null; their setters throw on null to keep it that way.
			_report = ReportModelBase.NullReport;
			_document = DocumentModel.NullInstance;
			PrimaryPane = new ReportPaneModel(this);
			SecondaryPane = new ReportPaneModel(this);
			// Outside the design tool only: search-highlight navigation, PagesBackColor
			// notifications and clearing errors on document change are wired up here. The
			// dashboard listeners below are registered in either case.
			if (DesignToolState.NotInDesignTool)
			{
				SubscribeToChanges();
			};
			BackToParent = new DelegateCommand(
				() =>
				{
					ClearErrors();
					// Pop would throw on an empty stack; the CanExecute predicate below prevents
					// that by requiring at least one entry and a report that has finished or been
					// cancelled.
					var reportStruct = _drillHistory.Pop();

					// The outgoing report and document are captured first and disposed only after
					// the restored ones are assigned, so bindings never see a disposed object as
					// current.
					var oldReport = Report;
					var oldDocument = Document;

					Report = reportStruct.Report;
					Document = reportStruct.Document;

					// The page is restored only if one was saved and it still exists: a saved
					// index of 5 with a PageCount of 5 is skipped and the pane keeps its own page.
					if (reportStruct.PageIndex is int pageIndex)
					{
						if (pageIndex < reportStruct.Document.PageCount)
						{
							CurrentPane.CurrentPageIndex = reportStruct.PageIndex;
						}
					}

					// The document is disposed only if it implements IDisposable.
					oldReport.Dispose();
					(oldDocument as IDisposable)?.Dispose();
				},
				() => _drillHistory.Count > 0 && (Report.LoadState == LoadState.Completed || Report.LoadState == LoadState.Cancelled)
			);

			// Both a load-state change and a viewer-type change of the current report re-run
			// SetDashboardMode.
			this.Listen(m => m.Report, r => r.LoadState, SetDashboardMode);
			this.Listen(m => Report, r => r.ViewerType, SetDashboardMode);

			// A do-nothing command until the host assigns a real one.
			OnAction = new NullDelegateCommand();

			_historyApi = new HistoryApiAdapter(this);
			ActionHandler = HandlerExtensions.Null;
		}

		/// <summary>
		/// IsDashboard is recomputed on every call, but the limitation message is held back until
		/// loading has completed.
		/// </summary>
		private void SetDashboardMode()
		{
			if (Report == null)
			{
				return;
			}

			IsDashboard = Report is RdlReport rd && rd.ViewerType == ViewerType.Dashboard;

			if (Report.LoadState != LoadState.Completed)
			{
				return;
			}

			SetDashboardLimitationMessage();
		}

		/// <summary>
		/// Each call made while the report is a dashboard adds another Info entry to the error
		/// list.
		/// </summary>
		private void SetDashboardLimitationMessage()
		{
			if (!IsDashboard)
			{
				return;
			}

			// Going through HandleError also hides the wait message and raises the Errors
			// notification.
			HandleError(new ErrorInfo(
				ErrorInfo.Level.Info,
				GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.RdlDashboardModeLimitationsHeader,
				string.Format(GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.RdlDashboardModeLimitationsDatails, Environment.NewLine)
			));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public IActionHandler ActionHandler { get; private set; }

		internal void ClearDrillHistory()
		{
			_drillHistory.Clear();
		}

		/// <summary>
		/// Cancels the current report and every report on the drill-through stack whose Cancel
		/// command can currently execute.
		/// </summary>
		public void CancelRender()
		{
			if (Report.Cancel.CanExecute(null))
			{
				Report.Cancel.Execute(null);
			}

			foreach (var drillReport in _drillHistory)
			{
				if (drillReport.Report.Cancel.CanExecute(null))
				{
					drillReport.Report.Cancel.Execute(null);
				}
			}
		}

		/// <summary>
		/// The new handler is chained onto those added before; the chain starts from
		/// HandlerExtensions.Null.
		/// </summary>
		public void AddActionHandler(IActionHandler handler)
		{
			ActionHandler = ActionHandler.Chain(handler);
		}

		private void SubscribeToChanges()
		{
			// When a valid search hit is highlighted, the current pane jumps to its page; the
			// scroll target is set only for page-based documents.
			this.Listen(m => m.Document, d => d.HighlightSearchResult, () =>
			{
				var highlight = Document.HighlightSearchResult;
				if (highlight.IsValid)
				{
					CurrentPane.CurrentPageIndex = highlight.PageIndex;
					if (Document is IPageDocument)
					{
						CurrentPane.ScrollArea = highlight.ItemArea;
					}
				}
			});

			// PagesBackColor is derived, so a change of page or report has to announce it by name.
			this.Listen(m => m.CurrentPane, r => r.CurrentPageIndex, () => RaisePropertyChanged("PagesBackColor"));
			this.Listen(m => m.Report, () => RaisePropertyChanged("PagesBackColor"));
			// Replacing the document discards errors raised for the previous one.
			this.Listen(m => m.Document, ClearErrors);
		}

		public ReportModelBase Report
		{
			get { return _report; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				this.SetProperty(() => Report, ref _report, value);
			}
		}

		/// <summary>
		/// Unlike the other properties, this raises PropertyChanged on every set, with no
		/// SetProperty involved.
		/// </summary>
		public bool ShowWaitMessage
		{
			get { return _showWaitMessage; }
			set
			{
				_showWaitMessage = value;
				this.RaisePropertyChanged(() => ShowWaitMessage);
			}
		}

		public bool AutoBackgroundColor
		{
			get { return _autoBackgroundColor; }
			set
			{
				// AutoBackgroundColor takes part in choosing PagesBackColorSource, so changing it
				// also notifies PagesBackColor.
				this.SetProperty(ref _autoBackgroundColor, value, _ => RaisePropertyChanged("PagesBackColor"));
			}
		}

		public DocumentModel Document
		{
			get { return _document; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				// Annotations is read through Document, so a new document also announces
				// Annotations.
				this.SetProperty(() => Document, ref _document, value, model =>
				{
					this.RaisePropertyChanged(() => Annotations);
				});
			}
		}

		public AnnotationBook Annotations => Document.AnnotationsDocument.Annotations;

		public Color PaperColor
		{
			get
			{
				return _paperColor;
			}

			set
			{
				this.SetProperty(() => PaperColor, ref _paperColor, value);
			}
		}

		/// <summary>
		/// Returns a section's own background only for a dashboard RdlReport with an index inside
		/// ReportSections; e.g. index 2 with 2 sections falls back to white. The body's
		/// BackgroundColor string is converted to a color, and transparent or empty results also
		/// fall back to white.
		/// </summary>
		internal System.Drawing.Color GetSectionPaperColor(int index)
		{
			if (Report is RdlReport reportDefinition &&
				reportDefinition.ReportSections != null &&
				reportDefinition.ReportSections.Count > 0 &&
				index >= 0 && index < reportDefinition.ReportSections.Count &&
				IsDashboard)
			{
				var color = ((string)reportDefinition.ReportSections[index].Body.Style.BackgroundColor).ToColor();

				if (color == System.Drawing.Color.Transparent || color.IsEmpty)
				{
					return _whiteColor.ToSystem();
				}

				return color;
			}
			return _whiteColor.ToSystem();
		}

		public Color GrayedAreaColor
		{
			get
			{
				return _grayedAreaColor;
			}

			set
			{
				this.SetProperty(() => GrayedAreaColor, ref _grayedAreaColor, value);
			}
		}

		public Color SearchResultForeColor
		{
			get
			{
				return _searchResultForeColor;
			}

			set
			{
				this.SetProperty(() => SearchResultForeColor, ref _searchResultForeColor, value);
			}
		}

		public Color SearchResultBackColor
		{
			get
			{
				return _searchResultBackColor;
			}

			set
			{
				this.SetProperty(() => SearchResultBackColor, ref _searchResultBackColor, value);
			}
		}

		/// <summary>
		/// Priority: the report supplies the color when auto background is on and the report is a
		/// dashboard; otherwise the viewer color wins once PagesBackColor has been assigned;
		/// otherwise the system gray is used.
		/// </summary>
		private ColorSource PagesBackColorSource
		{
			get
			{
				if (AutoBackgroundColor && IsDashboard)
				{
					return ColorSource.Report;
				}

				return _isPagesBackColorSet ? ColorSource.Viewer : ColorSource.System;
			}
		}

		public Color PagesBackColor
		{
			get
			{
				switch (PagesBackColorSource)
				{
					case ColorSource.Viewer:
						return _pagesBackColor;
					case ColorSource.Report:
						// Reads the body background of the current pane's page; an unindexed pane
						// or a non-interactive document falls back to gray.
						if (Document is InteractiveDocumentModel pageDocument && CurrentPane.CurrentPageIndex is int pageIndex)
						{
							return ((PageAdapter)pageDocument.GetPage(pageIndex)).BodyBgColor;
						}
						return _grayColor;
					default:
						return _grayColor;
				}
			}

			set
			{
				// Set before SetProperty and never cleared, so even assigning the value already
				// held makes the viewer color take priority from then on.
				_isPagesBackColorSet = true;
				this.SetProperty(() => PagesBackColor, ref _pagesBackColor, value);
			}
		}

		public Color HyperlinkForeColor
		{
			get
			{
				return _hyperlinkForeColor;
			}

			set
			{
				this.SetProperty(() => HyperlinkForeColor, ref _hyperlinkForeColor, value);
			}
		}

		public Color HyperlinkBackColor
		{
			get
			{
				return _hyperlinkBackColor;
			}

			set
			{
				this.SetProperty(() => HyperlinkBackColor, ref _hyperlinkBackColor, value);
			}
		}

		public bool HyperlinkUnderline
		{
			get
			{
				return _hyperlinkUnderline;
			}

			set
			{
				this.SetProperty(() => HyperlinkUnderline, ref _hyperlinkUnderline, value);
			}
		}

		public bool UseHyperlinkSettings
		{
			get
			{
				return _useHyperlinkSettings;
			}

			set
			{
				this.SetProperty(() => UseHyperlinkSettings, ref _useHyperlinkSettings, value);
			}
		}

		public PrintingSettings PrintingSettings
		{
			get { return _printingSettings; }

			set
			{
				this.SetProperty(() => PrintingSettings, ref _printingSettings, value);
			}
		}

		public bool RepositionPage
		{
			get { return _repositionPage; }
			set { this.SetProperty(() => RepositionPage, ref _repositionPage, value); }
		}

		public bool ScrollbarEnabled
		{
			get { return _scrollBarsEnabled; }
			set { this.SetProperty(() => ScrollbarEnabled, ref _scrollBarsEnabled, value); }
		}

		public Margin Margin
		{
			get { return _margin; }
			set
			{
				this.SetProperty(() => Margin, ref _margin, value);
			}
		}

		public bool IsSidebarVisible
		{
			get { return _sidebarVisible; }
			set
			{
				this.SetProperty(() => IsSidebarVisible, ref _sidebarVisible, value);
			}
		}

		public bool IsTocVisible
		{
			get { return _tocVisible; }
			set
			{
				this.SetProperty(() => IsTocVisible, ref _tocVisible, value);
			}
		}

		public bool IsTocEnabled
		{
			get { return _tocEnabled; }
			set
			{
				this.SetProperty(() => IsTocEnabled, ref _tocEnabled, value);
			}
		}

		public bool IsSearchPanelVisible
		{
			get { return _searchVisible; }
			set
			{
				this.SetProperty(() => IsSearchPanelVisible, ref _searchVisible, value);
			}
		}

		public bool IsSearchPanelEnabled
		{
			get { return _searchEnabled; }
			set
			{
				this.SetProperty(() => IsSearchPanelEnabled, ref _searchEnabled, value);
			}
		}

		public bool IsParamsPanelVisible
		{
			get { return _paramsPanelVisible; }
			set
			{
				this.SetProperty(() => IsParamsPanelVisible, ref _paramsPanelVisible, value);
			}
		}

		public bool IsParamsPanelEnabled
		{
			get { return _paramsPanelEnabled; }
			set
			{
				this.SetProperty(() => IsParamsPanelEnabled, ref _paramsPanelEnabled, value);
			}
		}

		public bool IsThumbnailPanelVisible
		{
			get { return _thumbnailPanelVisible; }
			set
			{
				this.SetProperty(() => IsThumbnailPanelVisible, ref _thumbnailPanelVisible, value);
			}
		}

		public bool IsThumbnailPanelEnabled
		{
			get { return _thumbnailPanelEnabled; }
			set
			{
				this.SetProperty(() => IsThumbnailPanelEnabled, ref _thumbnailPanelEnabled, value);
			}
		}

		public SidebarTabs ActiveSidebarPane
		{
			get { return _activeSidebarPane; }
			set
			{
				this.SetProperty(() => ActiveSidebarPane, ref _activeSidebarPane, value);
			}
		}

		public ReportPaneModel CurrentPane
		{
			// Derived from IsPrimaryPaneSelected, whose setter therefore raises CurrentPane as
			// well.
			get { return IsPrimaryPaneSelected ? PrimaryPane : SecondaryPane; }
		}
		public ReportPaneModel PrimaryPane { get; private set; }
		public ReportPaneModel SecondaryPane { get; private set; }

		public bool IsPrimaryPaneSelected
		{
			get { return _isPrimaryPaneSelected; }
			set
			{
				this.SetProperty(() => IsPrimaryPaneSelected, ref _isPrimaryPaneSelected, value, b =>
				{
					this.RaisePropertyChanged(() => CurrentPane);
				});
			}
		}

		public double ThumbZoomValue
		{
			get
			{
				return _thumbnailsZoomValue;
			}
			set
			{
				this.SetProperty(() => ThumbZoomValue, ref _thumbnailsZoomValue, value);
			}
		}

		public bool IsFindDialogVisible
		{
			get { return _isFindDialogVisible; }
			set
			{
				this.SetProperty(() => IsFindDialogVisible, ref _isFindDialogVisible, value);
			}
		}

		public AnnotationKind AnnotationKind
		{
			get { return _currentAnnotationKind; }
			set
			{
				this.SetProperty(() => AnnotationKind, ref _currentAnnotationKind, value);
			}
		}

		public bool AnnotationDropDownVisible
		{
			get { return _annotationDropDownVisible; }
			set
			{
				this.SetProperty(() => AnnotationDropDownVisible, ref _annotationDropDownVisible, value);
			}
		}

		public bool MouseModeButtonsVisible
		{
			get { return _mouseModeButtonsVisible; }
			set
			{
				this.SetProperty(() => MouseModeButtonsVisible, ref _mouseModeButtonsVisible, value);
			}
		}

		public TouchModeButtonVisibility TouchModeButtonVisibility
		{
			get { return _touchModeButtonVisibility; }
			set
			{
				this.SetProperty(() => TouchModeButtonVisibility, ref _touchModeButtonVisibility, value);
			}
		}

		public TouchMode TouchMode
		{
			get { return _touchMode; }
			set
			{
				this.SetProperty(() => TouchMode, ref _touchMode, value);
			}
		}

		public UITheme UITheme
		{
			get { return _UITheme; }
			set
			{
				this.SetProperty(() => UITheme, ref _UITheme, value);
			}
		}

		/// <summary>
		/// Gets or sets value specifying if Visual Studio is able to provide web application and WebSite
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Func<bool> IsRunningInsideVisualStudio { get; set; }

		/// <summary>
		/// Gets or sets value specifying if the Multitenant FlatEUD web application is currently running 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsRunningInsideFlatEUD { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the Viewer is WPF.
		/// </summary>
		public bool IsWpf { get; set; }

		/// <summary>
		/// Call before replacing Report and Document during drill-through; the entry keeps the
		/// current pane's page index so BackToParent can return to it.
		/// </summary>
		public void PushCurrentReport()
		{
			_drillHistory.Push(new DrillEntry
			{
				Report = Report,
				Document = Document,
				PageIndex = CurrentPane.CurrentPageIndex,
			});

			// BackToParent's availability depends on the stack size, so its CanExecute must be
			// re-evaluated after each push.
			BackToParent.RaiseCanExecuteChanged();
		}

		public IDelegateCommand BackToParent { get; private set; }

		public ICommand OnAction { get; set; }

		/// <summary>
		/// Does nothing unless the report accepts parameters; each parameter is applied by name
		/// with all its values.
		/// </summary>
		public void SetParameters(IEnumerable<IParameter> reportParameters)
		{
			if (Report is IParameterizedReport pr)
			{
				reportParameters.ForEach(p =>
				{
					pr.SetParameter(p.Name, p.Values);
				});
			}
		}

		public void HandleError(Exception exception)
		{
			// A null exception is ignored and adds no error.
			if (exception == null)
			{
				return;
			}
			HandleError(new ErrorInfo(exception));
		}

		/// <summary>
		/// Every error is appended, duplicates included, and the wait message is hidden so the
		/// error can be seen.
		/// </summary>
		public void HandleError(ErrorInfo error)
		{
			ShowWaitMessage = false;
			_errors.Add(error);

			this.RaisePropertyChanged(() => Errors);
		}

		public void ClearErrors()
		{
			_errors.Clear();
			this.RaisePropertyChanged(() => Errors);
		}

		/// <summary>
		/// A read-only view over the live list, not a snapshot.
		/// </summary>
		public IList<ErrorInfo> Errors => _errors.AsReadOnly();

		public IHistoryApi History => _historyApi;

		/// <summary>
		/// Lets callers announce Document when its contents changed but the instance itself was not
		/// replaced.
		/// </summary>
		public void RaiseDocumentChanged()
		{
			this.RaisePropertyChanged(() => Document);
		}

		public bool IsDashboard
		{
			get { return _isDashboard; }
			set
			{
				this.SetProperty(() => IsDashboard, ref _isDashboard, value);
			}
		}

		/// <summary>
		/// Gray at alpha 128; the default grayed-area color and the fallback page background.
		/// </summary>
		private static Color _grayColor { get; } = Color.FromArgb(128, Color.Gray);

		private static Color _whiteColor { get; } = Color.White;

		private DocumentModel _document;
		private Color _pagesBackColor;
		private bool _isDashboard;
		private bool _autoBackgroundColor;
		private bool _isPagesBackColorSet;
		private bool _repositionPage;
		private bool _sidebarVisible;
		private bool _isFindDialogVisible;
		private ReportModelBase _report;
		private AnnotationKind _currentAnnotationKind;
		private bool _annotationDropDownVisible;
		private bool _showWaitMessage;
		private Color _paperColor = _whiteColor;
		private Color _grayedAreaColor = _grayColor;
		private Color _searchResultForeColor = Color.FromArgb(128, Color.DarkBlue);
		private Color _searchResultBackColor = Color.FromArgb(128, Color.Blue);
		private Color _hyperlinkForeColor = Color.Blue;
		private Color _hyperlinkBackColor = Color.Transparent;
		private bool _hyperlinkUnderline = true;
		private bool _useHyperlinkSettings = true;
		private PrintingSettings _printingSettings = PrintingSettings.ShowPrintDialog | PrintingSettings.ShowPrintProgressDialog | PrintingSettings.UsePrintingThread;
		private Margin _margin = new Margin(10, 10, 10, 10);
		private bool _tocVisible = true;
		private bool _tocEnabled = true;
		private bool _searchVisible = true;
		private bool _searchEnabled = true;
		private bool _thumbnailPanelVisible = true;
		private bool _thumbnailPanelEnabled = true;
		private bool _paramsPanelVisible = true;
		private bool _paramsPanelEnabled = true;
		private bool _isPrimaryPaneSelected = true;
		private bool _scrollBarsEnabled = true;
		private double _thumbnailsZoomValue = 0.1;
		private SidebarTabs _activeSidebarPane = SidebarTabs.Thumbs;
		/// <summary>
		/// Last pushed entry is restored first, so nested drill-throughs unwind one level per
		/// BackToParent.
		/// </summary>
		private readonly Stack<DrillEntry> _drillHistory = new Stack<DrillEntry>();
		private bool _mouseModeButtonsVisible = true;
		private TouchModeButtonVisibility _touchModeButtonVisibility = TouchModeButtonVisibility.Auto;
		private TouchMode _touchMode = TouchMode.False;
		private UITheme _UITheme = UITheme.Modern;

		private readonly List<ErrorInfo> _errors = new List<ErrorInfo>();

		private readonly IHistoryApi _historyApi;

		private struct DrillEntry
		{
			public ReportModelBase Report { get; set; }
			public DocumentModel Document { get; set; }
			/// <summary>
			/// Nullable because the pane may have no current page when the entry is pushed.
			/// </summary>
			public int? PageIndex { get; set; }
		}

		private enum ColorSource
		{
			System,
			Viewer,
			Report,
		}
	}
}
