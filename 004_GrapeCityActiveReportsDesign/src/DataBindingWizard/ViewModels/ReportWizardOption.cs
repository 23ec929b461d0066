
/*
 * Value type describing one report type button in the new-report dialog: the report type, whether
 * it is enabled (true by default) and an optional hint.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal struct ReportWizardOption
    {
        public ReportWizardReportType ReportType;
        public bool Enabled;
        public WizardButtonHint? Hint;

        public ReportWizardOption(ReportWizardReportType reportType, bool enabled = true, WizardButtonHint? hint = null)
        {
            ReportType = reportType;
            Enabled = enabled;
            Hint = hint;
        }
    }
}
