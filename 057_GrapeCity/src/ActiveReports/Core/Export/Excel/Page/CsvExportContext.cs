using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page
{
	/// <summary>
	/// Writes each table of the data export to its own CSV text, asking the export's callback for a writer by the
	/// table's name; the callback's caller owns and flushes the writers.
	/// </summary>
	internal sealed class CsvExportContext : IExportContext, IDisposable
	{
		private readonly Func<string, TextWriter> _streams;
		private readonly DataCsvSettings _settings;
		private readonly ITextLayoutService _formatter;

		public CsvExportContext(Func<string, TextWriter> streams, DataCsvSettings settings, ITextLayoutService formatter)
		{
			_streams = streams;
			_settings = settings;
			_formatter = formatter;
		}

		public void WriteTable(string name, object[] header, IEnumerable<object[]> rows)
		{
			var writer = _streams(name);
			var lines = _settings.NoHeader ? rows : new[] { header }.Concat(rows);
			bool first = true;
			foreach (var row in lines)
			{
				if (!first)
					writer.Write(_settings.RowsDelimiter);
				first = false;
				writer.Write(string.Join(_settings.ColumnsDelimiter, row.Select(Format)));
			}
		}

		private string Format(object value)
		{
			if (value == null || value is DBNull || value is GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError)
				return string.Empty;
			var str = value as string;
			if (str == null)
			{
				if (value is DateTime && !string.IsNullOrWhiteSpace(_settings.DateTimeFormat))
					str = _formatter.Format(value, _settings.DateTimeFormat);
				else if (value.IsNumber() && !string.IsNullOrWhiteSpace(_settings.NumericFormat))
					str = _formatter.Format(value, _settings.NumericFormat);
				else
					str = Convert.ToString(value, _formatter.CurrentCulture ?? CultureInfo.InvariantCulture);
			}
			var quote = _settings.QuotationSymbol;
			if (!string.IsNullOrEmpty(quote) && (str.Contains(_settings.ColumnsDelimiter) || str.Contains(_settings.RowsDelimiter) || str.Contains(quote)))
				str = quote + str.Replace(quote, quote + quote) + quote;
			return str;
		}

		public void Dispose()
		{
		}
	}
}
