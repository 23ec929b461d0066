using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page
{
	/// <summary>
	/// Takes the data tables that <see cref="ReportVisitor"/> finds in a rendered report: the CSV context writes each to
	/// its own file, the Excel writers each to a sheet.
	/// </summary>
	internal interface IExportContext
	{
		/// <summary>Writes one table: its name, its column names and its rows of values.</summary>
		void WriteTable(string name, object[] header, IEnumerable<object[]> rows);
	}
}
