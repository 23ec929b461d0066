/*
 * Presents a viewer model to a toolbar as bindable properties and delegate commands for zoom,
 * paging, view type, sidebar panes, mouse, touch and annotation modes, printing, and refresh or
 * cancel. The constructor checks its arguments, stores the model, sets IsUIEnabled from the page
 * count and builds every command before it subscribes to model changes. Model callbacks re-raise
 * property-changed for the matching toolbar properties. Most of them go through RefreshUiState,
 * which raises the whole set and then asks each listed command to re-query CanExecute. Setters
 * turn typed text and toggle states into model changes, often by routing through the same
 * commands.
 */
namespace GrapeCity.Viewer.Common.ViewModel
{
  using System;
  using System.Linq;
  using GrapeCity.Viewer.Common.Implementation;
  using GrapeCity.Viewer.Common.Model;
  using GrapeCity.Viewer.Common.Model.Annotations;

  public class ToolbarViewModel : ActiveModel
  {
    private bool _pageNumberHasFocus;
    private bool _isUIEnabled;
    /// <summary>
    /// Milliseconds between updates of the page count shown while the document still reports more
    /// total pages than loaded ones.
    /// </summary>
    internal const int InprogressPageCountRefreshInterval = 500;
    /// <summary>
    /// Starts at MinValue so the first in-progress read always takes the live count.
    /// </summary>
    private DateTime _lastInprogressPageCountRefreshTime = DateTime.MinValue;
    /// <summary>
    /// Page count last published by PageCountInternal during loading; it is returned between
    /// refreshes.
    /// </summary>
    private int _lastInprogressPageCount;
    /// <summary>
    /// Built on first read of AvailableAnnotationKinds and reused afterwards.
    /// </summary>
    private AnnotationKind[] _availableAnnotationKinds;
    protected ViewerModel Model { get; private set; }

    public ToolbarViewModel(IApplicationContext context, ViewerModel model)
    {
      if (context == null)
        throw new ArgumentNullException("context");
      if (model == null)
        throw new ArgumentNullException("model");
      Model = model;
      // PageCount is nullable, and a null count compares as false, so the UI starts disabled until
      // a positive count is known.
      IsUIEnabled = Model.Document.PageCount > 0;
      // Commands must exist before the subscriptions below, because those callbacks call
      // RaiseCanExecuteChanged on them.
      InitCommands(context, Model);

      // In the design tool no listeners are attached, so toolbar properties keep their initial
      // values.
      if (GrapeCity.ActiveReports.Viewer.Common.Internal.DesignToolState.NotInDesignTool)
        SubscribeToModelChanges();
    }

    protected virtual void SubscribeToModelChanges()
    {
      Model.Listen(m => m.ActiveSidebarPane, () => { RaisePropertyChanged(() => SidebarSearchPaneActive); RaisePropertyChanged(() => SidebarInteractivityPaneActive); });
      // Both pane-active flags are ANDed with SidebarVisible, so a visibility change must refresh
      // them too.
      Model.Listen(m => m.IsSidebarVisible, () =>
      {
        RaisePropertyChanged(() => SidebarVisible);
        RaisePropertyChanged(() => SidebarSearchPaneActive);
        RaisePropertyChanged(() => SidebarInteractivityPaneActive);
      });
      Model.Listen(m => m.IsInteractivityPanelEnabled, () => { RaisePropertyChanged(() => SortAndFilterAvailable); ToggleSortAndFilter.RaiseCanExecuteChanged(); });
      Model.Listen(m => m.AnnotationDropDownVisible, () => { RaisePropertyChanged(() => AnnotationButtonVisible); });
      Model.Listen(m => m.MouseModeButtonsVisible, () => { RaisePropertyChanged(() => MouseModeButtonsVisible); });
      Model.Listen(m => m.TouchModeButtonVisibility, () => { RaisePropertyChanged(() => TouchModeButtonVisibility); });
      Model.Listen(m => m.TouchMode, () => { RaisePropertyChanged(() => TouchMode); });
      Model.Listen(m => m.Document, RefreshUiState);
      // Nested selector: reacts to PageCount on whichever Document is current and recomputes
      // IsUIEnabled before the broad refresh reads it.
      Model.Listen(m => m.Document, d => d.PageCount, () =>
      {
        IsUIEnabled = Model.Document.PageCount > 0;
        // refresh ui upon receiving report page count
        RefreshUiState();
      });
      Model.Listen(m => m.Document, d => d.TotalPageCount, RefreshUiState);
      Model.Listen(m => m.Document, d => d.CurrentSelection, () => { CopySelection.RaiseCanExecuteChanged(); });
      Model.Listen(m => m.CurrentPane, RefreshUiState);
      Model.Listen(m => m.CurrentPane, p => p.RowsCount, () => { RaisePropertyChanged(() => RowsCount); });
      Model.Listen(m => m.CurrentPane, p => p.ColumnsCount, () => { RaisePropertyChanged(() => ColumnsCount); });
      // History changes only affect the enabled state of the back and next commands, so only
      // command states are refreshed.
      Model.Listen(m => m.CurrentPane, p => p.History, RefreshCommandsState);
      Model.Listen(m => m.CurrentPane, p => p.CurrentPageIndex, RefreshUiState);
      Model.Listen(m => m.CurrentPane, p => p.ZoomMode, () => { RaisePropertyChanged(() => ZoomMode); RefreshUiState(); });
      Model.Listen(m => m.CurrentPane, p => p.ZoomValue, RefreshUiState);
      Model.Listen(m => m.CurrentPane, p => p.ViewType, RefreshUiState);
      Model.Listen(m => m.CurrentPane, p => p.IsPagedScrolling, RefreshUiState);
      Model.Listen(m => m.CurrentPane, p => p.MouseMode, () => { RaisePropertyChanged(() => MouseMode); RefreshUiState(); });
      Model.Listen(m => m.Report, r => r.GalleyMode, RefreshUiState);
      Model.Listen(m => m.Report, r => r.AllowGalleyMode, RefreshUiState);
      Model.Listen(m => m.Report, r => r.AllowBackToParent, RefreshUiState);
      Model.Listen(m => m.Report, r => r.LoadState, RefreshUiState);
      Model.Listen(m => m.Report, r => r.DisableRefreshCancel, RefreshUiState);
      Model.Listen(m => m.AnnotationKind, () => { RaisePropertyChanged(() => CurrentAnnotationKind); });
      Model.Listen(m => m.Report.HasParameters, () => { RaisePropertyChanged(() => ShowSidebarEnabled); });
      Model.Listen(m => m.IsDashboard, RefreshUiState);
      // A bookmark collection change only re-raises TocEnabled.
      Model.ListenCollection(m => m.Document, d => d.Bookmarks, (args) =>
      {
        RaisePropertyChanged(() => TocEnabled);
      });
    }

    /// <summary>
    /// Out-of-range input is only clamped to 0.1–8. Otherwise the step is based on the pane's
    /// current zoom, not the argument, in percent: 10 points below 100% (or at 100% when zooming
    /// out), 50 points otherwise. The small offset added before rounding keeps truncation from
    /// losing a percent when the product lands just under a whole number. Example: 0.75 → 0.755 →
    /// 75 → zoom in gives 85 → 0.85. At 1.0, zoom out gives 0.9 and zoom in gives 1.5. At 0.1, zoom
    /// out gives 0, which clamps back to 0.1.
    /// </summary>
    private static double GetNewZoomValue(ViewerModel model, double zoomValue, int multiplier)
    {
      if (zoomValue < 0.1)
        zoomValue = 0.1;
      else if (zoomValue > 8)
        zoomValue = 8;
      else
      {
        int res = (int)(Math.Round(model.CurrentPane.ZoomValue + .005f, 3) * 100);
        if ((zoomValue < 1 && multiplier > 0) || (zoomValue <= 1 && multiplier < 0))
        {
          res += 10 * multiplier;
          zoomValue = res / 100f;
        }
        else
        {
          res += 50 * multiplier;
          zoomValue = res / 100f;
        }

        if (zoomValue > 8)
          zoomValue = 8;
        if (zoomValue < 0.1)
          zoomValue = 0.1;
      }

      return zoomValue;
    }

    /// <summary>
    /// Command set bound by the toolbar; all are created in InitCommands, and Print can later be
    /// swapped through SetPrintCommand.
    /// </summary>
    public IDelegateCommand ZoomOut { get; private set; }
    public IDelegateCommand ZoomIn { get; private set; }
    public IDelegateCommand ZoomReset { get; private set; }
    public IDelegateCommand SetViewType { get; private set; }
    public IDelegateCommand SetGalleyMode { get; private set; }
    public IDelegateCommand SetZoomMode { get; private set; }
    public IDelegateCommand GoPreviousPage { get; private set; }
    public IDelegateCommand GoNextPage { get; private set; }
    public IDelegateCommand GoFirstPage { get; private set; }
    public IDelegateCommand GoLastPage { get; private set; }
    public IDelegateCommand Print { get; private set; }
    public IDelegateCommand GoHistoryBack { get; private set; }
    public IDelegateCommand GoHistoryNext { get; private set; }
    public IDelegateCommand DisplayFindDialog { get; private set; }
    public IDelegateCommand ToggleTOC { get; private set; }
    public IDelegateCommand OpenReport { get; private set; }
    public IDelegateCommand ToggleFindPanel { get; private set; }
    public IDelegateCommand ToggleSortAndFilter { get; private set; }
    public IDelegateCommand RefreshReport { get; private set; }
    public IDelegateCommand FocusOnPageNumber { get; private set; }
    public IDelegateCommand SetMouseMode { get; private set; }
    public IDelegateCommand CopySelection { get; private set; }
    public IDelegateCommand BackToParentReport { get; private set; }
    public IDelegateCommand CancelLoading { get; private set; }
    public IDelegateCommand SetTouchMode { get; private set; }

    /// <summary>
    /// Text of the form current/count with an optional plus sign. Example: index 2, 10 loaded
    /// pages, 25 total gives "3/10+". A null page index shows as 0.
    /// </summary>
    public string CurrentPageAndCount
    {
      get
      {
        if (Model == null) return string.Empty;
        return string.Format(
          "{0}/{1}{2}",
          Model.CurrentPane.CurrentPageIndex.HasValue ? Model.CurrentPane.CurrentPageIndex + 1 : 0,
          PageCountInternal,
          Model.Document.TotalPageCount > Model.Document.PageCount ? "+" : "");
      }
      // Only the part before the slash is used, so "7/10+" navigates to page 7, stored as
      // zero-based index 6. Out-of-range or unparsable input leaves the page unchanged. Exceptions
      // from the assignment are swallowed. Property-changed is raised in every case, so the box
      // redisplays the model's real value.
      set
      {
        if (CurrentPageAndCount == value)
          return;
        value = value.Split('/')[0];
        int pageNumber;
        if (int.TryParse(value, out pageNumber))
        {
          try
          {
            if (ValidatePageNumber(pageNumber))
            {
              int newPageNumber = pageNumber - 1;
              Model.CurrentPane.CurrentPageIndex = newPageNumber;
            }
          }
          catch { }
        }
        RaisePropertyChanged(() => CurrentPageAndCount);
      }
    }

    /// <summary>
    /// Loaded page count for display and for the next and last commands. Null gives 0. While
    /// TotalPageCount exceeds PageCount, the value is refreshed at most once per interval. Example:
    /// refreshed at 10 pages, then 11 and 12 arrive within 200 ms; 10 is still returned until 500
    /// ms have passed. Once loading catches up, the live count is returned directly.
    /// </summary>
    private int PageCountInternal
    {
      get
      {
        if (!Model.Document.PageCount.HasValue)
          return 0;
        int totalPageCount = Model.Document.PageCount.Value;
        if (totalPageCount <= 0)
          return totalPageCount;
        if ((Model.Document.TotalPageCount ?? 0) <= totalPageCount)
          return totalPageCount;
        DateTime dtNow = DateTime.Now;
        if ((dtNow - _lastInprogressPageCountRefreshTime).TotalMilliseconds > InprogressPageCountRefreshInterval)
        {
          _lastInprogressPageCountRefreshTime = dtNow;
          _lastInprogressPageCount = totalPageCount;
        }
        return _lastInprogressPageCount;
      }
    }

    /// <summary>
    /// A null PageCount makes the upper-bound comparison false, so every page number is rejected.
    /// </summary>
    private bool ValidatePageNumber(int pageNumber)
    {
      return pageNumber > 0 && pageNumber <= Model.Document.PageCount;
    }

    /// <summary>
    /// Set only in the constructor and by the PageCount listener.
    /// </summary>
    public bool IsUIEnabled
    {
      get { return _isUIEnabled; }
      private set { SetProperty(() => IsUIEnabled, ref _isUIEnabled, value); }
    }

    /// <summary>
    /// Shown as a whole percent, for example 1.25 → "125%", in the current culture's format. Input
    /// has a trailing percent sign stripped and is parsed as a percent, so "125" sets 1.25.
    /// ZoomMode becomes Free before parsing, so it stays Free even when parsing fails; a failure
    /// re-raises the property to restore the text. No range check is done here.
    /// </summary>
    public string ZoomValue
    {
      get { return Math.Round(Model.CurrentPane.ZoomValue, 2).ToString("p0"); }
      set
      {
        if (value == null)
          return;

        string zoomString = value.EndsWith("%") ? value.Substring(0, value.Length - 1) : value;
        try
        {
          Model.CurrentPane.ZoomMode = Common.Model.ZoomMode.Free;
          Model.CurrentPane.ZoomValue = Double.Parse(zoomString) / 100.0;
        }
        catch
        {
          RaisePropertyChanged(() => ZoomValue);
        }
      }
    }

    /// <summary>
    /// Bounds match the clamp in GetNewZoomValue and the check in ZoomDoubleValue.
    /// </summary>
    public double MinZoomValue { get { return 0.1; } }

    public double MaxZoomValue { get { return 8; } }

    public double ZoomDoubleValue
    {
      get { return Model.CurrentPane.ZoomValue; }
      // Out-of-range values are ignored without any notification, so a bound slider keeps its own
      // position.
      set
      {
        if (value < 0.1 || value > 8)
          return;
        Model.CurrentPane.ZoomMode = ZoomMode.Free;
        Model.CurrentPane.ZoomValue = value;
        RaisePropertyChanged(() => ZoomDoubleValue);
      }
    }

    public bool IsFitWidth
    {
      get { return Model.CurrentPane.ZoomMode == ZoomMode.FitWidth; }
      // Goes through SetZoomMode, which also drops MultiPage view to SinglePage. False selects
      // Free.
      set { SetZoomMode.Execute(value ? ZoomMode.FitWidth : ZoomMode.Free); }
    }

    public bool IsFitPage
    {
      get { return Model.CurrentPane.ZoomMode == ZoomMode.FitPage; }
      set { SetZoomMode.Execute(value ? ZoomMode.FitPage : ZoomMode.Free); }
    }

    public bool IsSinglePage
    {
      get { return Model.CurrentPane.ViewType == ViewType.SinglePage; }
      // Radio-style: false is ignored because selecting another view type does the switch.
      // Choosing this view also resets zoom to Free.
      set
      {
        if (!value)
          return;
        Model.CurrentPane.ViewType = ViewType.SinglePage;
        Model.CurrentPane.ZoomMode = Common.Model.ZoomMode.Free;
      }
    }

    public bool IsMultiPage
    {
      get { return Model.CurrentPane.ViewType == ViewType.MultiPage; }
      set
      {
        if (!value)
          return;
        Model.CurrentPane.ViewType = ViewType.MultiPage;
        Model.CurrentPane.ZoomMode = Common.Model.ZoomMode.Free;
      }

    }

    public bool IsContinuous
    {
      get { return Model.CurrentPane.ViewType == ViewType.Continuous; }
      set
      {
        if (!value)
          return;
        Model.CurrentPane.ViewType = ViewType.Continuous;
        Model.CurrentPane.ZoomMode = Common.Model.ZoomMode.Free;
      }
    }

    public bool IsPagedScrolling { get { return Model.CurrentPane.IsPagedScrolling; } }

    public bool GalleyMode { get { return Model.Report.GalleyMode; } }

    public bool AllowGalleyMode { get { return Model.Report.AllowGalleyMode; } }

    public bool AllowBackToParent { get { return Model.Report.AllowBackToParent; } }

    /// <summary>
    /// Follows the report's own Cancel command, while the CancelLoading command adds further
    /// conditions.
    /// </summary>
    public bool AllowCancel { get { return Model.Report.Cancel.CanExecute(null); } }

    public MouseMode MouseMode { get { return Model.CurrentPane.MouseMode; } }

    public int ColumnsCount
    {
      get { return Model.CurrentPane.ColumnsCount; }
      set { Model.CurrentPane.ColumnsCount = value; }
    }

    public int RowsCount
    {
      get { return Model.CurrentPane.RowsCount; }
      set { Model.CurrentPane.RowsCount = value; }
    }

    public bool SidebarVisible
    {
      get { return Model.IsSidebarVisible; }
      set { Model.IsSidebarVisible = value; }
    }

    public bool SidebarSearchPaneActive
    {
      get { return SidebarVisible && Model.ActiveSidebarPane == SidebarTabs.Search; }
      // Only true is acted on; it shows the sidebar and selects the Search tab.
      set
      {
        if (!value)
          return;
        SidebarVisible = true;
        Model.ActiveSidebarPane = SidebarTabs.Search;
      }
    }

    public bool SidebarInteractivityPaneActive
    {
      get { return SidebarVisible && Model.ActiveSidebarPane == SidebarTabs.Interactivity; }
    }

    public bool SortAndFilterAvailable
    {
      get { return Model.IsInteractivityPanelEnabled; }
    }

    public bool ShowSidebarEnabled
    {
      get { return Model.Report.HasParameters; }
    }

    /// <summary>
    /// True only when a bookmark root exists and is not a leaf.
    /// </summary>
    public bool TocEnabled { get { return Model.Document.Bookmarks != null && !Model.Document.Bookmarks.IsLeaf; } }

    public bool PageNumberHasFocus
    {
      get { return _pageNumberHasFocus; }
      set { SetProperty(() => PageNumberHasFocus, ref _pageNumberHasFocus, value); }
    }

    public AnnotationKind CurrentAnnotationKind
    {
      get { return Model.AnnotationKind; }
      // A non-None kind first switches the mouse to Pan. If Pan cannot be set, for example while
      // the UI is disabled, the whole change is dropped. None is always applied.
      set
      {
        if (value != AnnotationKind.None)
        {
          if (!SetMouseMode.CanExecute(MouseMode.Pan))
            return;
          SetMouseMode.Execute(MouseMode.Pan);
        }

        Model.AnnotationKind = value;
      }
    }

    public bool AnnotationButtonsAvailable
    {
      get
      {
        // Uses the Text kind alone as the test for whether any annotation button is usable.
        return Model.Annotations.CanCreate(AnnotationKind.Text);
      }
    }

    public bool AnnotationButtonVisible { get { return Model.AnnotationDropDownVisible; } }

    public bool MouseModeButtonsVisible { get { return Model.MouseModeButtonsVisible; } }

    public TouchModeButtonVisibility TouchModeButtonVisibility { get { return Model.TouchModeButtonVisibility; } }

    public TouchMode TouchMode { get { return Model.TouchMode; } }

    /// <summary>
    /// The five mode-button flags share one rule: not a dashboard and the UI enabled.
    /// </summary>
    public bool IsGalleyModeButtonActivate { get { return !Model.IsDashboard && IsUIEnabled; } }

    public bool IsSinglePageModeButtonActivate { get { return !Model.IsDashboard && IsUIEnabled; } }

    public bool IsMultiPageModeButtonActivate { get { return !Model.IsDashboard && IsUIEnabled; } }

    public bool IsContinuousModeButtonActivate { get { return !Model.IsDashboard && IsUIEnabled; } }

    public bool IsPrintButtonActivate { get { return !Model.IsDashboard && IsUIEnabled; } }

    public bool IsPanMode
    {
      get { return MouseMode == MouseMode.Pan; }
      // False is ignored; another mode's setter turns this one off.
      set
      {
        if (value) SetMouseMode.Execute(MouseMode.Pan);
      }
    }

    public bool IsCopySelectMode
    {
      get { return MouseMode == MouseMode.CopySelect; }
      set
      {
        if (value) SetMouseMode.Execute(MouseMode.CopySelect);
      }
    }

    public bool IsSnapshotMode
    {
      get { return MouseMode == MouseMode.Snapshot; }
      set
      {
        if (value) SetMouseMode.Execute(MouseMode.Snapshot);
      }
    }

    /// <summary>
    /// Raises every toolbar property that can derive from pane, report or document state, then
    /// refreshes command states. Many listeners use it for any change, so the list must cover each
    /// property that reads model state.
    /// </summary>
    protected virtual void RefreshUiState()
    {
      RaisePropertyChanged(() => ZoomValue);
      RaisePropertyChanged(() => ZoomDoubleValue);
      RaisePropertyChanged(() => IsFitPage);
      RaisePropertyChanged(() => IsFitWidth);
      RaisePropertyChanged(() => CurrentPageAndCount);
      RaisePropertyChanged(() => IsSinglePage);
      RaisePropertyChanged(() => IsMultiPage);
      RaisePropertyChanged(() => IsContinuous);
      RaisePropertyChanged(() => IsPagedScrolling);
      RaisePropertyChanged(() => SidebarVisible);
      RaisePropertyChanged(() => ShowSidebarEnabled);
      RaisePropertyChanged(() => GalleyMode);
      RaisePropertyChanged(() => AllowGalleyMode);
      RaisePropertyChanged(() => AllowBackToParent);
      RaisePropertyChanged(() => AllowCancel);
      RaisePropertyChanged(() => CurrentAnnotationKind);
      RaisePropertyChanged(() => AnnotationButtonsAvailable);
      RaisePropertyChanged(() => IsUIEnabled);
      RaisePropertyChanged(() => TocEnabled);
      RaisePropertyChanged(() => TouchMode);
      RaisePropertyChanged(() => IsPanMode);
      RaisePropertyChanged(() => IsCopySelectMode);
      RaisePropertyChanged(() => IsSnapshotMode);
      RaisePropertyChanged(() => IsContinuousModeButtonActivate);
      RaisePropertyChanged(() => IsMultiPageModeButtonActivate);
      RaisePropertyChanged(() => IsPrintButtonActivate);
      RaisePropertyChanged(() => IsGalleyModeButtonActivate);
      RaisePropertyChanged(() => IsSinglePageModeButtonActivate);
      RefreshCommandsState();
    }

    private void RefreshCommandsState()
    {
      // All is used only to visit each element; the lambda always returns true. The array is
      // rebuilt per call, so a Print command replaced later is included. CopySelection and
      // ToggleSortAndFilter are not listed; they are refreshed by their own listeners.
      new[]{
        ZoomIn, ZoomOut, ZoomReset,
        SetViewType, SetZoomMode, SetMouseMode, SetTouchMode,
        GoNextPage, GoPreviousPage, Print, DisplayFindDialog,
        GoFirstPage, GoLastPage, GoHistoryBack, GoHistoryNext,
        RefreshReport, SetGalleyMode, BackToParentReport, CancelLoading,
        ToggleTOC,
      }.All(command => { command.RaiseCanExecuteChanged(); return true; });
    }

    /// <summary>
    /// Replaces the command bound to the print button. The next command refresh uses the new
    /// instance.
    /// </summary>
    internal void SetPrintCommand(IDelegateCommand command)
    {
      Print = command;
    }

    public AnnotationKind[] AvailableAnnotationKinds
    {
      get
      {
        // The same array instance is returned on every read, so a change made by a caller is seen
        // by later reads.
        return _availableAnnotationKinds ?? (_availableAnnotationKinds = new[]
          {
            AnnotationKind.Text,
            AnnotationKind.Circle,
            AnnotationKind.Square,
            AnnotationKind.Arrow,
            AnnotationKind.Balloon,
            AnnotationKind.Line,
            AnnotationKind.Image

          });
      }
    }

    public ZoomMode ZoomMode
    {
      get { return Model.CurrentPane.ZoomMode; }
      set
      {
        // Fit modes force SinglePage view before the mode is applied.
        if (value == ZoomMode.FitWidth || value == ZoomMode.FitPage)
          Model.CurrentPane.ViewType = ViewType.SinglePage;

        Model.CurrentPane.ZoomMode = value;
      }
    }

    /// <summary>
    /// Returns method reference to determine if we are running inside Visual Studio (designer tool)
    /// still using the preview control.
    /// </summary>
    public Func<bool> IsRunningInsideVisualStudio
    {
      get { return Model.IsRunningInsideVisualStudio; }
    }

    /// <summary>
    /// The model argument is the same instance stored in Model; the command closures capture it.
    /// </summary>
    private void InitCommands(IApplicationContext context, ViewerModel model)
    {
      // Clears errors before rerunning. Disabled while refresh or cancel is turned off, or while a
      // cancel is in progress.
      RefreshReport = new DelegateCommand(() =>
      {
        model.ClearErrors();
        model.Report.Run.Execute(null);
      }, () => !model.Report.DisableRefreshCancel && model.Report.Run.CanExecute(null) && model.Report.LoadState != LoadState.Cancelling);
      // Offered only for non-remote reports that are still in progress and have at least one page.
      CancelLoading = new DelegateCommand(() => model.Report.Cancel.Execute(null),
        () => !model.Report.IsRemoteReport
        && !model.Report.DisableRefreshCancel
        && model.Report.Cancel.CanExecute(null)
        && model.Document.PageCount.HasValue
        && model.Document.PageCount.Value > 0
        && model.Report.LoadState == LoadState.InProgress);
      // Switches to Free so the stepped value is not recomputed by a fit mode. Disabled in paged
      // scrolling or at 8.
      ZoomIn = new DelegateCommand(() =>
      {
        model.CurrentPane.ZoomMode = ZoomMode.Free;
        model.CurrentPane.ZoomValue = GetNewZoomValue(model, model.CurrentPane.ZoomValue, 1);
      },
        () => IsUIEnabled && !IsPagedScrolling && model.CurrentPane.ZoomValue < 8);
      ZoomOut = new DelegateCommand(() =>
      {
        model.CurrentPane.ZoomMode = ZoomMode.Free;
        model.CurrentPane.ZoomValue = GetNewZoomValue(model, model.CurrentPane.ZoomValue, -1);
      },
        () => IsUIEnabled && !IsPagedScrolling && model.CurrentPane.ZoomValue - 0.1 > 0.001);
      ZoomReset = new DelegateCommand(() =>
      {
        // The paged-scrolling guard is in the action because CanExecute does not check it.
        if (model.CurrentPane.IsPagedScrolling) return;
        model.CurrentPane.ZoomMode = ZoomMode.Free;
        model.CurrentPane.ZoomValue = 1;
      }, () => IsUIEnabled && model.CurrentPane.ZoomValue != 1);
      SetViewType = new DelegateCommand<ViewTypeParameters>(viewTypeParameters =>
      {
        // Dashboards always use SinglePage, whatever view is requested.
        if (model.IsDashboard)
        {
          model.CurrentPane.ViewType = ViewType.SinglePage;
        }
        else
        {
          model.CurrentPane.ViewType = viewTypeParameters.ViewType;
          if (viewTypeParameters.ViewType == ViewType.MultiPage)
          {
            model.CurrentPane.RowsCount = viewTypeParameters.RowsCount;
            model.CurrentPane.ColumnsCount = viewTypeParameters.ColumnsCount;
            // After the grid size is set, FitGrid makes the pages fill the chosen rows and
            // columns.
            model.CurrentPane.ZoomMode = ZoomMode.FitGrid;
          }
        }
      }, viewTypeParameters => IsUIEnabled && Enum.IsDefined(typeof(ViewType), viewTypeParameters.ViewType));
      SetGalleyMode = new DelegateCommand(() =>
      {
        // For dashboards galley mode is only turned on; otherwise it toggles. Disabled while
        // loading or after a cancel.
        if (model.IsDashboard)
          model.Report.GalleyMode = true;
        else
          model.Report.GalleyMode = !model.Report.GalleyMode;
      }, () => ((model.Report.LoadState != LoadState.InProgress) && (model.Report.LoadState != LoadState.Cancelled)) && model.Report.AllowGalleyMode);
      SetZoomMode = new DelegateCommand<ZoomMode>(mode =>
      {
        if (model.CurrentPane.ViewType == ViewType.MultiPage)
          model.CurrentPane.ViewType = ViewType.SinglePage;
        // Going from one fit mode to another passes through Free first, for example FitPage → Free
        // → FitWidth, so the mode really changes twice.
        if ((IsFitPage || IsFitWidth) && mode != ZoomMode.Free)
          model.CurrentPane.ZoomMode = ZoomMode.Free;
        model.CurrentPane.ZoomMode = mode;
      }, mode => IsUIEnabled && Enum.IsDefined(typeof(ZoomMode), mode));
      // CurrentPageIndex is nullable, and a null index makes these comparisons false, so
      // navigation is off with no current page. Next and last use the throttled count.
      GoFirstPage = new DelegateCommand(() => { model.CurrentPane.CurrentPageIndex = 0; }, () => model.CurrentPane.CurrentPageIndex > 0);
      GoPreviousPage = new DelegateCommand(() => { model.CurrentPane.CurrentPageIndex = model.CurrentPane.CurrentPageIndex - 1; }, () => model.CurrentPane.CurrentPageIndex > 0);
      GoNextPage = new DelegateCommand(() => { model.CurrentPane.CurrentPageIndex = model.CurrentPane.CurrentPageIndex + 1; }, () => model.CurrentPane.CurrentPageIndex < PageCountInternal - 1);
      GoLastPage = new DelegateCommand(() => { model.CurrentPane.CurrentPageIndex = PageCountInternal - 1; }, () => model.CurrentPane.CurrentPageIndex < PageCountInternal - 1);
      GoHistoryBack = new DelegateCommand(() => { model.CurrentPane.CurrentPageIndex = model.CurrentPane.History.Previous; }, () => model.CurrentPane.History.HasPrevious);
      GoHistoryNext = new DelegateCommand(() => { model.CurrentPane.CurrentPageIndex = model.CurrentPane.History.Next; }, () => model.CurrentPane.History.HasNext);
      // Looked up once. When it is null, Print stays disabled.
      IPrintService printService = context.ServiceContainer.GetService<IPrintService>();
      Print = new DelegateCommand(() =>
      {
        try
        {
          if (printService != null && !model.IsDashboard)
          {
            printService.Print(
              model.Document,
              model.Report,
              context,
              model.PrintingSettings);
          }
        }
        catch (SystemException exc)
        {
          model.HandleError(exc);
        }
      }, () => printService != null && printService.CanPrint && model.Document.PageCount.HasValue && model.Document.PageCount.Value > 0 && !model.Report.GalleyMode);
      DisplayFindDialog = new DelegateCommand(() => { model.IsFindDialogVisible = true; }, () => IsUIEnabled);
      // Hides the sidebar when the contents tab is already showing, otherwise shows it on that
      // tab.
      ToggleTOC = new DelegateCommand(() =>
      {
        if (model.IsSidebarVisible && model.ActiveSidebarPane == SidebarTabs.Toc)
          model.IsSidebarVisible = false;
        else
        {
          model.IsSidebarVisible = true;
          model.ActiveSidebarPane = SidebarTabs.Toc;
        }
      }, () => TocEnabled);
      // No action is attached.
      OpenReport = new DelegateCommand(() => { });
      ToggleFindPanel = new DelegateCommand(() =>
      {
        // Flips visibility and always selects Search, even when hiding.
        model.IsSidebarVisible = !model.IsSidebarVisible;
        model.ActiveSidebarPane = SidebarTabs.Search;
      });
      ToggleSortAndFilter = new DelegateCommand(() =>
      {
        if (model.IsSidebarVisible && model.ActiveSidebarPane == SidebarTabs.Interactivity)
          model.IsSidebarVisible = false;
        else
        {
          model.IsSidebarVisible = true;
          model.ActiveSidebarPane = SidebarTabs.Interactivity;
        }
      }, () => SortAndFilterAvailable);
      // Only sets the flag; nothing here clears it.
      FocusOnPageNumber = new DelegateCommand(() => { PageNumberHasFocus = true; }, () => true);
      SetMouseMode = new DelegateCommand<MouseMode>(mode => { model.CurrentPane.MouseMode = mode; }, mode => IsUIEnabled);
      // Looked up once. CanExecute reads the selection before it checks for a null service.
      ICopySelectionService cps = context.ServiceContainer.GetService<ICopySelectionService>();
      CopySelection = new DelegateCommand(() => { cps.CopySelection(model.Document.CurrentSelection); }, () => !model.Document.CurrentSelection.IsEmpty && cps != null);
      // Reuses the model's own command, so its enabled state is managed by the model.
      BackToParentReport = model.BackToParent;
      // No CanExecute condition is given, so touch mode can change even when the UI is disabled.
      SetTouchMode = new DelegateCommand<TouchMode>(touchMode => { model.TouchMode = touchMode; });
    }
  }
}
