/*
 * Gives query code the connection settings and lookup of sheets, named ranges and tables by name.
 */
using GrapeCity.Documents.Excel;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal
{
	internal interface IExcelWorkbookSource
	{
		ExcelConnectionStringBuilder ConnectionStringBuilder { get; }
		IWorksheet GetSheetByName(string name);
		IRange GetRangeByName(string name);
		IRange GetTableRangeByName(string name);
	}
}
