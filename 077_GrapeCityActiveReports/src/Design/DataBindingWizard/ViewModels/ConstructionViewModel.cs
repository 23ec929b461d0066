/*
 * Three wizard enums. The first names the kind of report built: section, page, RDL multi-section,
 * RDL dashboard or a sample report. The second names the item to place: table, tablix or chart.
 * The third is a validation result, where None means no error and InvalidCaption flags the
 * caption.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Constructor;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotificationMessageTypes;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotifyingMessages;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal enum ReportWizardReportType
    {
        Section,
        Page,
        RdlMultiSection,
        RdlDashboard,
        SampleReport
    }

	internal enum ReportItemType
	{
		Table,
		Tablix,
		Chart
	}

    internal enum ValidationErrorCode
    {
        None,
        InvalidCaption
    }
}
