/*
 * A mutable span of columns within one row. The one-argument constructor covers columns 0 through
 * WorksheetLimits.MaxColumnNumber, and the empty constructor leaves the row and both columns at
 * zero.
 */
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class RowRange3
	{
		private int row;
		private int firstColumn;
		private int lastColumn;

		public RowRange3()
		{
		}

		public RowRange3(int row, int firstColumn, int lastColumn)
		{
			this.row = row;
			this.firstColumn = firstColumn;
			this.lastColumn = lastColumn;
		}

		public RowRange3(int row) : this(row, 0, WorksheetLimits.MaxColumnNumber)
		{
		}

		public int Row
		{
			get
			{
				return row;
			}
			set
			{
				row = value;
			}
		}

		public int FirstColumn
		{
			get
			{
				return firstColumn;
			}
			set
			{
				firstColumn = value;
			}
		}

		public int LastColumn
		{
			get
			{
				return lastColumn;
			}
			set
			{
				lastColumn = value;
			}
		}
	}
}
