namespace GrapeCity.ActiveReports.Chart {
  using System;
  using System.Data;
  using System.Globalization;
  /// <summary>
  /// Represents an <see cref="IDataProvider"/> object built upon an XML dataset.
  /// </summary>
  public sealed class XmlDataProvider : Internal.IDataCollection {
    private System.Data.DataView _dataSource;
    private string _columnName;

    /// <summary>
    /// Creates a new instance of the <see cref="XmlDataProvider"/> class.
    /// </summary>
    /// <param name="dataSource">A data source which should be convertible to the <see cref="DataView"/>.</param>
    /// <param name="columnName">A column name.</param>
    public XmlDataProvider(object dataSource, string columnName) {
      this._dataSource = PrepareDataSource(dataSource);
      this._columnName = columnName;
    }

    /// <summary>
    /// Order matters: a command is read first, but a DataSet, DataTable or DataView match
    /// afterwards and take precedence. Any other type, including one that fails every test, ends in
    /// an ArgumentException.
    /// </summary>
    private static DataView PrepareDataSource(object source) {
      DataTable data = null;
      if (source is IDbCommand) {
        IDbCommand command = (IDbCommand)source;
        if (command.Connection.State != ConnectionState.Open) command.Connection.Open();
        // CloseConnection makes disposing the reader close the connection, so a connection opened
        // on line 30 is not left open.
        using (IDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection)) {
          using (var da = new Internal.ColumnDataProvider.ReaderDataAdapter()) {
            var table = new DataTable();
            // Invariant culture keeps parsing and comparison of the filled values independent of
            // the current thread culture.
            table.Locale = CultureInfo.InvariantCulture;
            da.FillFromReader(table, dr);
            data = table;
          }
        }
      }

      // Only the first table of a DataSet is used; a DataSet with no tables throws here.
      if (source is DataSet) data = ((DataSet)source).Tables[0];
      if (source is DataTable) data = (DataTable)source;
      // A supplied view is returned as is, so its filter and sort decide which rows are read.
      if (source is DataView) return (DataView)source;
      if (data != null) return new DataView(data);
      throw new ArgumentException("DataSource of type " + source.GetType().ToString() + " is not supported", "genericDataSource");
    }

    /// <summary>
    /// Counts data.
    /// </summary>
    public int Count { get { return _dataSource.Count; } }

    /// <summary>
    /// An access to the inner data.
    /// </summary>
    /// <param name="index">An index to access the data with.</param>
    /// <returns>A data object.</returns>
    public object this[int index] {
      get {
        // Database nulls are reported as null, so callers see one empty value for both.
        object obj = _dataSource[index][_columnName];
        if (obj is DBNull)
          return null;
        else
          return obj;
      }
    }
  }
}
