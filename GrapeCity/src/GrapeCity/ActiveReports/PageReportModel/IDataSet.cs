using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A data set of the report: its query (or shared data set) and its filters.
	/// </summary>
	public interface IDataSet : IBaseDataSet, IReportComponent
	{
		/// <summary>The query that gets the data.</summary>
		Query Query { get; set; }

		/// <summary>The shared data set the data comes from, if any.</summary>
		SharedDataSet SharedDataSet { get; set; }

		/// <summary>The filters applied to the data.</summary>
		IList<Filter> Filters { get; }
	}
}
