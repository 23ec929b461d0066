/*
 * Turns a data source into a DataView and exposes one named column of it as an indexed, countable
 * list. The constructor picks the conversion: a data adapter is read through its select command, a
 * command is executed, a DataSet uses its first table, a DataTable is wrapped, and a DataView is
 * kept as given. Command results are copied into a new DataTable by the nested adapter. Reads then
 * go by row position through the view.
 */
namespace GrapeCity.ActiveReports.Chart.Internal {
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Globalization;

  internal sealed class ColumnDataProvider : IDataCollection {
		private System.Data.DataView dataView;
		private string columnName;

		private ColumnDataProvider() { }

		/// <summary>
		/// The column name is not checked here; it is looked up on every indexer read, so an
		/// unknown name fails only at that point.
		/// </summary>
		public ColumnDataProvider(object dataSource, string columnName) {
			this.dataView = PrepareDataSource(dataSource);
			this.columnName = columnName;
		}

    /// <summary>
    /// A DbDataAdapter is not filled directly; only its SelectCommand is executed. A passed
    /// DataView is returned as is, so its sorting and filtering decide the row order.
    /// </summary>
    private System.Data.DataView PrepareDataSource(object source) {
			var adapter = source as System.Data.Common.DbDataAdapter;
			if (adapter != null) return ReadCommand(adapter.SelectCommand);
			var command = source as System.Data.IDbCommand;
			if (command != null) return ReadCommand(command);
      var dataSet = source as System.Data.DataSet;
			if (dataSet != null) return new System.Data.DataView(dataSet.Tables[0]);
			var table = source as System.Data.DataTable;
			if (table != null) return new System.Data.DataView(table);
			var view = source as System.Data.DataView;
			if (view != null) return view;
                throw new System.ArgumentException(string.Format(
                    "DataSource of type {0} is not supported",
                                                                 new object[] { source.GetType() })
													, "genericDataSource");
		}

		/// <summary>
		/// The connection is closed only when this method opened it,
		/// and a failure while closing is swallowed so it cannot hide an earlier exception.
		/// </summary>
		private static System.Data.DataView ReadCommand(System.Data.IDbCommand command) {
      System.Data.IDataReader reader = default;
			bool opened = false;
			try {
				// The flag records that this call opened the connection, so a connection the
				// caller left open stays open afterwards.
				if (command.Connection.State != System.Data.ConnectionState.Open) {
					opened = true;
					command.Connection.Open();
				}
        reader = command.ExecuteReader();
				try {
          var adapter = new ColumnDataProvider.ReaderDataAdapter();
					System.Data.DataTable table = new System.Data.DataTable();
					// The invariant culture keeps the table's string comparisons and sorting
					// independent of the current thread culture.
					table.Locale = System.Globalization.CultureInfo.InvariantCulture;
					adapter.FillFromReader(table, reader);
					return new System.Data.DataView(table);
				} finally {
					if (reader != null) reader.Dispose();
				}
			} finally {
				try {
					if (opened) command.Connection.Close();
				} catch {
				}
			}
		}

		/// <summary>
		/// Counts data.
		/// </summary>
		public int Count {
			get {
				return dataView.Count;
			}
		}

		/// <summary>
		/// An access to the inner data.
		/// </summary>
		/// <param name="index">An index to access the data with.</param>
		/// <returns>A data object.</returns>
		public object this[int index] {
			get {
				// The index is a row position in the view, so it must be in the range 0 to Count
				// minus 1.
				object value = dataView[index][columnName];
				return value is System.DBNull ? null : value;
			}
		}
		/// <summary>
		/// Fill(DataTable, IDataReader) is protected, so this subclass makes it callable. The
		/// update-event members return null or do nothing, so the adapter is only used for filling.
		/// </summary>
		internal sealed class ReaderDataAdapter : DbDataAdapter {
			public int FillFromReader(DataTable dataTable, IDataReader dataReader) {
				return base.Fill(dataTable, dataReader);
			}
			protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
				return null;
			}
			protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
				return null;
			}
			protected override void OnRowUpdated(RowUpdatedEventArgs value) {
			}
			protected override void OnRowUpdating(RowUpdatingEventArgs value) {
			}
		}
	}
}
