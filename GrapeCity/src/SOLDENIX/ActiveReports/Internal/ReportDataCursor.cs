/*
 * Walks a section report's data source one record at a time. The DataSource setter sorts the
 * assigned object into one kind: data reader, list, DataSet, DataView, DataTable, row array, or an
 * XML, CSV, JSON or database source. Open builds the shared field collection from that kind's
 * columns, and for database and Excel sources it opens a connection and runs the query.
 * GetNextRecord advances the matching position and raises the report's FetchData event, and the
 * GetFieldValue methods read the current record. Close releases what Open created and Dispose
 * drops the references; GetNextRecord and GetFields open the cursor on demand when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using CustomDataProvidersFactory = GrapeCity.ActiveReports.ReportsCore.Data.CustomDataProvidersFactory;
using Field = GrapeCity.ActiveReports.Data.Field;
using DataRowCollection = System.Data.DataRowCollection;

namespace GrapeCity.ActiveReports.Internal
{
  // The page report model declares a DataSet, DataRow and FieldCollection of its own.
  using DataSet = System.Data.DataSet;
  using DataRow = System.Data.DataRow;
  using FieldCollection = GrapeCity.ActiveReports.Data.FieldCollection;
  /// <summary>
  /// Holds one position over the report's data. The kind flags set by Open decide which branch
  /// GetNextRecord takes, and the field collection is kept across Open calls unless ClearFields or
  /// Dispose runs, so fields added earlier keep their indexes.
  /// </summary>
  internal sealed class ReportDataCursor : IDisposable
  {
    /// <summary>
    /// Guards only the open-and-close sequence in GetFields.
    /// </summary>
    private readonly object _lockObj = new object();

    // Report to which this cursor should belong
    private readonly SectionReport _report;


    /// <summary>
    /// Определяет, был ли освобожден управляемый ресурс
    /// </summary>
    private bool _disposed;
    /// <summary>
    /// Set for IListDataSource values and for plain IList values, which are wrapped in a
    /// ListDataSource; its DataReader becomes _dataReader.
    /// </summary>
    private IListDataSource _listDataSource;
    private IDataReader _dataReader;
    private DataSet _dataSet;
    private DataView _dataView;
    private DataTable _dataTable;
    private DataRow[] _dataRows;
    /// <summary>
    /// Holds the assigned object for most kinds, or the list for list sources. Open and
    /// GetNextRecord test its runtime type to pick the XML, JSON, CSV or database branch.
    /// </summary>
    private Object _dataSource;
    private bool _isDataSet;
    /// <summary>
    /// Counts GetNextRecord calls since Open, so after a successful call it is the one-based
    /// position of the current record; row lookups subtract one.
    /// </summary>
    private int _recordIndex;
    private bool _isDataReader;
    /// <summary>
    /// True only when this cursor created the reader for a database or Excel query, so Close and
    /// Dispose close it and its connection; readers assigned from outside are left open.
    /// </summary>
    private bool _disposeReader;
    private bool _isDataView;
    private bool _isDataTable;
    private bool _isDataRows;

    // used to open data provider on-demand
    public string DataMember;

    // internal opened state. Open() method will not reopen if this property is set in true
    private bool _isOpen;

    /// <summary>
    /// Last query text or XML recordset pattern built with report parameters by ParamQuery.Build.
    /// </summary>
    internal string _paramQuery;

    /// <summary>
    /// Set to true by every Open call and replaced by the first GetNextRecord result; the
    /// field-value methods return null or -1 while it is true.
    /// </summary>
    internal bool NoRecordsAvail;

    // EOF flag
    private bool _isEOF;
    /// <summary>
    /// Connection opened for a database source, kept so it can be closed after its reader.
    /// </summary>
    private IDbConnection _connToClose;

    // cached fields collection
    private FieldCollection m_fields;
    /// <summary>
    /// Copy of the last row read from a data reader, so values stay available after Read has
    /// returned false.
    /// </summary>
    private List<object> _lastRow = new List<object>();

    // cached duplicated fieldnames
    private readonly HashSet<string> _duplicatedFieldNames = new HashSet<string>();

    /// <summary>
    /// Only stores the report; nothing is opened until Open, GetNextRecord or GetFields runs.
    /// </summary>
    internal ReportDataCursor(SectionReport sectionReport)
    {
      this._report = sectionReport;
    }

    /// <summary>
    /// Освобождает все ресурсы, занятые классом ReportDataCursor
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      // Предотвращение вызова метода завершения объекта сборщиком мусора
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Duplicated fieldnames
    /// </summary>
    public HashSet<string> DuplicateFieldNames => _duplicatedFieldNames;

    /// <summary>
    /// Освобождает ресурсы
    /// </summary>
    /// <param name="disposing">Указывает, вызван ли метод Dispose</param>
    private void Dispose(bool disposing)
    {
      // Runs once; later calls only set the flag again. The owned reader and connection are closed
      // only when disposing is true and a reader exists, while the references below are cleared in
      // both cases.
      if (this._disposed == false)
      {
        if (disposing)
        {
          // Освобождаем только управляемые ресурсы
          if (this._disposeReader)
          {
            if (this._dataReader != null)
            {
              this._dataReader.Close();
              this._dataReader.Dispose();

              // close connection only after data reader
              if (this._connToClose != null)
              {
                this._connToClose.Close();
                this._connToClose.Dispose();
              }

            }
          }
        }

        // With the ownership flag cleared, a later Close skips its owned-reader branch and does
        // not close the reader a second time.
        this._disposeReader = false;
        _listDataSource = null;

        if (_dataSet != null)
        {
          // The DataSet is disposed but its reference is kept, while views, tables and row arrays
          // are only dropped.
          _dataSet.Dispose();
        }
        if (_dataView != null)
        {

          _dataView = null;
        }
        if (_dataTable != null)
        {

          _dataTable = null;
        }

        if (_dataRows != null)
        {
          _dataRows = null;
        }

        // Dropping the field collection makes the next Open create a new, empty one.
        m_fields = null;
      }

      // Освобождены
      this._disposed = true;
    }

    /// <summary>
    /// Gets/sets the data source for this cursor
    /// </summary>
    /// <value>datasorce</value>
    internal Object DataSource
    {
      get
      {
        // With a reader present, the result is the list for list sources, then the stored source
        // when it matches the reader's provider kind (OLE DB, ODBC, SQL Server, CSV) or is a JSON
        // or database source, and otherwise the reader itself.
        if (_dataReader != null)
        {
          if (_listDataSource != null)
          {
            return _listDataSource.List;
          }

          if (_dataReader is OleDbDataReader)
          {
            if (_dataSource is OleDBDataSource)
              return _dataSource;
          }

          if (_dataReader is OdbcDataReader)
          {
            if (_dataSource is OdbcDataSource)
              return _dataSource;
          }

          //v2.3
          if (_dataReader is SqlDataReader)
          {
            if (_dataSource is SqlDBDataSource)
              return _dataSource;
          }

          //v2.4
          if (_dataReader is CsvRecordReader)
          {
            if (_dataSource is CsvDataSource)
              return _dataSource;
          }

          //v18.3
          if (_dataSource is JsonDataSource)
            return _dataSource;

          if (_dataSource is DbDataSource)
          {
            return _dataSource;
          }
          return _dataReader;
        }
        else
        {
          // Without a reader, a DataSet wins over any other stored source; for XML, DataView,
          // DataTable and row sources the assigned object is returned.
          if (_dataSet != null)
          {
            return _dataSet;
          }
          else
          {
            if (_dataSource != null)
            {
              return _dataSource;
            }
          }
        }
        return null;
      }
      // Closing first releases any reader the cursor created before its reference is overwritten
      // below.
      set
      {
        // if the cursor was open, close it first
        if (_isOpen)
          Close();

        // clear previous settings
        _listDataSource = null;
        _dataSet = null;
        _dataSource = null;
        _dataTable = null;
        _dataView = null;
        _dataReader = null;
        _dataRows = null;

        // new settings
        if (value is IListDataSource lds && lds.List != null)
        {
          _listDataSource = (IListDataSource)value;
          // set DataReader
          _dataReader = _listDataSource.DataReader;
          _dataSource = lds.List;
        }
        else
        {
          if (value is IDataReader)
          {
            _dataReader = (IDataReader)value;
          }
          else
          {
            if (value is DataSet)
            {
              _dataSet = (DataSet)value;
            }
            else
            {
              // These source objects are stored unchanged; Open decides how to read each one.
              if (value is XMLDataSource || value is CsvDataSource || value is JsonDataSource || value is DbDataSource)
              {
                _dataSource = value;
              }
              else
              {
                // DataView is tested before IList because a DataView also implements IList and
                // would otherwise be wrapped as a list source.
                if (value is DataView)
                {
                  _dataView = value as DataView;
                  _dataSource = value;
                }
                else
                {
                  if (value is DataTable)
                  {
                    _dataTable = value as DataTable;
                    _dataSource = value;
                  }
                  else
                  {
                    if (value is DataRowCollection)
                    {
                      // The rows are copied into an array once, so row lookups index that
                      // snapshot; rows added to the collection afterwards are not seen.
                      DataRowCollection drc = value as DataRowCollection;
                      DataRow[] dr = new DataRow[drc.Count];
                      drc.CopyTo(dr, 0);
                      _dataRows = dr;
                      _dataSource = value;
                    }
                    else
                    {
                      // A DataRow[] is an IList too, so this test has to come before the IList
                      // branch.
                      if (value is DataRow[])
                      {
                        _dataRows = value as DataRow[];
                        _dataSource = value;
                      }
                      else
                      {
                        if (value is IList)
                        {
                          // list data source
                          _listDataSource = new ListDataSource((IList)value);
                          // set DataReader
                          _dataReader = _listDataSource.DataReader;
                          _dataSource = value;
                        }
                        else
                        {
                          // Null leaves every reference cleared; any other unmatched type falls
                          // through the same way and leaves the cursor with no source.
                          if (value == null)
                          {
                            _dataSource = null;
                            _dataSet = null;
                            _dataReader = null;
                            _listDataSource = null;
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    internal bool EOF
    {
      get
      {
        return _isEOF;
      }
    }

    /// <summary>
    /// Chooses the first non-null source in the order reader, DataSet, DataView, DataTable, rows,
    /// other source object, sets its kind flag, and adds or updates one field per column. Database
    /// and Excel sources are connected and queried here; JSON and CSV sources are moved to their
    /// first record and return early.
    /// </summary>
    public void Open(string userId = null, string password = null)
    {
      // These are reset even when the cursor is already open, so a repeated Open reports no
      // records until GetNextRecord runs again.
      NoRecordsAvail = true;
      _isEOF = false;

      if (_isOpen)
      {
        // already open
        return;
      }
      _isDataReader = false;
      _isDataView = false;
      _isDataTable = false;
      _isDataRows = false;

      _disposeReader = false;
      // Starting at zero makes the first GetNextRecord call the one that positions on record one.
      _recordIndex = 0;
      // new fields collection
      if (m_fields == null)
      {
        m_fields = new FieldCollection(this);
      }

      // Підготовка словника імен полів із офсетом 0
      Dictionary<string, bool> dupNamesDict = new Dictionary<string, bool>();
      // Each name already in the collection before this Open starts unmarked. IsDuplicate marks it
      // on its first matching column, so only a second column with that name, or a repeat of a
      // name added during this Open, is recorded. Example: existing field A and columns A, B, A, B
      // give duplicates A and B.
      for (int i = 0; i < m_fields.Count; i++)
      {
        if (!dupNamesDict.ContainsKey(m_fields[i].name))
        {
          dupNamesDict.Add(m_fields[i].name, false);
        }
      }

      // Запуск провайдера даних
      if (_dataReader != null)
      {
        _isDataReader = true;
      }
      else
      {
        if (_dataSet != null)
        {
          _isDataSet = true;
        }
        else
        {
          if (_dataView != null)
          {
            _isDataView = true;
          }
          else
          {
            if (_dataTable != null)
            {
              _isDataTable = true;
            }
            else
            {
              if (_dataRows != null)
              {
                _isDataRows = true;
              }
              else
              {
                if (_dataSource != null)
                {
                  // Any remaining source object switches the report's parameter query mode to
                  // custom before the source is opened.
                  _report.Parameters.SetParameterQueryAsCustom();
                  if (_dataSource is DbDataSource dataSource)
                  {
                    // Excel queries go to CreateExcelDataSource, which builds the fields and sets
                    // the open state itself, so the schema pass below is skipped.
                    if (dataSource.ProviderName == "EXCEL")
                    {
                      CreateExcelDataSource(dataSource);
                      return;
                    }
                    else
                    {
                      _isDataReader = true;

                      //Якщо SQL або ConnectionString не порожні
                      if (!string.IsNullOrEmpty(dataSource.ConnectionString) || !string.IsNullOrEmpty(dataSource.SQL))
                      {
                        IDbConnection conn = dataSource.CreateConnection();

                        if (conn != null)
                        {
                          try
                          {
                            // If SetCredentials throws NotImplementedException, the exception is
                            // printed and the connection keeps whatever connection string it had.
                            conn.ConnectionString = dataSource.SetCredentials(userId, password);
                          }
                          catch (NotImplementedException ex)
                          {
                            Console.WriteLine(ex);
                          }
                          conn.Open();
                        }

                        //Рядок з конекшеном (д/подальшого закривання)
                        _connToClose = conn;

                        // When some report parameter has a query, the SQL is rebuilt with
                        // parameter values and recorded in _paramQuery. Otherwise the query flags
                        // are cleared and null is passed to CreateCommand as command text.
                        if (_report.Parameters.AtLeastOneQueryCreated())
                        {
                          //Наявні параметрів, які мають ValidValuesQuery

                          var createdReportQuery = ParamQuery.Build(_report, dataSource.SQL, false);

                          _paramQuery = createdReportQuery;

                          try
                          {
                            _dataReader = ((IDbConnectionFactory)dataSource).CreateCommand(createdReportQuery, conn).ExecuteReader();
                            // Ownership is taken only after ExecuteReader succeeds, so Close and
                            // Dispose then close this reader and the connection in _connToClose.
                            this._disposeReader = true;
                          }
                          catch (Exception e)
                          {
                            // The cursor is not open yet, so Close would skip this connection.
                            conn?.Close();
                            throw e;
                          }
                        }
                        else
                        {
                          //Якщо результуючий QUERY порожній, чи навіть нема параметрів з ValidValuesQuery
                          _report.Parameters.ClearQueryCreated();
                          try
                          {
                            _dataReader = ((IDbConnectionFactory)dataSource).CreateCommand(null, conn).ExecuteReader();
                          }
                          catch (Exception)
                          {
                            // On failure the opened connection is closed here before the exception
                            // propagates.
                            conn?.Close();
                            throw;
                          }
                          this._disposeReader = true;
                        }
                      }
                    }
                  }
                  else
                  {
                    if (_dataSource is XMLDataSource dataSource1)
                    {
                      // The recordset pattern is expanded with parameter values and kept both on
                      // the source and in _paramQuery; no fields are built for XML here, because
                      // it leaves no reader for the schema pass.
                      dataSource1.ProcessedRecordsetPattern = this._paramQuery = ParamQuery.Build(this._report, dataSource1.RecordsetPattern, false);
                      var resourceLocator = this._report.ResourceLocator ?? new DefaultResourceLocator();
                      // Data files named by the source are resolved through the report's resource
                      // locator, or a default one when the report has none.
                      dataSource1.ResourceLocator = (n) => resourceLocator.GetResource(new ResourceInfo(n, ResourceType.DataFile)).Value;
                      // A source moved by an earlier pass is rewound, so GetNextRecord starts from
                      // the first record.
                      if (dataSource1.CurrentPosition != 0)
                      {
                        dataSource1.MoveFirst();
                      }
                    }
                    else
                    {
                      //v18.3 DSJSON
                      if (_dataSource is JsonDataSource dataSource2)
                      {
                        // Names the JSON source asks for are expanded with ParamQuery.Build
                        // against this report.
                        dataSource2.GetParameterValueFn = nm => ParamQuery.Build(_report, nm, false);
                        try
                        {
                          dataSource2.MoveFirst(_report.ResourceLocator);
                          
                          // Each column is passed to Add. The ordinal set below is the field's
                          // index in the whole collection, not a column index looked up by name.
                          foreach (string column in dataSource2.GetColumns())
                            m_fields.Add(column, true);

                          // update type and ordinal of the fields
                          for (int i = 0; i < m_fields.Count; i++)
                          {
                            Field fld = m_fields[i];
                            fld.type = Field.Type.Default;
                            fld.ordinal = i;
                          }

                          _dataReader = dataSource2.Reader;
                        }
                        catch
                        {
                          // On failure the source is disposed and the exception rethrown; the
                          // cursor stays closed.
                          dataSource2.Dispose();
                          throw;
                        }

                        // Open returns here, so JSON fields never go through the schema pass and
                        // duplicate check below.
                        _isOpen = true;
                        return;
                      }

                      //v2.3 DSCSV
                      if (_dataSource is CsvDataSource dataSource3)
                      {
                        try
                        {
                          // Same steps as the JSON branch, without the parameter callback.
                          dataSource3.MoveFirst(_report.ResourceLocator);
                          foreach (string column in dataSource3.GetColumns())
                            m_fields.Add(column, true);

                          // update type and ordinal of the fields
                          for (int i = 0; i < m_fields.Count; i++)
                          {
                            Field fld = m_fields[i];
                            fld.type = Field.Type.Default;
                            fld.ordinal = i;
                          }
                          // set first Reader
                          _dataReader = dataSource3.Reader;
                        }
                        catch
                        {
                          dataSource3.Dispose();
                          throw;
                        }

                        _isOpen = true;
                        return;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      if (_dataReader != null)
      {
        // One field per reader column, named from the schema table when it has at least that many
        // rows and a ColumnName column, otherwise by position.
        int ofs = _dataReader.FieldCount;
        int i;

        DataTable schemaTable = _dataReader.GetSchemaTable();
        int cNamePos = -1;

        if (schemaTable != null && schemaTable.Rows.Count >= ofs)
        {
          cNamePos = schemaTable.Columns.IndexOf("ColumnName");
        }

        for (i = 0; i < ofs; i++)
        {
          if (schemaTable != null && cNamePos != -1)
          {
            string colname = schemaTable.Rows[i][cNamePos].ToString();

            int fieldIndex = m_fields.IndexOf(colname);

            if (fieldIndex == -1)
            {
              // A new name is added; a name already present keeps its index and is checked for
              // duplication instead.
              fieldIndex = m_fields.Add(colname, true);
            }
            else
            {
              // checking for duplicated field names
              if (IsDuplicate(colname, dupNamesDict))
              {
                _duplicatedFieldNames.Add(colname);
              }
            }
            // List sources are read by name through GetListOrdinal and GetListFieldValue, so their
            // fields keep their type and ordinal unchanged.
            if (_listDataSource == null)
            {
              // update type and ordinal of the field
              Field fld = m_fields[fieldIndex];
              fld.type = Field.Type.Default;
              fld.ordinal = i;
            }
          }
          else
          {
            // Without usable schema names, columns are named by position: a three-column reader
            // gives Field0, Field1, Field2. These names cannot repeat, and no duplicate check is
            // made.
            string colname = "Field" + (i).ToString();
            int fieldIndex = m_fields.IndexOf(colname);

            if (fieldIndex == -1)
            {
              fieldIndex = m_fields.Add(colname, true);
            }
            if (_listDataSource == null)
            {
              // update type and ordinal of the field
              Field fld = m_fields[fieldIndex];
              fld.type = Field.Type.Default;
              fld.ordinal = i;
            }
          }
        }
      }
      else
      {
        // The DataView, DataTable, row array and DataSet paths all map columns by name: a known
        // name keeps its field and gets its type reset and ordinal set to the column index, and an
        // unknown name is added.
        if (_dataView != null)
        {
          // Columns come from the view's underlying table.
          DataColumnCollection cols = _dataView.Table.Columns;
          int num = cols.Count;
          for (int i = 0; i < num; i++)
          {
            string name = cols[i].ColumnName;
            int fieldIndex = m_fields.IndexOf(name);
            if (fieldIndex == -1)
            {
              // prev field with such name doesn't exist, add new one
              fieldIndex = m_fields.Add(name, true);
            }
            // update type and ordinal of the field
            Field fld = m_fields[fieldIndex];
            fld.type = Field.Type.Default;
            fld.ordinal = i;
          }
        }
        else
        {
          if (_dataTable != null)
          {
            DataColumnCollection cols = _dataTable.Columns;
            int num = cols.Count;
            for (int i = 0; i < num; i++)
            {
              string name = cols[i].ColumnName;
              int fieldIndex = m_fields.IndexOf(name);
              if (fieldIndex == -1)
              {
                // prev field with such name doesn't exist, add new one
                fieldIndex = m_fields.Add(name, true);
              }

              // update type and ordinal of the field
              Field fld = m_fields[fieldIndex];
              fld.type = Field.Type.Default;
              fld.ordinal = i;
            }
          }
          else
          {
            if (_dataRows != null)
            {
              // An empty row array has no table to read columns from, so no fields are built and
              // the cursor still opens.
              if (_dataRows.Length != 0)
              {
                DataColumnCollection cols = _dataRows[0].Table.Columns;
                int num = cols.Count;
                for (int i = 0; i < num; i++)
                {
                  string name = cols[i].ColumnName;
                  int fieldIndex = m_fields.IndexOf(name);
                  if (fieldIndex == -1)
                  {
                    // prev field with such name doesn't exist, add new one
                    fieldIndex = m_fields.Add(name, true);
                  }
                  // update type and ordinal of the field
                  Field fld = m_fields[fieldIndex];
                  fld.type = Field.Type.Default;
                  fld.ordinal = i;
                }
              }
            }
            else
            {
              if (_dataSet != null)
              {
                // DataMember picks the table; a missing table ends Open with a ReportDataException
                // naming the member and the report, before _isOpen is set.
                if (_dataSet.Tables[DataMember] == null)
                {
                  throw new ReportDataException(String.Format(GrapeCity.ActiveReports.Resources.DataLayerException1, DataMember, _report.Name + "[" + _report.GetType().Name + "]"))
                  {
                    ErrorCode = ReportProcessingError.InvalidData
                  };
                }
                DataColumnCollection cols = _dataSet.Tables[DataMember].Columns;
                int num = cols.Count;
                for (int i = 0; i < num; i++)
                {
                  string name = cols[i].ColumnName;
                  int fieldIndex = m_fields.IndexOf(name);
                  if (fieldIndex == -1)
                  {
                    // prev field with such name doesn't exist, add new one
                    fieldIndex = m_fields.Add(name, true);
                  }
                  // update type and ordinal of the field
                  Field fld = m_fields[fieldIndex];
                  fld.type = Field.Type.Default;
                  fld.ordinal = i;
                }
              }
            }
          }
        }
      }
      // Reached for every source except Excel, JSON and CSV, which set the flag before returning
      // early.
      _isOpen = true;
    }
    /// <summary>
    /// Returns false only the first time a name that was in the collection before Open is seen;
    /// names missing from the dictionary, or already marked, count as duplicates. An empty
    /// dictionary makes every call true.
    /// </summary>
    public bool IsDuplicate(string val, Dictionary<string, bool> dict)
    {
      if (dict.Count == 0 || !dict.ContainsKey(val))
      {
        return true;
      }
      if (dict[val] == true)
      {
        // 2nd or more error found!
        return true;
      }
      dict[val] = true; // 1st error
      // not a duplicate
      return false;
    }

    /// <summary>
    /// Empties the field collection in place, keeping the object, and forgets recorded duplicates,
    /// so the next Open rebuilds fields from the source's columns.
    /// </summary>
    internal void ClearFields()
    {
      if (m_fields != null)
      {
        if (m_fields.Count != 0)
        {
          m_fields.Clear();
        }
      }
      _duplicatedFieldNames.Clear();
    }

    /// <summary>
    /// When the cursor is not open, only the open flag is cleared. Readers the cursor created are
    /// closed and disposed with errors swallowed, then their connection; readers assigned from
    /// outside stay open and their reference is kept.
    /// </summary>
    public void Close()
    {
      if (_isOpen)
      {
        if (_isDataReader)
        {
          if (_disposeReader)
          {
            try
            {
              if (_dataReader != null)
              {
                _dataReader.Close();
                if (_dataReader != null)
                {
                  _dataReader.Dispose();
                }
              }
            }
            catch (Exception) { }
            finally
            {
              _dataReader = null;
            }

            if (_connToClose != null)
            {
              try
              {
                _connToClose.Close();
                if (_connToClose != null)
                {
                  _connToClose.Dispose();
                }
              }
              catch (Exception) { }
              finally
              {
                _connToClose = null;
              }
            }
          }
        }

        // XML sources are reset, while CSV and JSON sources are disposed, so the next Open has to
        // position them again.
        if (_dataSource is XMLDataSource)
          ((XMLDataSource)_dataSource).Reset();
        if (_dataSource is CsvDataSource)
          ((CsvDataSource)_dataSource).Dispose();
        //v18.3 #DSJsonAPI
        if (_dataSource is JsonDataSource)
        {
          ((JsonDataSource)_dataSource).Dispose();
          // The JSON reader reference is dropped as well; the next Open takes a new one from the
          // source.
          _dataReader?.Dispose();
          _dataReader = null;
        }
      }

      _isOpen = false;
    }


    /// <summary>
    /// Get Ordinal of a given list field
    /// WARNING: This must be called only after
    /// cursor is opened and move to the first row.
    /// </summary>
    /// <param name="fieldname">list field name</param>
    /// <returns>ordinal</returns>
    internal int GetListOrdinal(string fieldname)
    {
      // Gives -1 until GetNextRecord has found a first record; sources that are not lists give 0.
      if (NoRecordsAvail)
      {
        return -1;
      }

      if (_listDataSource != null)
      {
        return _listDataSource.GetOrdinal(fieldname);
      }

      return 0;
    }

    /// <summary>
    /// Get given list field value
    /// WARNING: This must be called only after
    /// cursor is opened and move to the first row.
    /// Please refere to the remark of method GetListOrdinal.
    /// <seealso cref="GetListOrdinal"/>
    /// </summary>
    /// <param name="fieldname">list field name</param>
    /// <param name="idx">field ordinal</param>
    /// <returns>field value</returns>
    internal object GetListFieldValue(string fieldname, int idx)
    {
      // Null both when there are no records and when the source is not a list.
      if (NoRecordsAvail)
      {
        return null;
      }
      else
      {
        if (_listDataSource != null)
        {
          return _listDataSource.GetValue(fieldname, idx);
        }
      };
      return null;
    }

    /// <summary>
    /// get the size of the result set of this cursor
    /// WARNING: if the cursor is based on DataSet or DataReader (i.e the result set is
    /// extracted from database), the value will be -1 (to get the real size of the result
    /// set, the cursor must read the whole dataset into a List). This could be a problem
    /// if the dataset size is big.
    /// The only way of knowing the actual size is by looping thru the records until EOF.
    /// </summary>
    private int RecordsCount
    {
      get
      {
        // Only the DataSet, DataView, DataTable and row array kinds report a count; readers and
        // XML, CSV, JSON or database sources give -1.
        int val = -1;
        if (_dataSet != null)
        {
          val = _dataSet.Tables[DataMember].Rows.Count;
        }
        else
        {
          if (_dataView != null)
          {
            val = _dataView.Count;
          }
          else
          {
            if (_dataTable != null)
            {
              val = _dataTable.Rows.Count;
            }
            else
            {
              if (_dataRows != null)
              {
                val = _dataRows.Length;
              }
            }
          }
        }
        return val;
      }
    }


    /// <summary>
    /// get the field value of the current record based on the ordinal
    /// </summary>
    /// <param name="idx">ordinal of the field</param>
    /// <returns>value of the field</returns>
    internal object GetFieldValue(int idx)
    {
      if (NoRecordsAvail)
      {
        return null;
      }

      // GetNextRecord increments _recordIndex after deciding on a record, so after the first
      // successful call it is 1 and row 0 is read.
      int realRecordIndex = _recordIndex - 1;

      // Past the end the index is clamped to the last row: with 3 rows, the call that returns EOF
      // leaves _recordIndex at 4, giving 3, clamped to 2. For readers RecordsCount is -1, so this
      // clamps to 0, which the reader branch does not use.
      if (realRecordIndex >= RecordsCount)
      {
        realRecordIndex = Math.Max(RecordsCount - 1, 0);
      }
      if (_dataReader != null)
      {
        // While the reader is positioned, values are read live; after EOF they come from the row
        // copied by GetNextRecord.
        if (!_isEOF)
        {
          return _dataReader.GetValue(idx);
        }

        return _lastRow[idx];
      }
      else
      {
        // These kinds are chosen by which reference is set, not by the flags Open set.
        if (_dataSet != null)
        {
          return _dataSet.Tables[DataMember].Rows[realRecordIndex][idx];
        }
        else
        {
          if (_dataView != null)
          {
            return _dataView[realRecordIndex].Row[idx];
          }
          else
          {
            if (_dataTable != null)
            {
              return _dataTable.Rows[realRecordIndex][idx];
            }
            else
            {
              if (_dataRows != null)
              {
                return _dataRows[realRecordIndex][idx];
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Case-sensitive lookup by name.
    /// </summary>
    internal object GetFieldValue1(string fieldName) => GetFieldValue(fieldName, true);

    /// <summary>
    /// calls GetFieldValue(fieldname) or GetFieldValue(ordinal) depending on the cursor implementation
    /// (GetFieldValue(ordinal) if the cursor is based on IDataReader, GetFieldValue(fieldname) otherwise)
    /// </summary>
    /// <param name="fieldName"></param>
    /// <returns></returns>
    internal object GetFieldValue(string fieldName, bool caseSensitive)
    {
      // Goes through the DataSource getter, so while a reader is held a CSV source is matched only
      // when that reader is a CsvRecordReader. The case flag is used only by XML sources.
      if (DataSource is XMLDataSource dataSource)
      {
        return dataSource.Field(fieldName, false, caseSensitive);
      }

      if (DataSource is CsvDataSource dataSource2)
      {
        return dataSource2.Field(fieldName);
      }

      //v18.3
      if (DataSource is JsonDataSource dataSource18_3)
      {
        return dataSource18_3.Field(fieldName);
      }

      // For readers the name is matched against schema column names ignoring case, whatever
      // caseSensitive says, and the first match's column is read; each call rescans the schema
      // table.
      if (_isDataReader && _dataReader != null)
      {
        DataTable schemaTable = _dataReader.GetSchemaTable();
        if (schemaTable?.Columns.IndexOf("ColumnName") is int nameIndex && nameIndex != -1)
        {
          for (int i = 0; i < schemaTable.Rows.Count; i++)
          {
            if (string.Equals((string)schemaTable.Rows[i][nameIndex], fieldName, StringComparison.InvariantCultureIgnoreCase))
            {
              return _dataReader.GetValue(i);
            }
          }
        }
      }

      // DataSet, DataView, DataTable and row sources have no name lookup here and give null.
      return null;
    }

    internal bool IsFreeForm
    {
      get
      {
        // True only when the resolved data source is an XML source.
        return this.DataSource is XMLDataSource;
      }
    }

    /// <summary>
    /// move cursor to the next record
    /// </summary>
    /// <returns>current position EOF indicator</returns>
    internal bool GetNextRecord(string userId = null, string password = null)
    {
      // Opens on demand with the given credentials, then advances the position for the active kind
      // and returns true while a record is available. Each branch records NoRecordsAvail on the
      // first call, resets cached field values when a record is found, and lets FetchData change
      // the end flag before storing it.
      if (!_isOpen)
      {
        Open(userId, password);
      }

      #region Исключения: вызов события FetchData

      // The end flag is passed by reference, so whatever value the report leaves in it is what
      // gets stored in _isEOF and returned.
      void callFetchData(ref bool isEOF)
      {
        if (_report != null) _report.RaiseFetchData(ref isEOF);
      }

      #endregion

      if (_isDataReader && _dataReader != null)
      {
        bool isEOF;
        // Once EOF was stored, Read is not called again and later calls return false unless
        // FetchData changes the flag.
        if (_isEOF)
        {
          isEOF = true;
        }
        else
        {
          isEOF = (!_dataReader.Read());
          // The index advances even on the read that ends the data.
          _recordIndex++;

          if (!isEOF)
          {
            // Values are copied so GetFieldValue can return the last row after the reader has
            // moved past it.
            var values = new object[_dataReader.FieldCount];
            _dataReader.GetValues(values);
            _lastRow = new List<object>(values);
          }
        }

        if (!isEOF)
          m_fields.ResetCachedValues();
        // On the first call NoRecordsAvail takes the reader's result before FetchData runs, so a
        // FetchData that clears the flag does not change it.
        if (_recordIndex == 1)
        {
          m_fields.ResetCachedValues();
          NoRecordsAvail = isEOF;
        }
        callFetchData(ref isEOF);

        _isEOF = isEOF;

        return !isEOF;
      }
      else
      {
        if (_isDataSet && _dataSet != null)
        {
          bool isEOF;
          // Position-based kinds: with 2 rows, calls one and two see index 0 and 1 and return
          // true, and the third sees 2 and ends.
          if (_recordIndex >= _dataSet.Tables[DataMember].Rows.Count)
          {
            isEOF = true;
          }
          else
          {
            isEOF = false;
          }

          _recordIndex++;
          if (_recordIndex == 1)
          {
            NoRecordsAvail = isEOF;
          }

          if (!isEOF)
            m_fields.ResetCachedValues();
          callFetchData(ref isEOF);

          _isEOF = isEOF;

          return !isEOF;
        }
        else
        {
          if (_isDataView && _dataView != null)
          {
            bool isEOF;
            if (_recordIndex >= _dataView.Count)
            {
              isEOF = true;
            }
            else
            {
              isEOF = false;
            }
            _recordIndex++;
            if (_recordIndex == 1)
            {
              NoRecordsAvail = isEOF;
            }

            if (!isEOF)
              m_fields.ResetCachedValues();
            callFetchData(ref isEOF);

            _isEOF = isEOF;

            return !isEOF;
          }
          else
          {
            if (_isDataTable && _dataTable != null)
            {
              bool isEOF;
              if (_recordIndex >= _dataTable.Rows.Count)
              {
                isEOF = true;
              }
              else
              {
                isEOF = false;
              }
              _recordIndex++;
              if (_recordIndex == 1)
              {
                NoRecordsAvail = isEOF;
              }

              if (!isEOF)
                m_fields.ResetCachedValues();
              callFetchData(ref isEOF);

              _isEOF = isEOF;

              return !isEOF;
            }
            else
            {
              if (_isDataRows && _dataRows != null)
              {
                bool isEOF;
                if (_recordIndex >= _dataRows.Length)
                {
                  isEOF = true;
                }
                else
                {
                  isEOF = false;
                }
                _recordIndex++;
                if (_recordIndex == 1)
                {
                  NoRecordsAvail = isEOF;
                }

                if (!isEOF)
                  m_fields.ResetCachedValues();
                callFetchData(ref isEOF);

                _isEOF = isEOF;

                return !isEOF;
              }
              else
              {
                // XML sources move to the first record on the first call and to the next one on
                // later calls, and their own EOF flag decides the result.
                if (_dataSource is XMLDataSource dataSource)
                {
                  bool isEOF;
                  if (_recordIndex == 0)
                  {
                    dataSource.MoveFirst();
                  }
                  else
                  {
                    dataSource.MoveNext();
                  }

                  isEOF = dataSource.EOF;
                  _recordIndex++;
                  if (_recordIndex == 1)
                  {
                    NoRecordsAvail = isEOF;
                  }

                  if (!isEOF)
                    m_fields.ResetCachedValues();
                  callFetchData(ref isEOF);

                  _isEOF = isEOF;

                  return !isEOF;
                }
                else
                {
                  // JSON-source
                  //v18.3 #DSJsonAPI
                  if (_dataSource is JsonDataSource dataSource18_3)
                  {
                    bool isEOF;
                    // JSON and CSV sources were moved to their first record by Open, so the first
                    // call only reads EOF and later calls move forward.
                    if (_recordIndex == 0)
                    {
                      isEOF = dataSource18_3.EOF;
                    }
                    else
                    {
                      dataSource18_3.MoveNext();
                    }
                    isEOF = dataSource18_3.EOF;
                    _recordIndex++;

                    if (_recordIndex == 1)
                    {
                      NoRecordsAvail = isEOF;
                    }

                    if (!isEOF)
                      m_fields.ResetCachedValues();
                    callFetchData(ref isEOF);

                    _isEOF = isEOF;

                    return !isEOF;
                  }
                  else
                  {
                    // CSv-source
                    //v2.4
                    if (_dataSource is CsvDataSource dataSourceCsv)
                    {
                      bool isEOF;
                      if (_recordIndex == 0)
                      {
                        isEOF = dataSourceCsv.EOF;
                      }
                      else
                      {
                        dataSourceCsv.MoveNext();
                        isEOF = dataSourceCsv.EOF;
                      }

                      _recordIndex++;
                      if (_recordIndex == 1)
                      {
                        NoRecordsAvail = isEOF;
                      }

                      if (!isEOF)
                        m_fields.ResetCachedValues();
                      callFetchData(ref isEOF);

                      _isEOF = isEOF;

                      return !isEOF;
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Fallback when no branch above applies, including no source at all or a database source
      // with neither connection string nor SQL: the first call reports one record and every later
      // call reports the end, subject to FetchData.
      bool end;
      if (_recordIndex == 0)
      {
        end = false;
      }
      else
      {
        end = true;
      }
      _recordIndex++;
      if (_recordIndex == 1)
      {
        NoRecordsAvail = end;
      }
      if (!end)
        m_fields.ResetCachedValues();
      callFetchData(ref end);

      _isEOF = end;

      return !end;
    }

    /// <summary>
    /// not supported, legacy property
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public FieldCollection Fields
    {
      // Goes through GetFields with no credentials, so reading it may open and close the source.
      get
      {
        return GetFields();
      }
    }

    /// <summary>
    /// IMPORTANT: array of fields is created dynamic from result
    /// set on the first call to Open() method; typically in BOF method
    /// of the section. but we don't have BoF yet so create the fields
    /// collection here and let Open() method create the fields from result set
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public FieldCollection GetFields(string userId = null, string password = null)
    {
      // An open cursor already has its fields, so the collection is returned without taking the
      // lock.
      if (m_fields != null && _isOpen)
      {
        return m_fields;
      }
      lock (_lockObj)
      {
        // The open state is checked again under the lock; a closed cursor is opened only to build
        // the fields and then closed, which for database sources runs the query.
        if (!_isOpen)
        {
          try
          {
            Open(userId, password);
          }
          finally
          {
            // Close runs even when Open throws, and the exception still reaches the caller.
            Close();
          }
        }
      }
      return m_fields;
    }

    internal bool IsListDataSourceNull => _listDataSource == null;

    /// <summary> This method loads Excel queries using OLE DB Provider.  </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CreateExcelDataSource(DbDataSource dataSource)
    {
      // The query runs through a QueryExecutor built from a new service container, the data
      // providers of the default reporting configuration and a default resource locator.
      var provider = (IExpressionEvaluatorService)new System.ComponentModel.Design.ServiceContainer().GetService(typeof(IExpressionEvaluatorService));
      var customDataProvidersFactory = new CustomDataProvidersFactory(new GrapeCity.ActiveReports.Configuration.ReportingConfiguration(new GrapeCity.ActiveReports.Configuration.DefaultConfigurationProvider()).DataProviders, null);
      var resourceLocator = new DefaultResourceLocator();
      var dataProviderConnectionManager = new QueryExecutor(customDataProvidersFactory, provider, resourceLocator);
      // The source's connection string, provider name and command text are wrapped as expressions
      // for the executor.
      var connectionProperties = new ConnectionProperties { ConnectString = (ExpressionInfo)dataSource.ConnectionString, DataProvider = dataSource.ProviderName };
      var query = new Query { CommandText = (ExpressionInfo)dataSource.CommandText };

      // The schema is read only when no fields exist yet. Each field is updated through the index
      // of its name, so a duplicate name updates the field that already has that name.
      if (this.m_fields.Count == 0)
      {
        var dataTable = dataProviderConnectionManager.GetQuerySchema(connectionProperties, query, null);
        var i = 0;
        foreach (IFieldInfo item in dataTable.Fields)
        {
          var fieldIndex = this.m_fields.IndexOf(item.Name);
          if (fieldIndex == -1)
          {
            fieldIndex = this.m_fields.Add(item.Name, true);
          }
          else
          {
            this._duplicatedFieldNames.Add(item.Name);
          }
          var f = this.m_fields[fieldIndex];
          f.type = Field.Type.Default;
          f.ordinal = i;
          ++i;
        }
      }
      // A reader is taken at every Open, even when the fields already existed; the cursor owns it,
      // but no connection is stored in _connToClose.
      this._dataReader = dataProviderConnectionManager.GetReader(connectionProperties, query, null);
      this._isDataReader = true;
      this._disposeReader = true;
      // Open returns right after this call, so the open state is set here.
      this._isOpen = true;
    }
  }
}
