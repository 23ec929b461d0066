/*
 * Walks the rows of a range, or of a sheet's used range, and yields each row as an object array
 * with hidden columns removed. Construction records the hidden columns and then builds the schema.
 * Names come from the header row or default to Field1, Field2 and so on; types come from the first
 * data row's values. MoveNext only advances the cursor by one, while Current moves it further past
 * empty or hidden rows before reading. A caller therefore reads Current after each MoveNext, and
 * the cursor Current leaves behind is where the next MoveNext continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Documents.Excel;
using IRange = GrapeCity.Documents.Excel.IRange;
using IWorksheet = GrapeCity.Documents.Excel.IWorksheet;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal
{
	internal sealed class SheetRowEnumerator : IExcelRowReader, IEnumerator<object[]>
	{
		private const string DefaultFieldPrefix = "Field";
		/// <summary>
		/// Cursor value meaning "not started"; Reset returns to it.
		/// </summary>
		private const int                        None = -1;
		private readonly bool   _skipEmptyRows;
		private readonly bool   _skipHiddenRows;
		/// <summary>
		/// 1 when the first row is a header, otherwise 0.
		/// </summary>
		private          int    _firstDataRowIndex; // zero index based
		private          int    _lastRowIndex; // zero index based, -1 if no data
		private          IRange _dataSource;
		private          int    _cursor = None;
		/// <summary>
		/// Hidden column offsets within the range, in ascending order; GetRowValues relies on that
		/// order to skip them.
		/// </summary>
		private          List<int> _hiddenColumnIndices;
		/// <summary>
		/// Set when a skip moved the cursor, so both skip checks run again on the new row.
		/// </summary>
		private          bool _gotoNextRow;
		private          ColumnInfo[] _columnNames;

		public ColumnInfo[] Schema
		{
			get { return _columnNames; }
		}

		public object[] Current
		{
			get
			{
				// Repeats until one pass moves nothing. For example, a hidden row that passes the
				// empty check moves the cursor onto an empty row, so the loop runs again to skip
				// that one too.
				do
				{
					_gotoNextRow = false;
					if (_cursor == None || _cursor > _lastRowIndex)
					{
						return null;
					}
					if (_skipEmptyRows)
					{
						RangeConditionalMoveNext(row => IsEmptyRow(row));
					}
					if (_cursor > _lastRowIndex)
					{
						return null;
					}
					if (_skipHiddenRows)
					{
						RangeConditionalMoveNext(v => v.Hidden);
					}
					if (_cursor > _lastRowIndex)
					{
						return null;
					}
				} while (_gotoNextRow);
				// The cursor now sits on a row that passed every skip check, and that row is
				// returned.
				return GetRowValues(_cursor);
			}
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public SheetRowEnumerator(IWorksheet sheet, bool firstRowIsHeader = true, bool skipEmptyRows = true, bool skipHiddenRows = true, bool skipHiddenColumns = true)
			: this(sheet.UsedRange, firstRowIsHeader, skipEmptyRows, skipHiddenRows, skipHiddenColumns) { }

		public SheetRowEnumerator(IRange range, bool firstRowIsHeader = true, bool skipEmptyRows = true, bool skipHiddenRows = true, bool skipHiddenColumns = true)
		{
			_skipEmptyRows = skipEmptyRows;
			_skipHiddenRows = skipHiddenRows;
			// Must run before the schema is built, because building names and types reads rows
			// through the data source and the hidden-column list.
			SetDataSource(range, skipHiddenColumns);
			_columnNames = BuildColumnNames(firstRowIsHeader);
		}

		private void SetDataSource(IRange range, bool skipHiddenColumns)
		{
			if (range == null)
			{
				return;
			}
            // A range with no rows gives -1, so Current returns null at once.
            _lastRowIndex = range.RowCount - 1;
			_dataSource = range.Rows;
			if (skipHiddenColumns)
			{
				// Columns are tested once, on the whole range, and the same columns are left out
				// of every row.
				CleanupHiddenColumns(range);
			}
		}

		/// <inheritdoc />
		public bool MoveNext()
		{
			// started
			if (_cursor == None)
			{
				// The first call jumps to the first data row without a bounds check; Current
				// returns null if that row is past the end, as with a header-only range.
				_cursor = _firstDataRowIndex;
				return true;
			}
			// normal case: not reached the end
			if (_cursor < _lastRowIndex)
			{
				// Moves exactly one row; skipping is left to Current.
				_cursor++;
				return true;
			}
			// normal case: reached the end
			return false;
		}

		/// <inheritdoc />
		public void Reset()
		{
			_cursor = None;
		}

		/// <inheritdoc />
		public void Dispose()
		{
		}

		private ColumnInfo[] BuildColumnNames(bool firstRowIsHeader)
		{
			if (_dataSource == null || _dataSource.RowCount == 0)
			{
				// An absent or empty range gives an empty schema.
				return new ColumnInfo[0];
			}
			object[] data;
			string[] fieldNames;
			if (firstRowIsHeader)
			{
				_firstDataRowIndex = 1;
				object[] headerData = GetRowValues(0);
				fieldNames = CleanupNames(headerData.Select(value => value?.ToString()).ToArray());
				// Types come from the row right after the header, even when that row is empty or
				// hidden and would be skipped while reading.
				if (_dataSource.RowCount > 1)
				{
					data = GetRowValues(1);
				}
				else
				{
					// A header-only range gives named columns of type object.
					return fieldNames.Select((v, i) => new ColumnInfo(v, typeof(object))).ToArray();
				}
			}
			else
			{
				data = GetRowValues(0);
				// Without a header, names are Field1 to FieldN by position, and row 0 supplies
				// both the column count and the types.
				fieldNames = data.Select((v, i) => string.Format("{0}{1}", DefaultFieldPrefix, i + 1)).ToArray();
			}
			// A null cell gives type object; otherwise the cell value's runtime type is used.
			return data.Select((o, column) => new ColumnInfo(fieldNames[column], o?.GetType() ?? typeof(object))).ToArray();
		}

		private static string[] CleanupNames(string[] fieldNames)
		{
			int defaultSuffix = 0;
			// Suffixes already taken by header names of the form Field<n>, so generated names
			// avoid them.
			var numberedFields = new HashSet<int>(fieldNames.Select(v=>GetDefaultNameIndex(v)).Where(v=>v>0));
			string[] cleanedupNames = new string[fieldNames.Length];
			for (int column = 0; column < fieldNames.Length; column++)
			{
				string v = fieldNames[column];
				if (string.IsNullOrEmpty(v))
				{
					do
					{
						// Takes the next unused suffix. For header ["Name", null, "Field2"], the
						// taken set is {2} and the blank becomes Field1. For ["Field1", null], it
						// becomes Field2.
						defaultSuffix++;
					}
					while (numberedFields.Contains(defaultSuffix));
					cleanedupNames[column] = string.Format("{0}{1}", DefaultFieldPrefix, defaultSuffix);
				}
				else
				{
					// Non-blank names are kept as written, duplicates included.
					cleanedupNames[column] = v;
                }
			}
			return cleanedupNames;
		}

		private void CleanupHiddenColumns(IRange range)
		{
			_hiddenColumnIndices = new List<int>();
			for (int column = 0; column < range.ColumnCount; column++)
			{
				if (range.Columns[column].Hidden)
				{
					_hiddenColumnIndices.Add(column);
				}
			}
		}

		private static bool IsEmptyRow(IRange row)
		{
			if (row == null)
			{
				return true;
			}
			// Every cell of the row is tested, hidden columns included; a row counts as empty only
			// if each value is null or prints as an empty string.
			for (int column = 0; column < row.ColumnCount; column++)
			{
				var cellValue = row.Cells[column]?.Value?.ToString();
				if (!string.IsNullOrEmpty(cellValue))
				{
					return false;
				}
			}
			return true;
		}

		private void RangeConditionalMoveNext(Func<IRange, bool> predicate)
		{
			if (_dataSource == null)
			{
				return;
			}
			// Advances while the predicate holds and stops one past the last row, which Current
			// then turns into null.
			while (_cursor <= _lastRowIndex && predicate(_dataSource[_cursor]))
			{
				_cursor++;
				_gotoNextRow = true;
			}
		}

		private object[] GetRowValues(int index)
		{
			if (_dataSource == null)
			{
				return new object[0];
			}
			var skippedColumnCursor = 0;
			var skippedColumns = _hiddenColumnIndices == null ? 0 : _hiddenColumnIndices.Count;
			var hiddenColumnIndex = skippedColumns == 0 ? -1 : _hiddenColumnIndices[skippedColumnCursor];
			var row = _dataSource[index];
			if (row == null || row.ColumnCount == 0)
			{
				return new object[0];
			}
			// Hidden columns are left out of the result. With 5 columns and hidden {1,3}, the
			// result has 3 slots: column 0 goes to slot 0, column 2 to slot 1 and column 4 to slot
			// 2.
			var result = new object[row.ColumnCount - skippedColumns];
			for (int i = 0; i < row.ColumnCount; i++)
			{
				if (i == hiddenColumnIndex)
				{
					skippedColumnCursor++;
					// Moves to the next hidden offset, or to -1 once all hidden columns have been
					// passed.
					hiddenColumnIndex = skippedColumnCursor >= skippedColumns ? -1 : _hiddenColumnIndices[skippedColumnCursor];
					continue;
				}
				// Subtracting the number of hidden columns passed so far shifts each visible
				// column into the next free slot.
				result[i - skippedColumnCursor] = row.Cells[i]?.Value;
			}
			return result;
		}

		private static int GetDefaultNameIndex(string fieldName)
		{
			int defaultSuffix;
			var suffix = $"{fieldName}";
			// The prefix match ignores case, so "field3" gives 3. "Field" alone or "FieldX" fails
			// the number parse and gives 0.
			if (fieldName == null ||
				!suffix.StartsWith(DefaultFieldPrefix, StringComparison.OrdinalIgnoreCase) ||
				!int.TryParse(fieldName.Substring(DefaultFieldPrefix.Length), out defaultSuffix))
			{
				return 0;
			}
			return defaultSuffix;
		}
	}
}
