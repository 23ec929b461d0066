/*
 * View model that wraps one ViewerModel and builds its child view models from the same application
 * context and model: toolbar, sidebar, two report panes, find dialog and error pane. Most
 * properties read or write straight through to the model. Properties derived from model values
 * re-raise change notifications when those values change. The Load command creates a report for
 * the loader's format and loads it. It then swaps the report in as the current one, disposing the
 * previous report, and sends any exception to the model's error handling. Dispose resets the
 * document, disposes the current report and drops the model.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.Viewer.Common.ViewModel
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ViewerViewModel : ActiveModel, IDisposable
    {
        /// <summary>
        /// Shared state: every child view model receives this same instance, and the view-model
        /// properties below are thin views over it.
        /// </summary>
        public ViewerModel Model { get; private set; }

        public ErrorPaneViewModel ErrorPane { get; private set; }

        public ViewerViewModel(IApplicationContext applicationContext, ViewerModel model)
        {
            // Both checks run before any child view model is created, so a failed construction
            // builds none of them.
            if (applicationContext == null)
            {
                throw new ArgumentNullException(nameof(applicationContext));
            }

            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            ErrorPane = new ErrorPaneViewModel(model, applicationContext);

            Model = model;
            // Listeners are wired only outside a design tool. In a designer, the derived
            // properties raise no PropertyChanged when the model changes.
            if (DesignModeDetector.NotInDesignTool)
            {
                SubscribeToModelChanges();
            }
            
            // CreateToolbar is virtual and is called from this constructor, so an override runs
            // before the derived class's own constructor body has run.
            CreateToolbar(applicationContext, model);
            Sidebar = new SidebarViewModel(applicationContext, model);
            PrimaryReportPane = new ReportPaneViewModel(applicationContext, Model.PrimaryPane, model);
            SecondaryReportPane = new ReportPaneViewModel(applicationContext, Model.SecondaryPane, model);
            FindDialog = new FindDialogViewModel(model);
            // applicationContext is captured by the lambda because it is not kept in a field. Both
            // commands report that they can always execute.
            Load = new DelegateCommand<IDocumentLoader>(@params => LoadImpl(@params, applicationContext), s => true);
            SetReport = new DelegateCommand<ReportModelBase>(SetReportImpl, s => true);
            CancelLoad = DelegateCommand.NullCommand;
        }

        /// <summary>
        /// Override point for the toolbar; Toolbar's protected setter lets a derived class assign
        /// its own instance here.
        /// </summary>
        protected virtual void CreateToolbar(IApplicationContext applicationContext, ViewerModel model)
        {
            Toolbar = new ToolbarViewModel(applicationContext, model);
        }
        
        private void SubscribeToModelChanges()
        {
            // Each listener raises PropertyChanged for the view-model property derived from that
            // model value. SidebarCollapsed inverts IsSidebarVisible, and IsDashboard drives two
            // properties at once.
            Model.Listen(m => m.IsSidebarVisible, () => RaisePropertyChanged(() => SidebarCollapsed));
            Model.Listen(m => m.IsPrimaryPaneSelected, () => RaisePropertyChanged(() => IsPrimaryPaneSelected));
            Model.Listen(m => m.ShowWaitMessage, () => RaisePropertyChanged(() => ShowWaitMessage));
            Model.Listen(m => m.IsDashboard, () =>
            {
                RaisePropertyChanged(() => IsActiveSecondaryViewSplitter);
                RaisePropertyChanged(() => IsActiveSecondaryViewArea);
            });
        }

        public FindDialogViewModel FindDialog { get; private set; }

        public SidebarViewModel Sidebar { get; private set; }

        public ToolbarViewModel Toolbar { get; protected set; }

        public ReportPaneViewModel PrimaryReportPane { get; private set; }

        public ReportPaneViewModel SecondaryReportPane { get; private set; }

        public bool AnnotationDropDownVisible
        {
            get
            {
                return Model.AnnotationDropDownVisible;
            }
            set
            {
                Model.AnnotationDropDownVisible = value;
            }
        }

        public bool MouseModeButtonsVisible
        {
            get
            {
                return Model.MouseModeButtonsVisible;
            }
            set
            {
                Model.MouseModeButtonsVisible = value;
            }
        }

        public TouchModeButtonVisibility TouchModeButtonVisibility
        {
            get
            {
                return Model.TouchModeButtonVisibility;
            }
            set
            {
                Model.TouchModeButtonVisibility = value;
            }
        }

        /// <summary>
        /// Copied onto the new report's NumberOfPages in LoadImpl. A later change does not reach a
        /// report that is already loaded.
        /// </summary>
        public int NumberOfPagesToLoad
        {
            get;
            set; 
        }

        /// <summary>
        /// Only for unit test
        /// </summary>
        internal ViewerModel Model_ForTests
        {
            get
            {
                return Model;
            }
        }

        internal bool IsDebugBuild
        {
            get
            {
                return false;
            }
        }

        public IDelegateCommand Load { get; private set; }

        public IDelegateCommand SetReport { get; private set; }

        public IDelegateCommand CancelLoad { get; private set; }

        /// <summary>
        /// Inverted view of Model.IsSidebarVisible: setting true hides the sidebar.
        /// </summary>
        public bool SidebarCollapsed
        {
            get
            {
                return !Model.IsSidebarVisible;
            }

            set
            {
                Model.IsSidebarVisible = !value;
            }
        }

        public bool IsPrimaryPaneSelected
        {
            get
            {
                return Model.IsPrimaryPaneSelected;
            }

            set
            {
                Model.IsPrimaryPaneSelected = value;
            }
        }

        public bool IsFplDocumentOpened()
        {
            // The as-cast makes a null or non-RDL report return false rather than throw.
            var rdlReport = Model.Report as RdlReport;
            return rdlReport != null && rdlReport.IsFplReport();
        }

        internal bool IsDashboardDocumentOpened()
        {
            return Model.Report != null && Model.Report.ViewerType == ViewerType.Dashboard;
        }

        internal bool IsSectionDocumentOpened()
        {
            // RPX and RDF reports are both handled through RdfDocumentReportBase. Either counts as
            // a section document only once its Document is non-null.
            RdfDocumentReportBase reportRdfBase = null;
            if (Model.Report is RpxReport)
                reportRdfBase = (RpxReport)Model.Report;
            else if (Model.Report is RdfDocumentReport)
                reportRdfBase = (RdfDocumentReport)Model.Report;
            return reportRdfBase != null && reportRdfBase.Document != null;
        }

        public OpenedReport OpenedReport
        {
            get
            {
                if (Model == null || Model.Report == null)
                    return OpenedReport.None;

                // Checks run in this order and the first match wins. A report matching none falls
                // back to Cpl; for example, an RPX report whose Document is still null gives Cpl,
                // not Section.
                var result = OpenedReport.Cpl;
                if (IsFplDocumentOpened())
                    result = OpenedReport.Fpl;
                else if (IsDashboardDocumentOpened())
                    result = OpenedReport.Dashboard;
                else if (IsSectionDocumentOpened())
                    result = OpenedReport.Section;

                return result;
            }
        }

        /// <summary>
        /// Errors from a previous attempt are cleared first. Any exception from creating, loading
        /// or installing the report goes to Model.HandleError instead of leaving the command.
        /// </summary>
        private void LoadImpl(IDocumentLoader input, IApplicationContext context)
        {
            try
            {
                Model.ClearErrors();

                // The loader's DocumentFormat decides which concrete report the context creates.
                var newReport = context.CreateReport(input.DocumentFormat);
                newReport.NumberOfPages = NumberOfPagesToLoad;

                LoadReport(input, newReport);
            }
            catch (Exception ex)
            {
                Model.HandleError(ex);
            }
        }

        /// <summary>
        /// Override point. The base loads the document into the new report, then installs it as the
        /// current report through SetReportImpl.
        /// </summary>
        protected virtual void LoadReport(IDocumentLoader input, ReportModelBase report)
        {
            report.Load(input);
            SetReportImpl(report);
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Used by XAML")]
        public bool ShowWaitMessage
        {
            get
            {
                return Model.ShowWaitMessage;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Used by XAML")]
        public bool IsActiveSecondaryViewSplitter
        {
            get { return !Model.IsDashboard; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Used by XAML")]
        public bool IsActiveSecondaryViewArea
        {
            get{ return !Model.IsDashboard; }
        }


        #region Animation
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        private int _sidebarWidth = 0;
        public int SidebarWidth
        {
            get { return _sidebarWidth; }
            set
            {
                _sidebarWidth = value;
                RaisePropertyChanged(() => SidebarWidth);
            }
        }

        #endregion

        /// <summary>
        /// Resets the document and the drill history before the swap. The outgoing report is
        /// disposed unless it is the NullReport placeholder, which this method never disposes.
        /// </summary>
        private void SetReportImpl(ReportModelBase report)
        {
            Model.Document = DocumentModel.NullInstance;
            Model.ClearDrillHistory();
            if (Model.Report != ReportModelBase.NullReport)
            {
                this.Model.Report.Dispose();
                this.Model.Report = ReportModelBase.NullReport;
            }
            Model.Report = report;

            // An auto-run report whose Run command can execute starts at once. Otherwise a report
            // with parameters opens the sidebar on the Parameters tab. Any other report is only
            // installed.
            if (report.AutoRun && report.Run != null && report.Run.CanExecute(null))
            {
                report.Run.Execute(null);
            }
            else if (report.HasParameters)
            {
                Model.ActiveSidebarPane = SidebarTabs.Parameters;
                Model.IsSidebarVisible = true;
            }
        }

        /// <summary>
        /// Disposes whatever report is current, since only null is skipped. Model is then set to
        /// null, after which OpenedReport returns None.
        /// </summary>
        public void Dispose()
        {
            Model.Document = DocumentModel.NullInstance;
            if(Model.Report != null)
                Model.Report.Dispose();
            Model = null;
        }
    }
}
