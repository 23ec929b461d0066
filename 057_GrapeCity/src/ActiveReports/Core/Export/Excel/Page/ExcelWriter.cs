using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page
{
	/// <summary>
	/// The data export's Excel output: each table the report visitor finds goes to a sheet; disposing the writer
	/// completes the file.
	/// </summary>
	internal abstract class ExcelWriter : IExportContext, IDisposable
	{
		public abstract void WriteTable(string name, object[] header, IEnumerable<object[]> rows);

		public abstract void Dispose();
	}
}
