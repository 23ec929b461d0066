using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A collection of page report sections.
	/// </summary>
	public class ReportSectionsCollection : ObservableCollection<ReportSection>
	{
	}
}
