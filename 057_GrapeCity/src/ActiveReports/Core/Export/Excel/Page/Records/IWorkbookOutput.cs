namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>Written from its caller: the output a page export's workbook (ExcelWorkbook) is saved through.</summary>
	internal interface IWorkbookOutput
	{
		void SaveToStream(System.IO.Stream stream, System.Uri uri);
	}
}
