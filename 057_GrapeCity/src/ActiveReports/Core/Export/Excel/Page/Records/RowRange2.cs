using System;
using System.Collections;
using GrapeCity.ActiveReports;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	// Summary:
	//     Represents a range of cells on a worksheet.
	internal class RowRange2 : RangeWrapper
	{
		public RowRange2(Range range) : base(range)
		{
		}

		/// Summary:
		//     Navigate the range by rows.
		public override IEnumerator GetEnumerator()
		{
			return new RowRangeEnumerator(this);
		}

		private class RowRangeEnumerator : IEnumerator
		{
			private readonly RowRange2 _range;
			private readonly int _firstColumn;
			private readonly int _lastCoulmn;
			private int _row = -1;

			public RowRangeEnumerator(RowRange2 range)
			{
				_range = range;
				_firstColumn = range.Column;
				// Inclusive last column, for example Column 2 with Width 3 gives 4.
				_lastCoulmn = range.Width + range.Column - 1;
			}

			public void Reset()
			{
				_row = -1;
			}

			public object Current
			{
				get
				{
					// Each step returns a fresh one-row range spanning the same columns as the
					// source range.
					return new RowRange2(Range.GetRange(_range.Worksheet, _row, _firstColumn, _row, _lastCoulmn));
				}
			}

			public bool MoveNext()
			{
				// A row of -1 means the enumerator is before its first element, so the first
				// MoveNext always succeeds and lands on the top row.
				if (_row == -1)
				{
					_row = _range.Row;
					return true;
				}
				if (_row < _range.Row + _range.Height - 1)
				{
					_row += 1;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the number of rows in this range.
		/// </summary>
		/// <value>A number of rows.</value>
		///
		public override int Count
		{
			get { return Height; }
		}
	}
}
