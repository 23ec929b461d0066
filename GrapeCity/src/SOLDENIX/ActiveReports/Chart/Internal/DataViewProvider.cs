/*
 * Exposes one column of a tabular source as an indexed item list, with DBNull mapped to null. The
 * constructor resolves the source once: adapters and commands run right away into a new DataTable,
 * a DataSet contributes its first table, a DataTable is wrapped in a new view, and a given
 * DataView is used as is, keeping its filter and sort. Any other source type throws
 * ArgumentException.
 */
namespace GrapeCity.ActiveReports.Chart.Internal;

using GrapeCity.ActiveReports.Chart;
using System;
using System.Data;
using System.Xml.Serialization;
using System.Runtime;

internal sealed class DataViewProvider : IItemCollection2 {
    private DataViewProvider() {
    }
    public DataViewProvider(object dataSource, string columnName) {
        this.view = this.CreateView(dataSource);
        this.columnName = columnName;
    }

    private DataView view; // logically readonly.
    private string columnName;

    private DataView CreateView(object source) {
        if (source is System.Data.Common.DbDataAdapter) {
            return ExecuteCommand(((System.Data.Common.DbDataAdapter)source).SelectCommand);
        }
        if (source is System.Data.IDbCommand) {
            return ExecuteCommand((System.Data.IDbCommand)source);
        }
        DataSet ds = source as DataSet;
        if (ds != null) {
            return new DataView(ds.Tables[0]);
        }
        DataTable dt = (source as DataTable);
        if (dt != null) {
            return new DataView(dt);
        }
        DataView dv = (source as DataView);
        if (dv != null) {
            return dv;
        }
        throw new ArgumentException(string.Format(ResourceStringTable.GetResourceString(21700)
            , source.GetType()), ResourceStringTable.GetResourceString(21756));
    }

    /// <summary>
    /// Opens the connection only if it was not open and closes only what it opened, so a caller's
    /// open connection stays open.
    /// </summary>
    private static DataView ExecuteCommand(System.Data.IDbCommand command) {
        bool opened = false;
        try {
            if (command.Connection.State != ConnectionState.Open) {
                opened = true;
                command.Connection.Open();
            }

            using (IDataReader reader = command.ExecuteReader()) {
                var adapter = new DataTableAdapter();
                DataTable table = new DataTable();
                // Invariant locale keeps string comparison in the table independent of the current
                // culture.
                table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                adapter.FillTable(table, reader);
                return new DataView(table);
            }
        } finally {
            try {
                // A failure while closing is swallowed so it cannot replace the returned view or
                // an exception from the query.
                if (opened) command.Connection.Close();
            } catch {
                // consume exception here.
            }
        }
    }

    public int Count {
        get { return view.Count; }
    }

    public object this[int index] {
        get {
            // The column name is first resolved here, so an unknown column surfaces on the first
            // read, not at construction.
            object value = this.view[index][this.columnName];
            return value is DBNull ? null : value;
        }
    }

    // Inner class to call the protected method Fill provided in protected library.
    internal sealed class DataTableAdapter : System.Data.Common.DbDataAdapter
    {
        /// <summary>
        /// Exposes the protected DbDataAdapter.Fill, returning the number of rows added.
        /// </summary>
        public int FillTable(DataTable dataTable, IDataReader dataReader)
        {
            return this.Fill(dataTable, dataReader);
        }

        #region stubbing for unused methods.
        /// <summary>
        /// These update hooks do nothing because this adapter only fills tables.
        /// </summary>
        protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(
            DataRow dataRow, IDbCommand command, StatementType statementType,
            System.Data.Common.DataTableMapping tableMapping)
        {
            return null;
        }

        protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(
            DataRow dataRow, IDbCommand command, StatementType statementType,
            System.Data.Common.DataTableMapping tableMapping)
        {
            return null;
        }

        protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs value)
        {
        }

        protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value)
        {
        }
        #endregion
    }
}
