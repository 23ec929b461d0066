namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	/// <summary>
	/// Section is zero; ReportFromImage is five; Unknown means no type is chosen.
	/// </summary>
	internal enum ReportWizardReportType
	{
		Section,
		Page,
		RdlMultiSection,
		RdlDashboard,
		SampleReport,
		ReportFromImage,
		Unknown,
	}
}
