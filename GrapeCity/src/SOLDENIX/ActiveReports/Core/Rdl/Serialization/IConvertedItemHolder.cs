namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Holds a readable and writable ReportItem in ConvertedItem.
	/// </summary>
	internal interface IConvertedItemHolder
	{
		ReportItem ConvertedItem { get; set; }
	}
}
