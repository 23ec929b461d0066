namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>Written from its caller: the base of the page export's worksheet (ExcelWorksheet).</summary>
	internal abstract class WorksheetBase2
	{
	}
}
