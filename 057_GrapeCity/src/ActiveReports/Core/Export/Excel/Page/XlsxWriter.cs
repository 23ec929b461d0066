using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.SpreadBuilder;
using XlsxLimits = GrapeCity.ActiveReports.Core.Export.Excel.Page.Records.WorksheetLimits.XlsxSizeConstants;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page
{
	/// <summary>
	/// Writes the data export's tables to an .xlsx workbook through the library's SpreadBuilder: a sheet a table, the
	/// column names in bold in the first row, numbers and dates as numbers; the workbook goes to the stream when the
	/// writer is disposed.
	/// </summary>
	internal sealed class XlsxWriter : ExcelWriter
	{
		private readonly Stream _stream;
		private readonly float _charactersPerInch;
		private readonly DataXlsxSettings _settings;
		private readonly Workbook _workbook = new Workbook();

		public XlsxWriter(Stream stream, float charactersPerInch, DataXlsxSettings settings)
		{
			_stream = stream;
			_charactersPerInch = charactersPerInch;
			_settings = settings;
			_workbook.FileFormat = GrapeCity.SpreadBuilder.FileFormat.Xlsx;
			_workbook.OpenXmlStandard = settings.OpenXmlStandard == GrapeCity.ActiveReports.Export.Excel.Page.OpenXmlStandard.Strict ? GrapeCity.SpreadBuilder.OpenXmlStandard.Strict : GrapeCity.SpreadBuilder.OpenXmlStandard.Transitional;
			_workbook.UseCompression = settings.UseCompression;
			_workbook.Author = settings.Author;
			_workbook.Security.ProtectedBy = settings.ProtectedBy;
			_workbook.Security.WritePassword = settings.WritePassword;
			_workbook.Security.ReadOnlyRecommended = settings.ReadOnlyRecommended;
		}

		public override void WriteTable(string name, object[] header, IEnumerable<object[]> rows)
		{
			var sheetName = SheetName(name);
			var sheet = _workbook.Sheets.AddNew();
			sheet.Name = sheetName;
			var widths = new Dictionary<short, int>();
			int row = 0;
			WriteRow(sheet, row++, header, widths, true);
			foreach (var values in rows)
			{
				if (row == XlsxLimits.MaxRowsCount - 1)
				{
					WriteRow(sheet, row, new object[] { _settings.TooManyRowsMessage }, widths, false);
					break;
				}
				WriteRow(sheet, row++, values, widths, false);
			}
			if (_charactersPerInch > 0)
			{
				foreach (var width in widths)
					sheet.SetColumnWidth(width.Key, (width.Value + 1) * 96f / _charactersPerInch);
			}
		}

		private void WriteRow(DDSheet sheet, int row, object[] values, Dictionary<short, int> widths, bool bold)
		{
			for (short column = 0; column < values.Length; column++)
			{
				var value = values[column];
				if (value == null || value is DBNull)
					continue;
				var cell = sheet.Cell(row, column);
				string text;
				if (value is DateTime date)
				{
					cell.SetValue(date.ToOADate());
					cell.NumberFormat = "yyyy-mm-dd hh:mm:ss";
					text = cell.NumberFormat;
				}
				else if (value.IsNumber())
				{
					cell.SetValue(Convert.ToDouble(value));
					text = Convert.ToString(value);
				}
				else
				{
					text = Convert.ToString(value);
					cell.SetValue(text);
				}
				if (bold)
					cell.FontBold = true;
				widths.TryGetValue(column, out var width);
				widths[column] = Math.Max(width, text.Length);
			}
			if (_settings.AutoRowsHeight)
				sheet.SetRowAutoSize(row, true);
		}

		/// <summary>A sheet name Excel takes: no []:*?/\ characters, at most 31 characters, unique in the workbook.</summary>
		private string SheetName(string name)
		{
			var baseName = new string((string.IsNullOrEmpty(name) ? "Sheet" : name).Select(c => "[]:*?/\\".IndexOf(c) >= 0 ? '_' : c).ToArray());
			var result = baseName.Length > 31 ? baseName.Substring(0, 31) : baseName;
			var existing = _workbook.Sheets.Cast<DDSheet>().Select(s => s.Name).ToList();
			for (int i = 2; existing.Contains(result, StringComparer.OrdinalIgnoreCase); i++)
			{
				var suffix = " " + i;
				result = (baseName.Length + suffix.Length > 31 ? baseName.Substring(0, 31 - suffix.Length) : baseName) + suffix;
			}
			return result;
		}

		public override void Dispose()
		{
			if (_workbook.Sheets.Count == 0)
				_workbook.Sheets.AddNew();
			_workbook.Save(_stream);
		}
	}
}
