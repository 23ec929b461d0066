/*
 * Holds the viewer's state: the displayed report and its rendered document, two report panes,
 * panel visibility and enabled flags, colors, printing settings, an error list and a drill-through
 * history. Most properties store through SetProperty, and some setters also raise change
 * notifications for dependent properties such as PagesBackColor, Annotations and CurrentPane. The
 * constructor subscribes to changes so that a new report, load state or viewer type re-evaluates
 * dashboard mode, a highlighted search result moves the current pane, and a new document clears
 * errors. PushCurrentReport saves the current report, document and page before a drilled report is
 * shown, and BackToParent restores the latest saved state and disposes what it replaces.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.Model.Interactivity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Linq.Expressions;
using DesignToolDetector = GrapeCity.Viewer.Common.DesignModeDetector;
using HistoryApi = GrapeCity.ActiveReports.Viewer.Common.Internal.ViewerHistoryApi;
using DocumentPage = GrapeCity.ActiveReports.Viewer.Common.Internal.PageAdapter;

namespace GrapeCity.Viewer.Common.Model
{
	/// <summary>
	/// Also serves as the document consumer and error handler, collecting errors into the Errors
	/// list.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ViewerModel : ActiveModel, IDocumentConsumer, IErrorHandler
	{
		#region Private fields

		#region Default values

		/// <summary>
		/// Half-transparent gray (alpha 128) is the default grayed area color and the
		/// PagesBackColor fallback; white is the default paper color and the GetSectionPaperColor
		/// fallback.
		/// </summary>
		private static Color _grayColor = Color.FromArgb(128, Color.Gray);
		private static Color _whiteColor = Color.White;

		#endregion

		private DocumentModel _document;
		private Color _paperColor = _whiteColor;
		private Color _grayedAreaColor = _grayColor;
		private Color _searchResultForeColor = Color.FromArgb(128, Color.DarkBlue);
		private Color _searchResultBackColor = Color.FromArgb(128, Color.Blue);
		private Color _hyperlinkForeColor = Color.Blue;
		private Color _hyperlinkBackColor = Color.Transparent;
		private bool _hyperlinkUnderline = true;
		private bool _useHyperlinkSettings = true;
		private PrintingSettings _printingSettings =
			  PrintingSettings.ShowPrintDialog | PrintingSettings.ShowPrintProgressDialog
			  | PrintingSettings.UsePrintingThread;
		private Color _pagesBackColor;
		private bool _isDashboard;

		/// <summary>
		/// Saved parent states for drill-through, most recent on top; PushCurrentReport adds,
		/// BackToParent removes, ClearDrillHistory empties without disposing.
		/// </summary>
		private readonly Stack<ReportDrillInfo> _drillHistory = new Stack<ReportDrillInfo>();

		private bool _autoBackgroundColor;
		/// <summary>
		/// Turns true on the first PagesBackColor assignment and is not reset here, moving
		/// PagesBackColorSource from System to Viewer.
		/// </summary>
		private bool _isPagesBackColorSet;
		private bool _repositionPage;
		private Margin _margin = new Margin(10f, 10f, 10f, 10f);
		private bool _sidebarVisible;
		private bool _tocVisible = true;
		private bool _tocEnabled = true;
		private bool _searchVisible = true;
		private bool _searchEnabled = true;
		private bool _thumbnailPanelVisible = true;
		private bool _thumbnailPanelEnabled = true;
		private bool _paramsPanelVisible = true;
		private bool _paramsPanelEnabled = true;
		private bool _interactivityPanelVisible;
		private bool _interactivityPanelEnabled;
		private bool _isPrimaryPaneSelected = true;
		private bool _scrollBarsEnabled = true;
		private bool _isFindDialogVisible;
		private bool _autoExecuteWithDefaultParams = true;
		private double _thumbnailsZoomValue = 0.1;
		private SidebarTabs _activeSidebarPane = SidebarTabs.Thumbs;
		/// <summary>
		/// Report starts as the NullReport sentinel and its setter rejects null, so Report is not
		/// null after construction.
		/// </summary>
		private ReportModelBase _report = ReportModelBase.NullReport;
		private AnnotationKind _currentAnnotationKind;
		private bool _annotationDropDownVisible;
		private bool _mouseModeButtonsVisible = true;
		private TouchModeButtonVisibility _touchModeButtonVisibility = TouchModeButtonVisibility.Auto;
		private TouchMode _touchMode = TouchMode.False;
		private UITheme _UITheme = UITheme.Modern;
		private readonly List<ErrorInfo> _errors = new List<ErrorInfo>();
		private bool _showWaitMessage;
		/// <summary>
		/// Created in the constructor around this model and exposed through History.
		/// </summary>
		private readonly IHistoryApi _historyApi;

		#endregion

		/// <summary>
		/// ビューアの状態を格納するモデルクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ViewerModel()
		{
			_report = ReportModelBase.NullReport;
			_document = DocumentModel.NullInstance;
			// Both panes are created up front; CurrentPane picks one of them by
			// IsPrimaryPaneSelected.
			PrimaryPane = new ReportPaneModel(this);
			SecondaryPane = new ReportPaneModel(this);

			// In a design tool the search, page color and error-clearing subscriptions are
			// skipped; the dashboard listeners below are still registered.
			if (DesignToolDetector.NotInDesignTool)
			{
				SubscribeToChanges();
			}

			// Clears errors, pops the latest saved state, restores its Report and then its
			// Document, and disposes the report and document that were on screen only after the
			// restored pair is in place. It can execute only while history is non-empty and the
			// current report's load state is Completed or Cancelled, so going back is blocked
			// while a report is still loading.
			BackToParent = new DelegateCommand(() =>
			{
				ClearErrors();
				var prev = _drillHistory.Pop();
				var prevReport = Report;
				var prevDoc = Document;
				Report = prev.Report;
				Document = prev.Document;
				// A saved page is restored only if it exists in the restored document: saved index
				// 5 with a 3-page document leaves the pane's page unchanged, and a null index is
				// skipped too.
				if ((prev.PageIndex != null) && (prev.PageIndex < prev.Document.PageCount))
				{
					CurrentPane.CurrentPageIndex = prev.PageIndex;
				}
				prevReport.Dispose();
				if (prevDoc is IDisposable disposable)
					disposable.Dispose();
			}, () => (_drillHistory.Count > 0) &&
					((Report.LoadState == LoadState.Completed) ||
					 (Report.LoadState == LoadState.Cancelled)));

			// Replacing the report or a change in its LoadState re-evaluates dashboard mode.
			this.Listen(m => m.Report, (ReportModelBase r) => r.LoadState, () =>
			{
				SetDashboardMode();
			});

			// A change in the report's ViewerType re-evaluates dashboard mode as well.
			this.Listen(m => Report, (ReportModelBase r) => r.ViewerType, () =>
			{
				SetDashboardMode();
			});

			// Starts as a NullDelegateCommand until a host assigns another command.
			OnAction = new NullDelegateCommand();

			_historyApi = new HistoryApi(this);

			// Starts as HandlerExtensions.Null; AddActionHandler chains further handlers onto it.
			ActionHandler = HandlerExtensions.Null;
		}

		#region Initializer

		/// <summary>
		/// The static constructor runs before the first instance is built, so the embedded
		/// resources are injected before any Resources string, such as the dashboard messages, is
		/// read.
		/// </summary>
		static ViewerModel()
		{
			ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources));
		}

		#endregion

		/// <summary>
		/// IsDashboard is updated whatever the load state, true only for an RdlReport whose
		/// ViewerType is Dashboard. The limitation message is added only once the report has
		/// completed loading, and each such call adds one more info entry.
		/// </summary>
		private void SetDashboardMode()
		{
			if (Report == null)
			{ return; }

			RdlReport report = Report as RdlReport;
			IsDashboard = ((report != null) && (report.ViewerType == ActiveReports.PageReportModel.ViewerType.Dashboard));

			if (Report.LoadState != LoadState.Completed)
			{
				return;
			}
			SetDashboardLimitationMessage();
		}

		private void SetDashboardLimitationMessage()
		{
			if (!IsDashboard)
			{ return; }

			// Goes through HandleError, which also hides the wait message; Environment.NewLine is
			// passed as format argument 0 of the details text.
			this.HandleError(new ErrorInfo(ErrorInfo.Level.Info,
				Resources.RdlDashboardModeLimitationsHeader,
				string.Format(Resources.RdlDashboardModeLimitationsDatails, Environment.NewLine)));
		}

		#region ビューア上の動作を定義する「アクションハンドラ」

		/// <summary>
		/// ビューア上の動作を定義する「アクションハンドラ」を参照します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IActionHandler ActionHandler { get; private set; }

		/// <summary>
		/// Drops the saved states without disposing their reports or documents.
		/// </summary>
		internal void ClearDrillHistory()
		{
			this._drillHistory.Clear();
		}

		public void CancelRender()
		{
			// Cancels the current report and every saved parent report whose Cancel command can
			// currently execute.
			if (Report.Cancel.CanExecute(null)) Report.Cancel.Execute(null);
			foreach (ReportDrillInfo info in _drillHistory)
			{
				if (info.Report.Cancel.CanExecute(null))
					info.Report.Cancel.Execute(null);
			}
		}

		/// <summary>
		/// ハンドラを「アクションハンドラ」に追加します。
		/// </summary>
		/// <param name="handler">追加するハンドラ。</param>
		public void AddActionHandler(IActionHandler handler)
		{
			// ActionHandler is replaced by the result of chaining, so each added handler builds on
			// the previous chain.
			ActionHandler = ActionHandler.Chain(handler);
		}

		#endregion

		private void SubscribeToChanges()
		{
			this.Listen(m => m.Document, (DocumentModel d) => d.HighlightSearchResult, () =>
			{
				// A valid highlighted result moves the current pane to its page; the scroll area
				// is set only for page-based documents.
				SearchResult result = Document.HighlightSearchResult;
				if (result.IsValid)
				{
					CurrentPane.CurrentPageIndex = result.PageIndex;
					if (Document is IPageDocument)
						CurrentPane.ScrollArea = result.ItemArea;
				}
			});

			// With a Report color source PagesBackColor depends on the current page, so a page
			// change in the current pane re-raises it.
			this.Listen(m => m.CurrentPane, (ReportPaneModel r) => r.CurrentPageIndex, () =>
			{
				RaisePropertyChanged(() => PagesBackColor);
			});

			// A new report may change dashboard mode and the page background, so PagesBackColor is
			// re-raised.
			this.Listen(m=> m.Report, ()=>
			{
				RaisePropertyChanged(()=>PagesBackColor);
			});

			this.Listen(m=>m.Document,() => 
			{
				ClearErrors();
			});
		}

		#region Properties

		/// <summary>
		/// ビューアに表示しているレポートを参照または設定します。
		/// </summary>
		public ReportModelBase Report
		{
			get
			{
				return _report;
			}
			set
			{
				// Use ReportModelBase.NullReport to mean no report; null is rejected.
				if (value == null)
				{ throw new ArgumentNullException("value"); }

				SetProperty(() => Report, ref _report, value);
			}
		}

		/// <summary>
		/// ビューア中央「待機」メッセージを表示するかどうかを参照または設定します。
		/// </summary>
		public bool ShowWaitMessage
		{
			get
			{
				return _showWaitMessage;
			}
			set
			{
				// Stores and notifies directly instead of through SetProperty, raising a
				// notification on every assignment.
				_showWaitMessage = value;
				RaisePropertyChanged(() => ShowWaitMessage);
			}
		}

		/// <summary>
		/// レポート背景色の設定を参照または設定します。
		/// </summary>
		public bool AutoBackgroundColor
		{
			get
			{
				return _autoBackgroundColor;
			}
			set
			{
				// AutoBackgroundColor takes part in choosing PagesBackColorSource, so changing it
				// also raises PagesBackColor.
				SetProperty(ref _autoBackgroundColor, value,
					b => { RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => PagesBackColor)); },
					"AutoBackgroundColor"
					);
			}
		}

		/// <summary>
		/// ビューアに表示している描画モデルを参照または設定します。
		/// </summary>
		public DocumentModel Document
		{
			get
			{
				return _document;
			}
			set
			{
				// Use DocumentModel.NullInstance to mean no document; null is rejected.
				if (value == null)
				{ throw new ArgumentNullException("value"); }

				SetProperty(() => Document, ref _document, value, (DocumentModel model) =>
				  {
					  // Annotations is read from the document, so a new document also raises
					  // Annotations.
					  RaisePropertyChanged(() => Annotations);
				  });
			}
		}

		/// <summary>
		/// 現在のアクティブな描画モデルの注釈ブックへの参照を返します。
		/// </summary>
		public AnnotationBook Annotations
		{
			get
			{
				// Has no backing field; it always reflects the current Document's annotation book.
				return Document.AnnotationsDocument.Annotations;
			}
		}

		/// <summary>
		/// 用紙の色を参照または設定します。
		/// </summary>
		public Color PaperColor
		{
			get
			{
				return _paperColor;
			}
			set
			{
				SetProperty(() => PaperColor, ref _paperColor, value);
			}
		}

		/// <summary>
		///  セクションの紙の色を取得
		/// </summary>
		/// <param name="index">セクションのインデックス</param>
		internal System.Drawing.Color GetSectionPaperColor(int index)
		{
			// Returns a section's body background only for a dashboard RdlReport with a valid
			// section index; otherwise white. With 2 sections, index 2 or -1 gives white.
			RdlReport report = Report as RdlReport;

			if ((report == null) || (report.ReportSections == null)
				|| ((report.ReportSections.Count <= 0) || (index < 0) || (index >= report.ReportSections.Count))
				 || !IsDashboard)
			{
				return _whiteColor.ToSystem();
			}

			// The style's background color is read as a string and converted; a transparent or
			// empty result also falls back to white.
			System.Drawing.Color sectionBgColor = ((string)report.ReportSections[index].Body.Style.BackgroundColor).ToColor();

			if ((sectionBgColor == System.Drawing.Color.Transparent) || (sectionBgColor.IsEmpty))
			{
				return _whiteColor.ToSystem();
			}

			return sectionBgColor;
		}

		/// <summary>
		/// グレーアウト領域の色を参照または設定します。
		/// </summary>
		public Color GrayedAreaColor
		{
			get
			{
				return _grayedAreaColor;
			}
			set
			{
				SetProperty(() => GrayedAreaColor, ref _grayedAreaColor, value);
			}
		}

		/// <summary>
		/// 検索結果領域の前景色を参照または設定します。
		/// </summary>
		public Color SearchResultForeColor
		{
			get
			{
				return _searchResultForeColor;
			}
			set
			{
				SetProperty(() => SearchResultForeColor, ref _searchResultForeColor, value);
			}
		}

		/// <summary>
		/// 検索結果領域の背景色を参照または設定します。
		/// </summary>
		public Color SearchResultBackColor
		{
			get
			{
				return _searchResultBackColor;
			}
			set
			{
				SetProperty(() => SearchResultBackColor, ref _searchResultBackColor, value);
			}
		}

		ColorSource PagesBackColorSource
		{
			get
			{
				// Report source needs both AutoBackgroundColor and IsDashboard; otherwise Viewer
				// if PagesBackColor was ever assigned, else System.
				if (!(AutoBackgroundColor && IsDashboard))
				{
					if (!_isPagesBackColorSet)
						return ColorSource.System;

					return ColorSource.Viewer;
				}

				return ColorSource.Report;
			}
		}

		/// <summary>
		/// ビューアの背景色を参照または設定します。
		/// </summary>
		public Color PagesBackColor
		{
			get
			{
				// Viewer returns the stored color; Report returns the current page's body
				// background when the document is an AnnotationsContainerDocument and the pane has
				// a page index; every other case, including System, yields the half-transparent
				// gray.
				switch (PagesBackColorSource)
				{
					case ColorSource.Viewer:
						return _pagesBackColor;
					case ColorSource.Report:
						{
							var singlePageDoc = Document as AnnotationsContainerDocument;
							if ((singlePageDoc != null))
							{
								var index = CurrentPane.CurrentPageIndex;
								if(index.HasValue)
									return ((DocumentPage)singlePageDoc.GetPage(index.Value)).BodyBgColor;
							}
							break;
						}
				}
				return _grayColor;
			}
			set
			{
				// The flag is set before storing, even when the same color is assigned, so the
				// raised notification already sees the Viewer source.
				_isPagesBackColorSet = true;
				SetProperty(() => PagesBackColor, ref _pagesBackColor, value);
			}
		}

		/// <summary>
		/// ハイパーリンクの前景色を参照または設定します。
		/// </summary>
		public Color HyperlinkForeColor
		{
			get
			{
				return _hyperlinkForeColor;
			}
			set
			{
				SetProperty(() => HyperlinkForeColor, ref _hyperlinkForeColor, value);
			}
		}

		/// <summary>
		/// ハイパーリンクの背景色を参照または設定します。
		/// </summary>
		public Color HyperlinkBackColor
		{
			get
			{
				return _hyperlinkBackColor;
			}
			set
			{
				SetProperty(() => HyperlinkBackColor, ref _hyperlinkBackColor, value);
			}
		}

		/// <summary>
		/// ハイパーリンクにアンダーラインを付けるかどうかを参照または設定します。
		/// </summary>
		public bool HyperlinkUnderline
		{
			get
			{
				return _hyperlinkUnderline;
			}
			set
			{
				SetProperty(() => HyperlinkUnderline, ref _hyperlinkUnderline, value);
			}
		}

		/// <summary>
		/// ハイパーリンクに対してクライアント設定（色・アンダーライン）を適用するかどうかを参照または設定します。
		/// </summary>
		public bool UseHyperlinkSettings
		{
			get
			{
				return _useHyperlinkSettings;
			}
			set
			{
				SetProperty(() => UseHyperlinkSettings, ref _useHyperlinkSettings, value);
			}
		}

		/// <summary>
		/// 印刷に関する設定を参照または設定します。
		/// </summary>
		public PrintingSettings PrintingSettings
		{
			get
			{
				return _printingSettings;
			}
			set
			{
				SetProperty(() => PrintingSettings, ref _printingSettings, value);
			}
		}

		/// <summary>
		/// 最初の表示時にページを中央に配置するかどうかを参照または設定します。
		/// </summary>
		public bool RepositionPage
		{
			get
			{
				return _repositionPage;
			}
			set
			{
				SetProperty(() => RepositionPage, ref _repositionPage, value);
			}
		}



		/// <summary>
		/// スクロールバーを表示するかどうかを参照または設定します。
		/// </summary>
		public bool ScrollbarEnabled
		{
			get
			{
				return _scrollBarsEnabled;
			}
			set
			{
				SetProperty(() => ScrollbarEnabled, ref _scrollBarsEnabled, value);
			}
		}

		/// <summary>
		/// マージンを参照または設定します。
		/// </summary>
		public Margin Margin
		{
			get
			{
				return _margin;
			}
			set
			{
				SetProperty(() => Margin, ref _margin, value);
			}
		}

		/// <summary>
		/// サイドバーの表示状態を参照または設定します。
		/// </summary>
		public bool IsSidebarVisible
		{
			get
			{
				return _sidebarVisible;
			}
			set
			{
				SetProperty(() => IsSidebarVisible, ref _sidebarVisible, value);
			}
		}

		/// <summary>
		/// TOCを表示するかどうかを参照または設定します。
		/// </summary>
		public bool IsTocVisible
		{
			get
			{
				return _tocVisible;
			}
			set
			{
				SetProperty(() => IsTocVisible, ref _tocVisible, value);
			}
		}

		/// <summary>
		///  TOCを有効にするかどうかを参照または設定します。
		/// </summary>
		public bool IsTocEnabled
		{
			get
			{
				return _tocEnabled;
			}
			set
			{
				SetProperty(() => IsTocEnabled, ref _tocEnabled, value);
			}
		}

		public bool IsSearchPanelVisible
		{
			get
			{
				return _searchVisible;
			}
			set
			{
				SetProperty(() => IsSearchPanelVisible, ref _searchVisible, value);
			}
		}

		public bool IsSearchPanelEnabled
		{
			get
			{
				return _searchEnabled;
			}
			set
			{
				SetProperty(() => IsSearchPanelEnabled, ref _searchEnabled, value);
			}
		}

		public bool IsParamsPanelVisible
		{
			get
			{
				return _paramsPanelVisible;
			}
			set
			{
				SetProperty(() => IsParamsPanelVisible, ref _paramsPanelVisible, value);
			}
		}

		public bool IsParamsPanelEnabled
		{
			get
			{
				return _paramsPanelEnabled;
			}
			set
			{
				SetProperty(() => IsParamsPanelEnabled, ref _paramsPanelEnabled, value);
			}
		}

		/// <summary>
		/// Thumbnailsパネルを表示するかどうかを参照または設定します。
		/// </summary>
		public bool IsThumbnailPanelVisible
		{
			get
			{
				return _thumbnailPanelVisible;
			}
			set
			{
				SetProperty(() => IsThumbnailPanelVisible, ref _thumbnailPanelVisible, value);
			}
		}

		public bool IsThumbnailPanelEnabled
		{
			get
			{
				return _thumbnailPanelEnabled;
			}
			set
			{
				SetProperty(() => IsThumbnailPanelEnabled, ref _thumbnailPanelEnabled, value);
			}
		}

		/// <summary>
		/// Interactivity Panelを表示するかどうかを参照または設定します。
		/// </summary>
		public bool IsInteractivityPanelVisible
		{
			get
			{
				return _interactivityPanelVisible;
			}
			set
			{
				SetProperty(() => IsInteractivityPanelVisible, ref _interactivityPanelVisible, value);
			}
		}

		public bool IsInteractivityPanelEnabled
		{
			get
			{
				return _interactivityPanelEnabled;
			}
			set
			{
				SetProperty(() => IsInteractivityPanelEnabled, ref _interactivityPanelEnabled, value);
			}
		}

		/// <summary>
		/// アクティブなサイドバーを参照または設定します。
		/// </summary>
		public SidebarTabs ActiveSidebarPane
		{
			get
			{
				return _activeSidebarPane;
			}
			set
			{
				SetProperty(() => ActiveSidebarPane, ref _activeSidebarPane, value);
			}
		}

		/// <summary>
		/// アクティブなほうのペインを参照します。
		/// </summary>
		public ReportPaneModel CurrentPane
		{
			get
			{
				// Derived from IsPrimaryPaneSelected; that setter raises CurrentPane so listeners
				// bound to the active pane follow the switch.
				if (!IsPrimaryPaneSelected)
					return SecondaryPane;

				return PrimaryPane;
			}
		}

		/// <summary>
		/// メインのペインを参照します。
		/// </summary>
		public ReportPaneModel PrimaryPane
		{
			get;
			private set;
		}

		/// <summary>
		/// サブのペインを参照します。
		/// </summary>
		public ReportPaneModel SecondaryPane
		{
			get;
			private set;
		}

		/// <summary>
		/// メインのペインが選択中かどうかを参照または設定します。
		/// </summary>
		public bool IsPrimaryPaneSelected
		{
			get
			{
				return _isPrimaryPaneSelected;
			}
			set
			{
				SetProperty(() => IsPrimaryPaneSelected, ref _isPrimaryPaneSelected, value,
					(b) =>
					{
						RaisePropertyChanged(() => CurrentPane);
					}
					);
			}
		}

		/// <summary>
		/// Thumbsのズーム比率を参照または設定します。
		/// </summary>
		public double ThumbZoomValue
		{
			get
			{
				return _thumbnailsZoomValue;
			}
			set
			{
				SetProperty(() => ThumbZoomValue, ref _thumbnailsZoomValue, value);
			}
		}

		/// <summary>
		/// 検索ダイアログの表示状態を参照または設定します。
		/// </summary>
		public bool IsFindDialogVisible
		{
			get
			{
				return _isFindDialogVisible;
			}
			set
			{
				SetProperty(() => IsFindDialogVisible, ref _isFindDialogVisible, value);
			}
		}

		public AnnotationKind AnnotationKind
		{
			get
			{
				return _currentAnnotationKind;
			}
			set
			{
				SetProperty(() => AnnotationKind, ref _currentAnnotationKind, value);
			}
		}

		public bool AnnotationDropDownVisible
		{
			get
			{
				return _annotationDropDownVisible;
			}
			set
			{
				SetProperty(() => AnnotationDropDownVisible, ref _annotationDropDownVisible, value);
			}
		}

		public bool MouseModeButtonsVisible
		{
			get
			{
				return _mouseModeButtonsVisible;
			}
			set
			{
				SetProperty(() => MouseModeButtonsVisible, ref _mouseModeButtonsVisible, value);
			}
		}

		public TouchModeButtonVisibility TouchModeButtonVisibility
		{
			get { return _touchModeButtonVisibility; }
			set { SetProperty(() => TouchModeButtonVisibility, ref _touchModeButtonVisibility, value); }
		}

		public TouchMode TouchMode
		{
			get { return _touchMode; }
			set { SetProperty(() => TouchMode, ref _touchMode, value); }
		}

		public UITheme UITheme
		{
			get { return _UITheme; }
			set { SetProperty(() => UITheme, ref _UITheme, value); }
		}

		/// <summary>
		///  パラメータのデフォルト値を読み込んだ時にCheckParametersコマンドをコールするかどうかを参照または設定します。
		/// </summary>
		public bool AutoExecuteWithDefaultParams
		{
			get
			{
				return _autoExecuteWithDefaultParams;
			}
			set
			{
				SetProperty(() => AutoExecuteWithDefaultParams, ref _autoExecuteWithDefaultParams, value);
			}
		}

		#endregion

		/// <summary>
		/// Visual Studio の内部実行中かどうかを返します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Func<bool> IsRunningInsideVisualStudio { get; set; }

		/// <summary>
		/// FlatEUD の内部で実行中かどうかを参照または設定します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsRunningInsideFlatEUD { get; set; }

		/// <summary>
		/// WPFビューワとして動作しているかどうかを返します。
		/// </summary>
		public bool IsWpf { get; set; }

		#region Report&Document navigation

		/// <summary>
		/// Snapshot of what was on screen before a drill-through; PageIndex is null when the pane
		/// had no current page.
		/// </summary>
		struct ReportDrillInfo
		{
			public ReportModelBase Report { get; set; }
			public DocumentModel Document { get; set; }
			public int? PageIndex { get; set; }
		}

		/// <summary>
		/// Call before showing the drilled report so BackToParent can return here;
		/// CanExecuteChanged is raised because the stack just grew.
		/// </summary>
		public void PushCurrentReport()
		{
			_drillHistory.Push(new ReportDrillInfo { Report = Report, Document = Document, PageIndex = CurrentPane.CurrentPageIndex });
			BackToParent.RaiseCanExecuteChanged();
		}

		public IDelegateCommand BackToParent
		{
			get; private set;
		}

		/// <summary>
		/// Where PagesBackColor comes from; chosen by PagesBackColorSource.
		/// </summary>
		enum ColorSource
		{
			System,
			Viewer,
			Report
		}

		#endregion

		/// <summary>
		/// コールバック クライアントの OnAction プロシージャに任意のデータを受け渡すことのできるコマンドを参照または設定します。
		/// </summary>
		public ICommand OnAction { get; set; }
		/// <summary>
		/// Applies each parameter by name with its values only when the report implements
		/// IParameterizedReport; for other reports nothing happens.
		/// </summary>
		public void SetParameters(IEnumerable<IParameter> reportParameters)
		{
			var report = Report as IParameterizedReport;
			if (report != null)
			{
				reportParameters.ForEach(p => report.SetParameter(p.Name, p.Values));
			}
		}

		/// <summary>
		/// 渡された例外に対する ErrorInfo オブジェクトを作成して HandleError を呼びます。
		/// </summary>
		public void HandleError(Exception exception)
		{
			// A null exception is ignored rather than recorded.
			if (exception == null)
			{ return; }

			HandleError(new ErrorInfo(exception));
		}

		/// <summary>
		/// Hides the wait message, appends the error (duplicates are kept) and raises Errors.
		/// </summary>
		public void HandleError(ErrorInfo error)
		{
			ShowWaitMessage = false;
			_errors.Add(error);
			RaisePropertyChanged(() => Errors);
		}

		public void ClearErrors()
		{
			_errors.Clear();
			RaisePropertyChanged(() => Errors);
		}

		public IList<ErrorInfo> Errors
		{
			get
			{
				// The read-only wrapper is over the live list, so later additions and clears show
				// through it.
				return _errors.AsReadOnly();
			}
		}

		public IHistoryApi History
		{
			get
			{
				return _historyApi;
			}
		}

		/// <summary>
		/// ViewerModel の Document プロパティの変更通知をします。
		/// </summary>
		public void RaiseDocumentChanged()
		{
			// Raises the Document notification without assigning a value, so the setter's null
			// check and Annotations notification are bypassed.
			RaisePropertyChanged(() => Document);
		}

		public bool IsDashboard
		{
			get
			{
				return _isDashboard;
			}
			set
			{
				// Normally set by SetDashboardMode from the report's viewer type; assigning it
				// directly changes PagesBackColorSource and GetSectionPaperColor.
				SetProperty(() => IsDashboard, ref _isDashboard, value);
			}
		}
	}
}
