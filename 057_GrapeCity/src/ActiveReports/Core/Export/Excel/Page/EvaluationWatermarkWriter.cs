using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page
{
	/// <summary>
	/// Writes the evaluation message into each sheet of an unlicensed data export: in the first row, above the column
	/// names, or in the row after the last record.
	/// </summary>
	internal sealed class EvaluationWatermarkWriter : ExcelWriter
	{
		private readonly ExcelWriter _writer;
		private readonly string _message;
		private readonly bool _top;

		public EvaluationWatermarkWriter(ExcelWriter writer, string message, bool top)
		{
			_writer = writer;
			_message = message;
			_top = top;
		}

		public override void WriteTable(string name, object[] header, IEnumerable<object[]> rows)
		{
			if (_top)
				_writer.WriteTable(name, new object[] { _message }, new[] { header }.Concat(rows));
			else
				_writer.WriteTable(name, header, rows.Concat(new[] { new object[] { _message } }));
		}

		public override void Dispose()
		{
			_writer.Dispose();
		}
	}
}
