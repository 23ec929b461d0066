/*
 * Loads a newly created report into the designer once the data source wizard finishes, choosing
 * the path by the wizard model's report type. Section reports are opened as a new blank report and
 * marked dirty. RPL, RDL and Page reports are built by the IReportBuilder, changed by the supplied
 * initializer, then serialized and loaded through ReportLoaderBase.LoadReport. The loaded callback
 * runs after every branch, including unlisted types that load nothing.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Action = global::System.Action;
    internal sealed class WizardReportLoader : ReportLoaderBase
    {
        private IReportBuilder reportBuilder;

        private Action onLoaded;

        /// <summary>
        /// This callback receives the report model, the wizard model and the designer host, and
        /// applies the wizard's choices before the report is saved.
        /// </summary>
        private Action<Report, DataSourceWizardModel, IServiceProvider> initializeReport;

        public WizardReportLoader(IReportBuilder builder, DataSourceWizardModel wizardModel, Action loadedCallback, Action<Report, DataSourceWizardModel, IServiceProvider> reportInitializer) : base(wizardModel)
        {
            reportBuilder = builder;
            onLoaded = loadedCallback;
            initializeReport = reportInitializer;
        }

        internal override void Load(Designer designer)
        {
            object object0;
            DesignerReportType designerReportType;
            switch (WizardModel.ReportType)
            {
                case ReportWizardReportType.Section:
                    LoadSectionReport(designer);
                    break;
                case ReportWizardReportType.RPL:
                case ReportWizardReportType.RDL:
                case ReportWizardReportType.Page:
                    object0 = reportBuilder.Build(WizardModel.ReportType);
                    designerReportType = ReportTypeMapper.MapDesignerReportType(WizardModel.ReportType);
                    // The builder's result is passed on as object and checked as a PageReport in
                    // LoadPageOrRdlxReport.
                    LoadPageOrRdlxReport(object0, designerReportType, designer);
                    break;
                default:
                    break;
            }

            onLoaded();
        }

        private void LoadPageOrRdlxReport(object report, DesignerReportType reportType, Designer designer)
        {
            // If the builder returns anything other than a PageReport, an exception is thrown.
            PageReport pageReport0 = report as PageReport;
            if (pageReport0 == null)
            {
                throw new Exception("pageReport");
            }

            // Initialization must come before LoadReport, because LoadReport serializes the report
            // and changes made later would not reach the designer.
            initializeReport(pageReport0.Report, WizardModel, designer.DesignerHost);
            LoadReport(reportType, designer, pageReport0.Save);
        }

        private void LoadSectionReport(Designer designer)
        {
            designer.NewReport(DesignerReportType.Section);
            // Marking the report dirty makes the new section report count as unsaved.
            designer.IsDirty = true;
        }
    }
}
