using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Asks the user for the report's parameters (written from its caller, SectionReport, and its
	/// implementation, Win.Services.WinFormsUiService).
	/// </summary>
	public interface IUiService
	{
		bool PromptParameters(ParameterCollection parameters);
	}
}
