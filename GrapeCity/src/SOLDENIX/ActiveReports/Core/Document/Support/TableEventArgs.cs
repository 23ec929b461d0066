using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	class CellEventArgs : System.EventArgs
	{
		private readonly ITableCell _cell;

		public CellEventArgs(ITableCell cell)
		{
			this._cell = cell;
		}

		public ITableCell Cell
		{
			get { return this._cell; }
		}
	}

	class RowEventArgs : System.EventArgs
	{
		private readonly Row _row;

		public RowEventArgs(Row row)
		{
			this._row = row;
		}

		public Row Row
		{
			get { return this._row; }
		}
	}

	class ColumnEventArgs : System.EventArgs
	{
		private readonly Column _column;

		public ColumnEventArgs(Column column)
		{
			this._column = column;
		}

		public Column Column
		{
			get { return this._column; }
		}
	}
}
