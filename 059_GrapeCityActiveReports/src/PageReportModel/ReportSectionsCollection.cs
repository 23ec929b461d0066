using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a collection of <see cref="GrapeCity.ActiveReports.PageReportModel.ReportSection"/> objects.
	/// </summary>
	public class ReportSectionsCollection : System.Collections.ObjectModel.ObservableCollection<ReportSection>
	{
	}
}
