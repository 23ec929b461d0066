// Stand-in for the maker's spreadsheet library (GrapeCity.Documents.Excel), which no registry serves: only the
// members that the report library's Excel data provider (032) calls, written from those callers. The workbook is
// read by NPOI (.xls and .xlsx): sheets, sheet and workbook names, tables (.xlsx), used ranges, hidden rows and
// columns, and cell values (numbers as double, dates as DateTime, text, booleans, formulas' cached results).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace GrapeCity.Documents.Excel
{
	public interface IName
	{
		string Name { get; }
		string RefersTo { get; }
	}

	public interface INames
	{
		int Count { get; }
		IName this[int index] { get; }
	}

	public interface ITable
	{
		string Name { get; }
		IRange Range { get; }
	}

	public interface IRange
	{
		int RowCount { get; }
		int ColumnCount { get; }
		/// <summary>The rows of the range: item i is the i-th row.</summary>
		IRange Rows { get; }
		/// <summary>The columns of the range: item i is the i-th column.</summary>
		IRange Columns { get; }
		/// <summary>The cells of the range, row by row.</summary>
		IRange Cells { get; }
		IRange this[int index] { get; }
		bool Hidden { get; }
		object Value { get; }
	}

	public interface IRangeByName
	{
		IRange this[string address] { get; }
	}

	public interface IWorksheet
	{
		string Name { get; }
		INames Names { get; }
		IEnumerable<ITable> Tables { get; }
		IRangeByName Range { get; }
		IRange UsedRange { get; }
	}

	public interface IWorksheets : IEnumerable<IWorksheet>
	{
		IWorksheet this[string name] { get; }
	}

	public class Workbook
	{
		private IWorkbook _book;
		private readonly string _licenseKey;

		public Workbook(string licenseKey)
		{
			_licenseKey = licenseKey;
		}

		public IWorksheets Worksheets => new Sheets(Book);

		public INames Names => new NameList(Book, -1);

		public void Open(string fileName)
		{
			using (var stream = File.OpenRead(fileName))
				Open(stream);
		}

		public void Open(Stream stream)
		{
			_book = WorkbookFactory.Create(stream);
		}

		private IWorkbook Book => _book ?? throw new InvalidOperationException("No workbook is open.");

		private sealed class Sheets : IWorksheets
		{
			private readonly IWorkbook _book;
			public Sheets(IWorkbook book) { _book = book; }

			public IWorksheet this[string name]
			{
				get
				{
					var index = _book.GetSheetIndex(name);
					return index < 0 ? null : new Worksheet(_book, index);
				}
			}

			public IEnumerator<IWorksheet> GetEnumerator()
			{
				for (int i = 0; i < _book.NumberOfSheets; i++)
					yield return new Worksheet(_book, i);
			}

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}

		private sealed class NameList : INames
		{
			private readonly List<NPOI.SS.UserModel.IName> _names;

			// sheetIndex -1 lists the workbook's own names, otherwise the names scoped to that sheet.
			public NameList(IWorkbook book, int sheetIndex)
			{
				_names = book.GetAllNames().Where(n => n.SheetIndex == sheetIndex).ToList();
			}

			public int Count => _names.Count;

			public IName this[int index] => new DefinedName(_names[index]);
		}

		private sealed class DefinedName : IName
		{
			private readonly NPOI.SS.UserModel.IName _name;
			public DefinedName(NPOI.SS.UserModel.IName name) { _name = name; }
			public string Name => _name.NameName;
			public string RefersTo => "=" + _name.RefersToFormula;
		}

		private sealed class Table : ITable
		{
			private readonly XSSFTable _table;
			private readonly ISheet _sheet;
			public Table(ISheet sheet, XSSFTable table) { _sheet = sheet; _table = table; }
			public string Name => _table.Name;
			public IRange Range
			{
				get
				{
					var start = _table.StartCellReference;
					var end = _table.EndCellReference;
					return new Range(_sheet, start.Row, start.Col, end.Row, end.Col, RangeKind.Cells);
				}
			}
		}

		private sealed class Worksheet : IWorksheet, IRangeByName
		{
			private readonly IWorkbook _book;
			private readonly int _index;
			private readonly ISheet _sheet;

			public Worksheet(IWorkbook book, int index)
			{
				_book = book;
				_index = index;
				_sheet = book.GetSheetAt(index);
			}

			public string Name => _sheet.SheetName;

			public INames Names => new NameList(_book, _index);

			public IEnumerable<ITable> Tables =>
				_sheet is XSSFSheet xssf ? xssf.GetTables().Select(t => (ITable)new Table(_sheet, t)) : Enumerable.Empty<ITable>();

			public IRangeByName Range => this;

			/// <summary>A defined name (this sheet's first, then the workbook's) or an address such as A1:C4;
			/// null when the name refers to another sheet or to nothing.</summary>
			public IRange this[string address]
			{
				get
				{
					var name = _book.GetAllNames().Where(n => n.NameName.Equals(address, StringComparison.OrdinalIgnoreCase))
						.OrderBy(n => n.SheetIndex == _index ? 0 : 1).FirstOrDefault(n => n.SheetIndex == _index || n.SheetIndex == -1);
					if (name != null)
					{
						if (name.IsDeleted || string.IsNullOrEmpty(name.RefersToFormula) || name.RefersToFormula.Contains("#REF!"))
							return null;
						var area = new AreaReference(name.RefersToFormula, _book.SpreadsheetVersion);
						var sheetName = area.FirstCell.SheetName;
						if (sheetName != null && !sheetName.Equals(_sheet.SheetName, StringComparison.OrdinalIgnoreCase))
							return null;
						return new Range(_sheet, area.FirstCell.Row, area.FirstCell.Col, area.LastCell.Row, area.LastCell.Col, RangeKind.Cells);
					}
					CellRangeAddress cells;
					try { cells = CellRangeAddress.ValueOf(address); }
					catch (Exception) { return null; }
					return new Range(_sheet, cells.FirstRow, cells.FirstColumn, cells.LastRow, cells.LastColumn, RangeKind.Cells);
				}
			}

			public IRange UsedRange
			{
				get
				{
					int firstRow = -1, lastRow = -1, firstCol = int.MaxValue, lastCol = -1;
					for (int r = _sheet.FirstRowNum; r <= _sheet.LastRowNum; r++)
					{
						var row = _sheet.GetRow(r);
						if (row == null || row.LastCellNum <= 0) continue;
						if (firstRow < 0) firstRow = r;
						lastRow = r;
						firstCol = Math.Min(firstCol, row.FirstCellNum);
						lastCol = Math.Max(lastCol, row.LastCellNum - 1);
					}
					// An empty sheet's used range is its first cell.
					return firstRow < 0
						? new Range(_sheet, 0, 0, 0, 0, RangeKind.Cells)
						: new Range(_sheet, firstRow, firstCol, lastRow, lastCol, RangeKind.Cells);
				}
			}
		}

		private enum RangeKind { Cells, Rows, Columns, Row, Column }

		private sealed class Range : IRange
		{
			private readonly ISheet _sheet;
			private readonly int _r1, _c1, _r2, _c2;
			private readonly RangeKind _kind;

			public Range(ISheet sheet, int r1, int c1, int r2, int c2, RangeKind kind)
			{
				_sheet = sheet; _r1 = r1; _c1 = c1; _r2 = r2; _c2 = c2; _kind = kind;
			}

			public int RowCount => _r2 - _r1 + 1;
			public int ColumnCount => _c2 - _c1 + 1;
			public IRange Rows => new Range(_sheet, _r1, _c1, _r2, _c2, RangeKind.Rows);
			public IRange Columns => new Range(_sheet, _r1, _c1, _r2, _c2, RangeKind.Columns);
			public IRange Cells => new Range(_sheet, _r1, _c1, _r2, _c2, RangeKind.Cells);

			public IRange this[int index]
			{
				get
				{
					switch (_kind)
					{
						case RangeKind.Rows:
							return new Range(_sheet, _r1 + index, _c1, _r1 + index, _c2, RangeKind.Row);
						case RangeKind.Columns:
							return new Range(_sheet, _r1, _c1 + index, _r2, _c1 + index, RangeKind.Column);
						default:
							var row = _r1 + index / ColumnCount;
							var col = _c1 + index % ColumnCount;
							return new Range(_sheet, row, col, row, col, RangeKind.Cells);
					}
				}
			}

			public bool Hidden
			{
				get
				{
					bool rowsHidden = Enumerable.Range(_r1, RowCount).All(r => _sheet.GetRow(r)?.ZeroHeight ?? false);
					bool columnsHidden = Enumerable.Range(_c1, ColumnCount).All(c => _sheet.IsColumnHidden(c));
					if (_kind == RangeKind.Row) return rowsHidden;
					if (_kind == RangeKind.Column) return columnsHidden;
					return rowsHidden || columnsHidden;
				}
			}

			/// <summary>The value of the range's first cell.</summary>
			public object Value
			{
				get
				{
					var cell = _sheet.GetRow(_r1)?.GetCell(_c1);
					if (cell == null) return null;
					var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
					switch (type)
					{
						case CellType.Numeric:
							return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
						case CellType.String:
							return cell.StringCellValue;
						case CellType.Boolean:
							return cell.BooleanCellValue;
						default:
							return null;
					}
				}
			}
		}
	}
}
