namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	/// <summary>
	/// Section is zero; ReportFromImage, the last member, is five.
	/// </summary>
	internal enum ReportWizardReportType
	{
		Section,
		Page,
		RdlMultiSection,
		RdlDashboard,
		SampleReport,
		ReportFromImage,
	}
}
