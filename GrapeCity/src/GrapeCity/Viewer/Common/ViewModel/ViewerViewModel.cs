using System;
using System.Linq.Expressions;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.Viewer.Common.ViewModel
{
  public class ViewerViewModel : ActiveModel, IDisposable
  {
    public ViewerModel? Model { get; private set; }

    public FindDialogViewModel FindDialog { get; private set; }
    public SidebarViewModel? Sidebar { get; private set; }
    public ToolbarViewModel Toolbar { get; protected set; }
    public ErrorPaneViewModel ErrorPane { get; private set; }

    public ReportPaneViewModel? PrimaryReportPane { get; private set; }
    public ReportPaneViewModel? SecondaryReportPane { get; private set; }

    public bool AnnotationDropDownVisible
    {
      get { return Model!.AnnotationDropDownVisible; }
      set { Model!.AnnotationDropDownVisible = value; }
    }

    public bool MouseModeButtonsVisible
    {
      get { return Model!.MouseModeButtonsVisible; }
      set { Model!.MouseModeButtonsVisible = value; }
    }

    public TouchModeButtonVisibility TouchModeButtonVisibility
    {
      get { return Model!.TouchModeButtonVisibility; }
      set { Model!.TouchModeButtonVisibility = value; }
    }

    public int NumberOfPagesToLoad { get; set; }

    internal ViewerModel Model_ForTests => Model;

    internal bool IsDebugBuild
    {
      get
      {
#if DEBUG
        return true;
#else
        return false;
#endif
      }
    }

    public ViewerViewModel(IApplicationContext applicationContext, ViewerModel model)
    {
      if (applicationContext == null)
        throw new ArgumentNullException(nameof(applicationContext));
      if (model == null)
        throw new ArgumentNullException(nameof(model));

      ErrorPane = new ErrorPaneViewModel(model, applicationContext);

      Model = model;
      if (GrapeCity.ActiveReports.Viewer.Common.Internal.DesignToolState.NotInDesignTool)
        SubscribeToModelChanges();
      CreateToolbar(applicationContext, model);
      Sidebar = new SidebarViewModel(applicationContext, model);
      PrimaryReportPane = new ReportPaneViewModel(applicationContext, Model.PrimaryPane, model);
      SecondaryReportPane = new ReportPaneViewModel(applicationContext, Model.SecondaryPane, model);
      FindDialog = new FindDialogViewModel(model);

      Load = new DelegateCommand<IDocumentLoader>(@params => LoadImpl(@params, applicationContext), s => true);
      SetReport = new DelegateCommand<ReportModelBase>(SetReportImpl, s => true);
      CancelLoad = DelegateCommand.NullCommand;
    }

    protected virtual void CreateToolbar(IApplicationContext applicationContext, ViewerModel model)
    {
      Toolbar = new ToolbarViewModel(applicationContext, model);
    }

    private void SubscribeToModelChanges()
    {
      Model!.Listen(m => m.IsSidebarVisible, () => RaisePropertyChanged(() => SidebarCollapsed));
      Model!.Listen(m => m.IsPrimaryPaneSelected, () => RaisePropertyChanged(() => IsPrimaryPaneSelected));
      Model!.Listen(m => m.ShowWaitMessage, () => RaisePropertyChanged(() => ShowWaitMessage));
      Model!.Listen(m => m.IsDashboard, () =>
      {
        RaisePropertyChanged(() => IsActiveSecondaryViewSplitter);
        RaisePropertyChanged(() => IsActiveSecondaryViewArea);
      });
    }

    public IDelegateCommand Load { get; private set; }
    public IDelegateCommand SetReport { get; private set; }
    public IDelegateCommand CancelLoad { get; private set; }

    public bool SidebarCollapsed
    {
      get { return !Model!.IsSidebarVisible; }
      set { Model!.IsSidebarVisible = !value; }
    }

    public bool IsPrimaryPaneSelected
    {
      get { return Model!.IsPrimaryPaneSelected; }
      set { Model!.IsPrimaryPaneSelected = value; }
    }

    public bool IsFplDocumentOpened()
    {
      return Model!.Report is RdlReport rdl && rdl.IsFplReport();
    }

    internal bool IsDashboardDocumentOpened()
    {
      return Model!.Report != null && Model!.Report.ViewerType == ViewerType.Dashboard;
    }

    internal bool IsSectionDocumentOpened()
    {
      RdfDocumentReportBase? report = null;
      if (Model!.Report is RpxReport)
        report = (RpxReport)Model!.Report;
      else if (Model!.Report is RdfDocumentReport)
        report = (RdfDocumentReport)Model!.Report;

      return report != null && report.Document != null;
    }

    public OpenedReport OpenedReport
    {
      get
      {
        if (Model == null || Model.Report == null)
          return OpenedReport.None;
        OpenedReport result = OpenedReport.Cpl;
        if (IsFplDocumentOpened())
          result = OpenedReport.Fpl;
        else if (IsDashboardDocumentOpened())
          result = OpenedReport.Dashboard;
        else if (IsSectionDocumentOpened())
          result = OpenedReport.Section;
        return result;
      }
    }

    private void LoadImpl(IDocumentLoader input, IApplicationContext context)
    {
      ReportModelBase report;
      try
      {
        Model!.ClearErrors();
        report = context.CreateReport(input.DocumentFormat);
        report.NumberOfPages = NumberOfPagesToLoad;
        LoadReport(input, report);
      }
      catch (Exception ex)
      {
        Model!.HandleError(ex);
      }
    }

    protected virtual void LoadReport(IDocumentLoader input, ReportModelBase report)
    {
      report.Load(input);
      SetReportImpl(report);
    }

    public bool ShowWaitMessage => Model!.ShowWaitMessage;

    public bool IsActiveSecondaryViewSplitter => !Model!.IsDashboard;
    public bool IsActiveSecondaryViewArea => !Model!.IsDashboard;

    public int SidebarWidth
    {
      get => _sidebarWidth;
      set
      {
        _sidebarWidth = value;
        RaisePropertyChanged(() => SidebarWidth);
      }
    }

    private int _sidebarWidth;

    private void SetReportImpl(ReportModelBase report)
    {
      Model!.Document = DocumentModel.NullInstance;
      Model!.ClearDrillHistory();
      if (Model!.Report != ReportModelBase.NullReport)
      {
        Model!.Report.Dispose();
        Model!.Report = ReportModelBase.NullReport;
      }

      Model!.Report = report;
      if (report.AutoRun && report.Run != null && report.Run.CanExecute(null))
        report.Run.Execute(null);
      else
      {
        if (report.HasParameters)
        {
          Model!.ActiveSidebarPane = SidebarTabs.Parameters;
          Model!.IsSidebarVisible = true;
        }
      }
    }

    public void Dispose()
    {
      Model!.Document = DocumentModel.NullInstance;
      Model!.Report?.Dispose();
      Model = null;
    }
  }

  public struct ViewTypeParameters
  {
    private readonly ViewType _viewType;
    private readonly int _rowsCount;
    private readonly int _columnsCount;

    public ViewTypeParameters(ViewType viewType, int rowsCount, int columnsCount)
    {
      _viewType = viewType;
      _rowsCount = rowsCount;
      _columnsCount = columnsCount;
    }

    public ViewTypeParameters(ViewType viewType) : this(viewType, 1, 1)
    { }

    public ViewType ViewType { get { return _viewType; } }

    public int RowsCount { get { return _rowsCount; } }

    public int ColumnsCount { get { return _columnsCount; } }
  }
}
