namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller (CellRange2.GetDelayedContext): a cell range kept for content written into it later.
	/// </summary>
	internal interface IDelayedContext
	{
	}
}
