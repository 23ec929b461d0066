using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GrapeCity.ActiveReports.Imports.Excel.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Color = System.Drawing.Color;
using Header = GrapeCity.ActiveReports.PageReportModel.Header;
using Page = GrapeCity.ActiveReports.PageReportModel.Page;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using Table = GrapeCity.ActiveReports.PageReportModel.Table;
using TableColumn = GrapeCity.ActiveReports.PageReportModel.TableColumn;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;

namespace GrapeCity.ActiveReports.Imports.Excel
{
	/// <summary>
	/// Converts the sheets of an Excel workbook (.xlsx) into page report definitions: each sheet's used cells become a
	/// table whose cells hold the cells' texts, merges, fonts, fills and alignment, sized by the sheet's columns and rows.
	/// </summary>
	public static class ExcelConverter
	{
		/// <summary>Names of the workbook's sheets, in workbook order.</summary>
		public static string[] GetSheets(FileInfo file)
		{
			using (var document = Open(file))
				return document.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.Name.Value).ToArray();
		}

		/// <summary>Converts the sheets to continuous-layout (RDL) reports: the tables stand in the body.</summary>
		public static Dictionary<string, Report> ConvertToRdl(FileInfo file, IEnumerable<string> sheets, bool mergeSheets, bool formulaAsText,
			Action<string, int, int> overallProgress = null, Func<int, bool> progress = null)
		{
			return Convert(file, sheets, mergeSheets, formulaAsText, false, overallProgress, progress);
		}

		/// <summary>Converts the sheets to fixed-page reports: the tables stand on the report's page.</summary>
		public static Dictionary<string, Report> ConvertToPage(FileInfo file, IEnumerable<string> sheets, bool mergeSheets, bool formulaAsText,
			Action<string, int, int> overallProgress = null, Func<int, bool> progress = null)
		{
			return Convert(file, sheets, mergeSheets, formulaAsText, true, overallProgress, progress);
		}

		private static SpreadsheetDocument Open(FileInfo file)
		{
			if (!file.Exists)
				throw new FileNotFoundException(file.FullName);
			try
			{
				return SpreadsheetDocument.Open(file.FullName, false);
			}
			catch (Exception e) when (!(e is IOException))
			{
				throw new ExcelImportException(e.Message);
			}
		}

		private static Dictionary<string, Report> Convert(FileInfo file, IEnumerable<string> sheets, bool mergeSheets, bool formulaAsText, bool fixedPage,
			Action<string, int, int> overallProgress, Func<int, bool> progress)
		{
			Trace.WriteLine(Strings.StartReportConversion);
			var result = new Dictionary<string, Report>();
			using (var document = Open(file))
			{
				var workbookPart = document.WorkbookPart;
				var names = new HashSet<string>(sheets ?? GetSheets(file));
				var selected = workbookPart.Workbook.Sheets.Elements<Sheet>().Where(s => names.Contains(s.Name.Value)).ToList();
				var converter = new SheetConverter(workbookPart, formulaAsText);
				Report merged = null;
				for (int i = 0; i < selected.Count; i++)
				{
					var sheet = selected[i];
					overallProgress?.Invoke(sheet.Name.Value, i, selected.Count);
					var report = mergeSheets ? merged ?? (merged = NewReport(Path.GetFileNameWithoutExtension(file.Name), fixedPage)) : NewReport(sheet.Name.Value, fixedPage);
					var table = converter.Convert((WorksheetPart)workbookPart.GetPartById(sheet.Id), progress);
					if (table == null)
					{
						Trace.TraceWarning(sheet.Name.Value + ": " + Strings.NoRows);
						continue;
					}
					AddTable(report, table);
					if (!mergeSheets)
						result[sheet.Name.Value] = report;
					if (progress != null && !progress(100))
						break;
				}
				if (merged != null && merged.Body.Height.ToInches() > 0)
					result[file.Name] = merged;
			}
			return result;
		}

		private static Report NewReport(string name, bool fixedPage)
		{
			var report = new Report { Name = ItemName(name) };
			report.Body.Height = new Length(0, Length.Unit.Inches);
			if (fixedPage)
			{
				var page = new FixedPage { Name = "FixedPage1" };
				page.Pages.Add(new Page());
				report.Body.ReportItems.Add(page);
			}
			return report;
		}

		private static void AddTable(Report report, Table table)
		{
			var top = report.Body.Height.ToInches();
			var items = report.Body.ReportItems.OfType<FixedPage>().FirstOrDefault()?.Pages[0].ReportItems ?? report.Body.ReportItems;
			table.Name = "Table" + (items.OfType<Table>().Count() + 1);
			table.Top = new Length(top, Length.Unit.Inches);
			var height = table.Header.TableRows.Cast<TableRow>().Sum(r => r.Height.ToInches());
			var width = table.TableColumns.Cast<TableColumn>().Sum(c => c.Width.ToInches());
			table.Height = new Length(height, Length.Unit.Inches);
			table.Width = new Length(width, Length.Unit.Inches);
			items.Add(table);
			report.Body.Height = new Length(top + height, Length.Unit.Inches);
			if (report.Width.ToInches() < width)
				report.Width = new Length(width, Length.Unit.Inches);
		}

		private static string ItemName(string name)
		{
			var chars = name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray();
			return chars.Length > 0 && char.IsLetter(chars[0]) ? new string(chars) : "Sheet_" + new string(chars);
		}

		/// <summary>One workbook's shared strings and styles, turning a sheet into a table.</summary>
		private sealed class SheetConverter
		{
			private readonly string[] _sharedStrings;
			private readonly Stylesheet _styles;
			private readonly bool _formulaAsText;
			private int _textBoxCount;

			public SheetConverter(WorkbookPart workbookPart, bool formulaAsText)
			{
				_sharedStrings = workbookPart.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>()
					.Select(s => s.Text?.Text ?? string.Concat(s.Elements<Run>().Select(r => r.Text?.Text))).ToArray() ?? new string[0];
				_styles = workbookPart.WorkbookStylesPart?.Stylesheet;
				_formulaAsText = formulaAsText;
			}

			public Table Convert(WorksheetPart part, Func<int, bool> progress)
			{
				var worksheet = part.Worksheet;
				var rows = worksheet.GetFirstChild<SheetData>()?.Elements<Row>().ToList() ?? new List<Row>();
				var cells = new Dictionary<(uint, uint), Cell>();
				foreach (var cell in rows.SelectMany(r => r.Elements<Cell>()))
				{
					var at = SheetRangeHelper.ParseRange(cell.CellReference.Value);
					cells[(at.StartRow, at.StartCol)] = cell;
				}
				var merges = (worksheet.GetFirstChild<MergeCells>()?.Elements<MergeCell>() ?? Enumerable.Empty<MergeCell>())
					.Select(m => SheetRangeHelper.ParseRange(m.Reference.Value)).Where(m => m != null).ToList();
				var used = cells.Where(c => c.Value.CellValue != null || c.Value.InlineString != null || c.Value.CellFormula != null).Select(c => c.Key).ToList();
				if (used.Count == 0)
					return null;
				var rowCount = Math.Max(used.Max(k => k.Item1), merges.Select(m => m.StartRow + m.RowCount - 1).DefaultIfEmpty(0u).Max()) + 1;
				var colCount = Math.Max(used.Max(k => k.Item2), merges.Select(m => m.StartCol + m.ColCount - 1).DefaultIfEmpty(0u).Max()) + 1;

				var format = worksheet.GetFirstChild<SheetFormatProperties>();
				var defaultWidth = format?.DefaultColumnWidth?.Value ?? (format?.BaseColumnWidth?.Value ?? 8) + 0.71;
				var columns = worksheet.GetFirstChild<Columns>()?.Elements<Column>().ToList() ?? new List<Column>();
				var table = new Table { Header = new Header() };
				for (uint c = 0; c < colCount; c++)
				{
					var column = columns.FirstOrDefault(x => x.Min <= c + 1 && c + 1 <= x.Max);
					var width = column?.Width?.Value ?? defaultWidth;
					// Excel widths count characters of a 7-pixel digit; pixels at 96 per inch.
					table.TableColumns.Add(new TableColumn { Width = new Length(Math.Round(width * 7 / 96, 3), Length.Unit.Inches) });
				}

				var heights = new CachingList<DoubleValue>(SheetRangeHelper.RowsHeights(rows, format?.DefaultRowHeight ?? new DoubleValue(15d)));
				var covered = new HashSet<(uint, uint)>();
				for (uint r = 0; r < rowCount; r++)
				{
					var row = new TableRow { Height = new Length(heights[r].Value, Length.Unit.Points) };
					for (uint c = 0; c < colCount; c++)
					{
						if (covered.Contains((r, c)))
							continue;
						var tableCell = new TableCell();
						var merge = merges.FirstOrDefault(m => m.StartRow == r && m.StartCol == c);
						if (merge != null)
						{
							tableCell.ColSpan = (int)merge.ColCount;
							tableCell.RowSpan = (int)merge.RowCount;
							for (uint mr = r; mr < r + merge.RowCount; mr++)
								for (uint mc = c; mc < c + merge.ColCount; mc++)
									covered.Add((mr, mc));
						}
						cells.TryGetValue((r, c), out var cell);
						tableCell.ReportItems.Add(TextBox(cell));
						row.TableCells.Add(tableCell);
					}
					table.Header.TableRows.Add(row);
					if (progress != null && !progress((int)((r + 1) * 100 / rowCount)))
						break;
				}
				return table;
			}

			private TextBox TextBox(Cell cell)
			{
				var textBox = new TextBox { Name = "TextBox" + ++_textBoxCount };
				var text = Text(cell);
				if (text.Length > 0)
					textBox.Value = ExpressionInfo.FromString(Literal(text));
				var cellFormat = cell?.StyleIndex != null ? _styles?.CellFormats?.Elements<CellFormat>().ElementAtOrDefault((int)cell.StyleIndex.Value) : null;
				if (cellFormat == null)
					return textBox;
				var style = textBox.Style;
				var font = _styles.Fonts?.Elements<Font>().ElementAtOrDefault((int)(cellFormat.FontId?.Value ?? 0));
				if (font != null)
				{
					if (font.Bold != null && (font.Bold.Val == null || font.Bold.Val.Value))
						style.FontWeight = ExpressionInfo.FromString("Bold");
					if (font.Italic != null && (font.Italic.Val == null || font.Italic.Val.Value))
						style.FontStyle = ExpressionInfo.FromString("Italic");
					if (font.Underline != null)
						style.TextDecoration = ExpressionInfo.FromString("Underline");
					if (font.FontSize?.Val != null)
						style.FontSize = ExpressionInfo.FromString(font.FontSize.Val.Value.ToString(CultureInfo.InvariantCulture) + "pt");
					if (font.FontName?.Val != null)
						style.FontFamily = ExpressionInfo.FromString(font.FontName.Val.Value);
					var color = ToColor(font.Color);
					if (color != null)
						style.Color = ExpressionInfo.FromString(color);
				}
				var fill = _styles.Fills?.Elements<Fill>().ElementAtOrDefault((int)(cellFormat.FillId?.Value ?? 0))?.PatternFill;
				if (fill?.PatternType != null && fill.PatternType.Value == PatternValues.Solid)
				{
					var color = ToColor(fill.ForegroundColor);
					if (color != null)
						style.BackgroundColor = ExpressionInfo.FromString(color);
				}
				var alignment = cellFormat.Alignment;
				if (alignment?.Horizontal != null)
				{
					var h = alignment.Horizontal.Value;
					style.TextAlign = ExpressionInfo.FromString(h == HorizontalAlignmentValues.Center || h == HorizontalAlignmentValues.CenterContinuous ? "Center"
						: h == HorizontalAlignmentValues.Right ? "Right" : h == HorizontalAlignmentValues.Justify ? "Justify" : "Left");
				}
				if (alignment?.Vertical != null)
				{
					var v = alignment.Vertical.Value;
					style.VerticalAlign = ExpressionInfo.FromString(v == VerticalAlignmentValues.Top ? "Top" : v == VerticalAlignmentValues.Center ? "Middle" : "Bottom");
				}
				return textBox;
			}

			/// <summary>A cell's text as the report shows it: a text that starts with "=" as a string expression.</summary>
			private static string Literal(string text)
			{
				return text.StartsWith("=") ? "=\"" + text.Replace("\"", "\"\"") + "\"" : text;
			}

			private string Text(Cell cell)
			{
				if (cell == null)
					return string.Empty;
				if (_formulaAsText && cell.CellFormula != null)
					return "=" + cell.CellFormula.Text;
				if (cell.InlineString != null)
					return cell.InlineString.InnerText;
				var value = cell.CellValue?.Text ?? string.Empty;
				if (cell.DataType == null)
					return value;
				var type = cell.DataType.Value;
				if (type == CellValues.SharedString)
					return int.TryParse(value, out var index) && index < _sharedStrings.Length ? _sharedStrings[index] : string.Empty;
				if (type == CellValues.Boolean)
					return value == "1" ? "TRUE" : "FALSE";
				return value;
			}

			/// <summary>An RGB colour (with its tint) as "#RRGGBB"; theme and indexed colours keep the report's default.</summary>
			private static string ToColor(ColorType color)
			{
				if (color?.Rgb?.Value == null)
					return null;
				var rgb = Color.FromArgb(int.Parse(color.Rgb.Value.StripAlphaPrefix(), NumberStyles.HexNumber));
				if (color.Tint != null && color.Tint.Value != 0)
					rgb = rgb.Tint(color.Tint.Value);
				return "#" + rgb.R.ToString("X2") + rgb.G.ToString("X2") + rgb.B.ToString("X2");
			}
		}
	}
}
