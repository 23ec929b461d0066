using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Creates the text metrics provider that measures the report's text (written from its callers,
	/// SectionReport and WinCoreTools, and its implementation, Win.Services.RTextMetricsFactory).
	/// </summary>
	public interface IMetricsProvider
	{
		ITextMetricsProvider CreateMetricsProvider();
	}
}
