using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Converts report kinds between designer parts. Every mapping falls back to RdlMultiSection,
    /// or its counterpart, for any kind it does not name.
    /// </summary>
    internal static class ReportTypeMapper
    {
        /// <summary>
        /// SampleReport and unlisted ReportTypes values all become RdlMultiSection.
        /// </summary>
        internal static ReportWizardReportType MapReportType(ReportTypes reportType)
        {
            return reportType switch
            {
                ReportTypes.RdlDashboard => ReportWizardReportType.RdlDashboard,
                ReportTypes.Page => ReportWizardReportType.Page,
                ReportTypes.Section => ReportWizardReportType.Section,
                _ => ReportWizardReportType.RdlMultiSection
            };
        }

        internal static ReportWizardReportType MapReportWizardType(DesignerReportType designerReportType)
        {
            return designerReportType switch
            {
                DesignerReportType.RdlDashboard => ReportWizardReportType.RdlDashboard,
                DesignerReportType.Page => ReportWizardReportType.Page,
                DesignerReportType.Section => ReportWizardReportType.Section,
                _ => ReportWizardReportType.RdlMultiSection
            };
        }

        /// <summary>
        /// Section has no case of its own here and maps to CplMultiSection, just as RdlMultiSection
        /// and SampleReport do.
        /// </summary>
        internal static ReportType MapDdrReportType(ReportWizardReportType reportWizardType)
        {
            return reportWizardType switch
            {
                ReportWizardReportType.Page => ReportType.Fpl,
                ReportWizardReportType.RdlDashboard => ReportType.CplDashboard,
                _ => ReportType.CplMultiSection
            };
        }

        /// <summary>
        /// SampleReport maps to RdlMultiSection, so a round trip through MapReportWizardType does
        /// not restore it.
        /// </summary>
        internal static DesignerReportType MapDesignerReportType(ReportWizardReportType reportWizardType)
        {
            return reportWizardType switch
            {
                ReportWizardReportType.RdlDashboard => DesignerReportType.RdlDashboard,
                ReportWizardReportType.Page => DesignerReportType.Page,
                ReportWizardReportType.Section => DesignerReportType.Section,
                _ => DesignerReportType.RdlMultiSection
            };
        }
    }
}
