/*
 * Static translations between the report type enums of the wizard, the designer, the
 * report-from-image settings and the DDR report model. Each method is a switch whose unlisted
 * values fall back to a multi-section RDL type, so several mappings lose information and cannot be
 * reversed.
 */
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal static class ReportTypeMapper
    {
        /// <summary>
        /// SampleReports maps to SampleReport; every value not listed becomes RdlMultiSection.
        /// </summary>
        internal static ReportWizardReportType MapReportType(ReportTypes reportType)
        {
            switch(reportType)
            {
                case ReportTypes.RdlDashboard:
                    return ReportWizardReportType.RdlDashboard;
                case ReportTypes.Page:
                    return ReportWizardReportType.Page;
                case ReportTypes.Section:
                    return ReportWizardReportType.Section;
                case ReportTypes.SampleReports:
                    return ReportWizardReportType.SampleReport;
                default:
                    return ReportWizardReportType.RdlMultiSection;
            }
        }

        /// <summary>
        /// No designer value maps to SampleReport or ReportFromImage; values not listed become
        /// RdlMultiSection.
        /// </summary>
        internal static ReportWizardReportType MapReportWizardType(DesignerReportType reportType)
        {
            switch (reportType)
            {
                case DesignerReportType.RdlDashboard:
                    return ReportWizardReportType.RdlDashboard;
                case DesignerReportType.Page:
                    return ReportWizardReportType.Page;
                case DesignerReportType.Section:
                    return ReportWizardReportType.Section;
                default:
                    return ReportWizardReportType.RdlMultiSection;
            }
        }

        /// <summary>
        /// Page becomes Fpl, while RDLX and anything else become CplMultiSection. For the same
        /// input this gives the same result as the MapDdrReportType overload below.
        /// </summary>
        internal static ReportType MapReportFromImageReportType(ReportFromImageReportType reportType)
        {
            switch (reportType)
            {
                case ReportFromImageReportType.Page:
                    return ReportType.Fpl;
                case ReportFromImageReportType.RDLX:
                    return ReportType.CplMultiSection;
                default:
                    return ReportType.CplMultiSection;
            }
        }

        internal static ReportWizardReportType MapReportFromImageReportTypeToWizardType(ReportFromImageReportType reportType)
        {
            switch (reportType)
            {
                case ReportFromImageReportType.Page:
                    return ReportWizardReportType.Page;
                case ReportFromImageReportType.RDLX:
                    return ReportWizardReportType.RdlMultiSection;
                default:
                    return ReportWizardReportType.RdlMultiSection;
            }
        }

        /// <summary>
        /// Section, SampleReport and ReportFromImage are not listed, so they also give
        /// CplMultiSection. Only RdlDashboard and Page map to other types.
        /// </summary>
        internal static ReportType MapDdrReportType(ReportWizardReportType reportType)
        {
            switch (reportType)
            {
                case ReportWizardReportType.RdlDashboard:
                    return ReportType.CplDashboard;
                case ReportWizardReportType.Page:
                    return ReportType.Fpl;
                case ReportWizardReportType.RdlMultiSection:
                default:
                    return ReportType.CplMultiSection;
            }
        }

        internal static ReportType MapDdrReportType(ReportFromImageReportType reportType)
        {
            switch (reportType)
            {
                case ReportFromImageReportType.Page:
                    return ReportType.Fpl;
                case ReportFromImageReportType.RDLX:
                default:
                    return ReportType.CplMultiSection;
            }
        }

        /// <summary>
        /// Example round trip: Section maps to DesignerReportType.Section and back to Section
        /// through MapReportWizardType. SampleReport becomes RdlMultiSection and does not come
        /// back.
        /// </summary>
        internal static DesignerReportType MapDesignerReportType(ReportWizardReportType reportType)
        {
            switch (reportType)
            {
                case ReportWizardReportType.RdlDashboard:
                    return DesignerReportType.RdlDashboard;
                case ReportWizardReportType.Page:
                    return DesignerReportType.Page;
                case ReportWizardReportType.Section:
                    return DesignerReportType.Section;
                default:
                    return DesignerReportType.RdlMultiSection;
            }
        }

        /// <summary>
        /// Matches MapReportFromImageReportTypeToWizardType followed by the other overload. Page
        /// gives Page both ways, and RDLX gives RdlMultiSection both ways.
        /// </summary>
        internal static DesignerReportType MapDesignerReportType(ReportFromImageReportType reportType)
        {
            switch (reportType)
            {
                case ReportFromImageReportType.Page:
                    return DesignerReportType.Page;
                case ReportFromImageReportType.RDLX:
                default:
                    return DesignerReportType.RdlMultiSection;
            }
        }
    }
}
