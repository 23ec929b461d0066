namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A nested data set (of a JSON or XML source) inside a data set.
	/// </summary>
	internal interface IChildDataSet : IBaseDataSet
	{
		/// <summary>The data sets nested in this one.</summary>
		ChildDataSetCollection ChildDataSets { get; }
	}
}
