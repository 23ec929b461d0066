/*
 * Event data that carries a single ITableCell. The cell is set in the constructor and exposed
 * read-only through Cell.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
	internal class TableCellEventArgs : EventArgs
    {
        private ITableCell _cell;

        public TableCellEventArgs(ITableCell cell)
        {
            _cell = cell;
        }

        public ITableCell Cell
        {
            get { return _cell; }
        }
    }
}
