/*
 * Event data that carries a single table Row. The row is set in the constructor and exposed
 * read-only to handlers.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
	internal class TableRowEventArgs : EventArgs
    {
        private Row _row;

        public TableRowEventArgs(Row row)
        {
            _row = row;
        }

        public Row Row
        {
            get { return _row; }
        }
    }
}
