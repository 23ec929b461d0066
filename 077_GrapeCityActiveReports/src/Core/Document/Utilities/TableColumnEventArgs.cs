/*
 * Event data that carries a single table Column. The column is set in the constructor and exposed
 * read-only to handlers.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
	internal class TableColumnEventArgs : EventArgs
    {
        private Column _column;

        public TableColumnEventArgs(Column column)
        {
            _column = column;
        }

        public Column Column
        {
            get { return _column; }
        }
    }
}
