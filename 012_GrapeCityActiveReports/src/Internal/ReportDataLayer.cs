/*
 * Adapts many kinds of report data (ADO.NET readers, data sets, tables, views and row sets,
 * database and file sources, lists, or nothing) to one forward-only record cursor that report code
 * reads through ReportDataLayer. Setting DataSource closes the current adapter, picks a nested
 * DataSourceLayerBase subclass by the runtime type of the value, and moves the FetchData
 * subscription to it. Each adapter fills a shared FieldCollection in OnOpen, advances in
 * GetNextRecord, and serves values by ordinal or by name. Each GetNextRecord implementation raises
 * FetchData before storing its end flag, so a handler can change the end-of-data decision. Callers
 * open the source, or let GetNextRecord or GetFields open it, before reading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.AR.Data;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Thin front over the adapter held in _dataImpl. Public reads delegate to it through
    /// null-conditional access, so an unset adapter gives null, -1 or false, and true for
    /// NoRecordsAvail.
    /// </summary>
    internal sealed class ReportDataLayer : FieldDataLayer, IDisposable
    {
        /// <summary>
        /// The active adapter. It starts as an EmptyDataLayer and is replaced on each DataSource
        /// assignment, which also moves the FetchData hookup to the new adapter.
        /// </summary>
        private DataSourceLayerBase _dataImpl;
        /// <summary>
        /// Passed to the database and file adapters so that, when they open, they can mark the
        /// parameter query as custom and build parameterized SQL or recordset patterns.
        /// </summary>
        private readonly IParametersProvider _parametersProvider;
        /// <summary>
        /// A delegate rather than a value, so adapters evaluate it at open time and use whatever
        /// locator is current then.
        /// </summary>
        private Func<ResourceLocator> _resourceLocatorFn;
        /// <summary>
        /// Guards the probing open and close in GetFields, so concurrent field requests do not open
        /// the same adapter twice.
        /// </summary>
        private readonly object _lockObj = new object();
        private bool _disposed;
        /// <summary>
        /// Stored here as well as on a DataSetLayer, so a DataSet assigned after DataMember is set
        /// still receives the member name.
        /// </summary>
        private string _dataMember;

        /// <summary>
        /// Binds the layer to a section report. Parameter calls go to the report's Parameters
        /// collection, and the resource locator is read from the report each time an adapter asks
        /// for it.
        /// </summary>
        public static FieldDataLayer CreateForReport(SectionReport report)
        {
            return new ReportDataLayer(
                new ReportParametersProvider(report),
                () => report.ResourceLocator
            );
        }

        internal ReportDataLayer(IParametersProvider parametersProvider, Func<ResourceLocator> resourceLocatorFn)
        {
            _parametersProvider = parametersProvider;
            // Starting with an EmptyDataLayer means reads produce one blank record until a real
            // source is assigned.
            _dataImpl = new EmptyDataLayer(this);
            // Routes the adapter's FetchData through OnFetchData to this layer's own FetchData
            // event.
            _dataImpl.FetchData += OnFetchData;
            _resourceLocatorFn = resourceLocatorFn;
        }

        public string DataMember
        {
            get => _dataMember;
            // Forwarded at once when the adapter is a DataSetLayer. Otherwise the value is only
            // stored, for a DataSet assigned later.
            set
            {
                if (_dataImpl is DataSetLayer recordset)
                {
                    recordset.DataMember = value;
                }

                _dataMember = value;
            }
        }

        /// <summary>
        /// Open resets the adapter flag to true, and only the first GetNextRecord after an open
        /// sets it from that read's end flag. So it is true before any read and when the first read
        /// found nothing.
        /// </summary>
        public bool NoRecordsAvail => _dataImpl?.NoRecordsAvail ?? true;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The adapter is disposed only on the first call. The disposing argument does not change
        /// what happens.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _dataImpl?.Dispose();
            }

            _disposed = true;
        }

        public object DataSource
        {
            get => _dataImpl?.DataSource;
            // Any assignment, even of the same object, closes the current adapter and builds a
            // fresh one, so reading restarts from a new open.
            set
            {
                // Close runs on the old adapter before it is replaced, so readers and connections
                // it opened are released first.
                Close();

                if (_dataImpl != null)
                {
                    // Unsubscribing keeps the old adapter from raising this layer's FetchData if
                    // something still drives it.
                    _dataImpl.FetchData -= OnFetchData;
                }

                // Each value takes the first case that matches, so order decides the adapter. An
                // IListDataSource with a non-null List is checked first, an IDataReader before
                // DataSet, DbDataSource before the general IDataSource, and a plain IList last. A
                // value that matches none, null included, gets an EmptyDataLayer. A new
                // DataSetLayer receives the stored DataMember.
                _dataImpl = value switch
                {
                    IListDataSource d when d.List != null => new ListDataSourceLayer(d, this),
                    IDataReader dataReader => new DataReaderLayer(dataReader, this),
                    DataSet ds => new DataSetLayer(ds, this) { DataMember = _dataMember },
                    DbDataSource dbDataSource => new DbDataSourceLayer(dbDataSource, _parametersProvider, this, _resourceLocatorFn),
                    IDataSource fileDataSource => new FileSourceLayer(fileDataSource, _parametersProvider, this, _resourceLocatorFn),
                    DataView dataView => new DataViewLayer(dataView, this),
                    DataTable dt => new DataTableLayer(dt, this),
                    DataRowCollection rows => new DataRowLayer(rows, this),
                    DataRow[] rows => new DataRowLayer(rows, this),
                    IList l => new ListDataSourceLayer(l, this),
                    _ => new EmptyDataLayer(this)
                };

                if (_dataImpl != null)
                {
                    _dataImpl.FetchData += OnFetchData;
                }
            }
        }

        /// <summary>
        /// Handlers receive the adapter's end-of-data flag and return the flag to use. With several
        /// handlers, the multicast delegate yields the last handler's result. The returned value
        /// becomes the adapter's stored end state and decides what GetNextRecord returns.
        /// </summary>
        public event Func<bool, bool> FetchData;

        /// <summary>
        /// With no handler the flag passes through unchanged. Example: if a handler returns false
        /// when eof is true, the adapter stores false and GetNextRecord reports one more record.
        /// </summary>
        private bool OnFetchData(bool eof)
        {
            return FetchData?.Invoke(eof) ?? eof;
        }

        /// <summary>
        /// Reflects the end flag stored by the last advance, after FetchData handlers ran. It is
        /// not a fresh check of the source.
        /// </summary>
        public bool EOF => _dataImpl?.IsEof ?? false;

        /// <summary>
        /// Opens only a closed adapter. The credentials matter to the database adapter, which
        /// passes them to SetCredentials; the in-memory and file adapters ignore them.
        /// </summary>
        public void Open(string userid = null, string password = null)
        {
            if (_dataImpl != null && !_dataImpl.IsOpen)
            {
                _dataImpl.Open(userid, password);
            }
        }

        public void Close()
        {
            if (_dataImpl != null && _dataImpl.IsOpen)
            {
                _dataImpl.Close();
            }
        }

        /// <summary>
        /// Gives -1 when the first read found no record or the adapter is not a list. Otherwise the
        /// list wrapper decides the ordinal.
        /// </summary>
        public int GetListOrdinal(string fieldName)
        {
            if (NoRecordsAvail)
            {
                return -1;
            }

            return _dataImpl is ListDataSourceLayer ls ? ls.GetListOrdinal(fieldName) : -1;
        }

        /// <summary>
        /// Reads a value by name and ordinal from the list wrapper, independent of the cursor. It
        /// is null when no record is available or the adapter is not a list.
        /// </summary>
        public object GetListFieldValue(string fieldName, int ordinal)
        {
            if (NoRecordsAvail)
            {
                return null;
            }

            return _dataImpl is ListDataSourceLayer ls ? ls.GetFieldValue(fieldName, ordinal) : null;
        }

        /// <summary>
        /// Counts rows only for the table-based adapters: row array, DataSet table, DataTable and
        /// DataView. Reader, list, file and empty adapters report -1.
        /// </summary>
        private int RecordsCount => _dataImpl?.RecordsCount ?? -1;

        /// <summary>
        /// Goes through the base GetFieldValue, which returns null when no record is available and
        /// clamps a past-the-end row index to the last row.
        /// </summary>
        public object GetFieldValue(int ordinal) => _dataImpl?.GetFieldValue(ordinal);

        /// <summary>
        /// Only the reader, database, list and file adapters look values up by name. The
        /// table-based and empty adapters return null here.
        /// </summary>
        public object GetFieldValue(string fieldName, bool isOutputformatNull) => _dataImpl?.GetFieldValue(fieldName, isOutputformatNull);

        public bool IsFreeForm => DataSource is XMLDataSource;

        /// <summary>
        /// Opens on demand, so the first call both opens and advances. Because Open resets the
        /// record index, a read after Close starts again from the first row for table-based
        /// sources. Reader-based sources continue from wherever the reader stands.
        /// </summary>
        public bool GetNextRecord(string userId = null, string password = null)
        {
            if (_dataImpl != null && !_dataImpl.IsOpen)
            {
                Open(userId, password);
            }

            return _dataImpl?.GetNextRecord(userId, password) ?? false;
        }

        /// <summary>
        /// Hidden from the code editor's member list. Reading it can open and close the adapter,
        /// through GetFields.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FieldCollection Fields => GetFields();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public FieldCollection GetFields(string userid = null, string password = null)
        {
            if (_dataImpl == null)
            {
                return new FieldCollection(this);
            }

            if (_dataImpl.Fields == null || !_dataImpl.IsOpen)
            {
                // The probe opens and then always closes a closed adapter, under the lock, just to
                // fill the fields. If Open throws, Close still runs and the exception propagates.
                // An adapter that is already open is left open and untouched.
                lock (_lockObj)
                {
                    if (!_dataImpl.IsOpen)
                    {
                        try
                        {
                            Open(userid, password);
                        }
                        finally
                        {
                            Close();
                        }
                    }
                }
            }

            // For JSON sources each field is copied under a name from JsonFieldNameCleaner, with a
            // trimmed copy of that name. The adapter's own collection keeps the raw names, and
            // every call builds a new collection.
            var sourceFields = _dataImpl.Fields;
            if (DataSource is JsonDataSource)
            {
                var filteredFields = new FieldCollection(this);
                foreach (Field field in sourceFields)
                {
                    var cleanedFieldName = JsonFieldNameCleaner.CleanJsonFieldName(field.Name, this);
                    var newField = new Field
                    {
                        type = field.type,
                        ordinal = field.ordinal,
                        Value = field.Value,
                        name = cleanedFieldName,
                        trimmedName = cleanedFieldName.Trim(),
                    };
                    filteredFields.Add(newField);
                }

                return filteredFields;
            }

            return sourceFields;
        }

        /// <summary>
        /// True only for a list adapter whose stored data object is null.
        /// </summary>
        public bool IsListDataSourceNull => _dataImpl is ListDataSourceLayer && _dataImpl.DataSource == null;

        /// <summary>
        /// Produces one entry per reader column, in column order, so a list index equals the column
        /// ordinal. Names come from the schema table's ColumnName column when the schema has at
        /// least as many rows as the reader has fields. Otherwise every column gets a generated
        /// name: Field0, Field1 and so on. Example: columns Id, Name and Id give the list Id, Name,
        /// null.
        /// </summary>
        private static List<string> GetFields(IDataReader dataReader)
        {
            var fieldList = new List<string>();
            int numfields = dataReader.FieldCount;
            int i;

            var dt = dataReader.GetSchemaTable();
            int colOrdinal = -1;
            // A missing schema, or one shorter than FieldCount, leaves colOrdinal at -1. Generated
            // names are then used for all columns, not only the ones without a schema row.
            if (dt != null && dt.Rows.Count >= numfields)
                colOrdinal = dt.Columns.IndexOf("ColumnName");

            for (i = 0; i < numfields; i++)
            {
                if (dt != null && colOrdinal != -1)
                {
                    // When a column is selected twice, the schema table holds the same name twice.
                    // A duplicate entry adds a NULL value to the field list.
                    // NULL values are omitted later and that way duplicate names are removed from the
                    // field list

                    // assumption: we only want to associate fields with distinct names to columns, the first time they occur.        
                    string fldName = dt.Rows[i][colOrdinal].ToString();
                    // IndexOf scans the list linearly, so building it takes time quadratic in the
                    // column count.
                    if (fieldList.IndexOf(fldName) == -1) fieldList.Add(fldName);
                    else fieldList.Add(null);

                }
                else
                {
                    string fldName = "Field" + i.ToString();
                    if (fieldList.IndexOf(fldName) == -1) fieldList.Add(fldName);
                    else fieldList.Add(null);
                }
            }
            return fieldList;
        }

        /// <summary>
        /// The report parameter operations that the database and file adapters call while opening.
        /// </summary>
        internal interface IParametersProvider
        {
            void SetParameterQueryAsCustom();
            void ClearQueryCreated();
            bool AtLeastOneQueryCreated();
            string ParamQueryBuild(string dataSourceSql, bool designTime);
        }

        /// <summary>
        /// Forwards each call to the report's Parameters collection, or to ParamQuery.Build with
        /// the report.
        /// </summary>
        private class ReportParametersProvider : IParametersProvider
        {
            private SectionReport _report;

            public ReportParametersProvider(SectionReport report)
            {
                _report = report;
            }

            public void SetParameterQueryAsCustom()
            {
                _report.Parameters.SetParameterQueryAsCustom();
            }

            public void ClearQueryCreated()
            {
                _report.Parameters.ClearQueryCreated();
            }

            public bool AtLeastOneQueryCreated()
            {
                return _report.Parameters.AtLeastOneQueryCreated();
            }

            public string ParamQueryBuild(string sql, bool designTime)
            {
                return ParamQuery.Build(_report, sql, designTime);
            }
        }

        /// <summary>
        /// Base class for all Recordset implementations.
        /// </summary>
        private abstract class DataSourceLayerBase : IDisposable
        {
            /// <summary>
            /// The owning layer, used here only as the owner when the field collection is created
            /// in Open.
            /// </summary>
            private readonly ReportDataLayer _dataLayer;
            /// <summary>
            /// Set from the result of OnOpen. Close calls OnClose only while this is true, so a
            /// failed open never runs OnClose.
            /// </summary>
            private bool _isOpened;
            /// <summary>
            /// The end flag after FetchData handlers ran. Reader-based adapters use it to serve
            /// values from their cached last row.
            /// </summary>
            protected bool _isEOF;
            /// <summary>
            /// Reset to true by Open and set from the raw end flag of the first advance only,
            /// before FetchData handlers run. A handler therefore cannot change it.
            /// </summary>
            internal bool NoRecordsAvail;
            /// <summary>
            /// Counts advances since Open. After an advance, the current row index is _recordIndex
            /// minus one.
            /// </summary>
            protected int _recordIndex;
            /// <summary>
            /// Created on the first Open and kept across Close and reopen. The base Dispose clears
            /// it.
            /// </summary>
            protected FieldCollection m_fields;

            /// <summary>
            /// Is used in derived classes to fill m_fields with available field names.
            /// </summary>
            /// <returns>Returns true if successful; otherwise, false.</returns>
            protected abstract bool OnOpen(string userid, string password);

            /// <summary>
            /// Is used in derived classes to free resources.
            /// </summary>
            protected abstract void OnClose();

            /// <summary>
            /// Is used in derived classes to get the field value for current record.
            /// </summary>
            /// <param name="ordinal">The field ordinal.</param>
            /// <returns>The field value.</returns>
            public abstract object GetFieldValue(int rowIndex, int ordinal);

            /// <summary>
            /// Is used in derived classes to prepare next record for processing.
            /// </summary>
            /// <param name="userId">The user id.</param>
            /// <param name="password">The password.</param>
            /// <returns>Returns true if next record is available; otherwise, false.</returns>
            public abstract bool GetNextRecord(string userId = null, string password = null);

            public FieldCollection Fields => m_fields;

            /// <summary>
            /// Initializes a new instance of the <see cref="DataSourceLayerBase"/> class.
            /// </summary>
            /// <param name="dataSource">The data object.</param>
            /// <param name="dataLayer">The parent data layer.</param>
            public DataSourceLayerBase(object dataSource, ReportDataLayer dataLayer)
            {
                _dataLayer = dataLayer;
                DataSource = dataSource;
            }

            /// <summary>
            /// Gets the data object.
            /// </summary>
            public object DataSource { get; }

            /// <summary>
            /// Closes available data.
            /// </summary>
            public void Close()
            {
                // Closing an adapter that is not open does nothing, so Close can be called
                // repeatedly.
                if (_isOpened)
                {
                    OnClose();
                    _isOpened = false;
                }
            }

            /// <summary>
            /// Opens available data.
            /// </summary>
            /// <param name="userid">The user id.</param>
            /// <param name="password">The password.</param>
            public void Open(string userid, string password)
            {
                // A second Open while already open does nothing. Otherwise the cursor state is
                // reset before OnOpen runs, so every reopen starts before the first record.
                if (_isOpened)
                    return;

                if (m_fields == null)
                {
                    m_fields = new FieldCollection(_dataLayer);
                }

                NoRecordsAvail = true;
                _isEOF = false;
                _recordIndex = 0;
                try
                {
                    // If OnOpen returns false the adapter stays closed; the adapters here all
                    // return true. An exception is rethrown through
                    // DataExceptionMessages.WrapException, leaving the adapter closed with its
                    // cursor reset.
                    _isOpened = OnOpen(userid, password);
                }
                catch (Exception ex)
                {
                    throw DataExceptionMessages.WrapException(ex);
                }
            }

            /// <summary>
            /// Gets the field value for current record.
            /// </summary>
            /// <param name="ordinal">The field ordinal.</param>
            /// <returns>The field value.</returns>
            public object GetFieldValue(int ordinal)
            {
                // Returns null when the first advance found no record, without touching the
                // adapter.
                if (NoRecordsAvail)
                    return null;

                // Example for a 3-row table: after the first advance _recordIndex is 1, so row 0
                // is read. After the advance that hits the end, _recordIndex is 4 and the row
                // would be 3, so it is clamped to 2, and the last row stays readable after end of
                // data. With a count of -1, the index always becomes 0.
                var rowOrdinal = _recordIndex - 1;

                if (rowOrdinal >= RecordsCount)
                    rowOrdinal = Math.Max(RecordsCount - 1, 0);

                return GetFieldValue(rowOrdinal, ordinal);
            }

            /// <summary>
            /// Releases the data.
            /// </summary>
            public virtual void Dispose()
            {
                // Clears only the field collection. Several subclasses override Dispose without
                // calling this.
                m_fields = null;
            }

            /// <summary>
            /// -1 means the adapter cannot count its rows. GetFieldValue then always passes row 0,
            /// which the reader-based adapters ignore.
            /// </summary>
            public virtual int RecordsCount => -1;

            public virtual bool IsEof => _isEOF;

            public bool IsOpen => _isOpened;

            public virtual object GetFieldValue(string fieldName, bool isOutputformatNull)
            {
                return null;
            }

            public event Func<bool, bool> FetchData;

            /// <summary>
            /// Gives the owner the chance to replace the end flag. With no subscriber, the flag
            /// keeps its value.
            /// </summary>
            protected void OnRaiseFetchData(ref bool eof)
            {
                if (FetchData != null)
                {
                    eof = FetchData(eof);
                }
            }
        }

        /////////////////////////////////////////////////////
        /// 
        private class DataReaderLayer : DataSourceLayerBase
        {
            /// <summary>
            /// The reader supplied through DataSource. OnClose leaves it open, so after a reopen
            /// reading continues from the reader's current position.
            /// </summary>
            private IDataReader _dataReader;
            /// <summary>
            /// A flag separate from the base one. Once set, later OnOpen calls skip filling the
            /// fields, and nothing in this class clears it.
            /// </summary>
            private bool _isOpened;
            /// <summary>
            /// A copy of the last row read successfully, used for values once the end flag is set.
            /// </summary>
            private List<object> _lastRow = new List<object>();

            public DataReaderLayer(IDataReader dataSource, ReportDataLayer dataLayer) : base(dataSource, dataLayer)
            {
                _dataReader = dataSource;
            }

            protected override bool OnOpen(string userid, string password)
            {
                if (_isOpened)
                    return _isOpened; // ignore it

                // Null entries from GetFields mark repeated names and are skipped. Each kept field
                // still gets its real column ordinal, so ordinals can have gaps.
                List<string> fieldNames = GetFields(_dataReader);
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    string col = fieldNames[i];
                    if (col != null)
                    {
                        int num = m_fields.Add(col, true);
                        Field field = m_fields[num];
                        field.type = Field.Type.Default;
                        field.ordinal = i;
                    }
                }

                _isOpened = true;
                return _isOpened;
            }

            protected override void OnClose()
            {
                // do nothing
            }

            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                // A reader has no current row after the end, so cached values are used then.
                // rowIndex is ignored because the reader only knows its current row.
                return _isEOF ? _lastRow[ordinal] : _dataReader.GetValue(ordinal);
            }

            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;

                if (_isEOF)
                {
                    eof = true;
                }
                else
                {
                    // _recordIndex grows only on reads that return a row or reach the end. Once
                    // the end flag is stored, later calls leave it alone.
                    eof = !_dataReader.Read();
                    _recordIndex++;

                    if (!eof)
                    {
                        object[] values = new object[_dataReader.FieldCount];
                        _dataReader.GetValues(values);
                        _lastRow = new List<object>(values);
                    }
                }

                if (!eof)
                {
                    m_fields.ResetCachedValues();

                }

                // On the first advance, field caches are reset even for an empty reader, and
                // NoRecordsAvail records whether that first read found nothing.
                if (_recordIndex == 1)
                {
                    m_fields.ResetCachedValues();
                    NoRecordsAvail = eof;
                }

                // Handlers may flip eof either way. The adjusted value is both stored and used for
                // the result.
                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }

            public override object GetFieldValue(string fieldName, bool isOutputformatNull)
            {
                // Matches the name against the schema's ColumnName values case-insensitively, and
                // the first match wins. It returns the reader's current value, not the cached row,
                // and gives null when there is no schema, no ColumnName column or no match.
                DataTable schemaTable = _dataReader.GetSchemaTable();
                int? colNameCol = schemaTable?.Columns.IndexOf("ColumnName");
                if (colNameCol != null && colNameCol != -1)
                {
                    for (int i = 0; i < schemaTable.Rows.Count; i++)
                    {
                        if (string.Equals((string)schemaTable.Rows[i][colNameCol.Value], fieldName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return _dataReader.GetValue(i);
                        }
                    }
                }
                return null;
            }
        }

        /////////////////////////////////////////////////////
        ///

        private class DataRowLayer : DataSourceLayerBase
        {
            /// <summary>
            /// The rows to read. A DataRowCollection is copied into a new array at construction, so
            /// rows added to the table later are not seen.
            /// </summary>
            private DataRow[] _dataRows = null;

            public DataRowLayer(DataRowCollection dataSource, ReportDataLayer dataLayer)
                : base(dataSource, dataLayer)
            {
                DataRow[] tmpDataRows = new DataRow[dataSource.Count];
                dataSource.CopyTo(tmpDataRows, 0);
                _dataRows = tmpDataRows;
            }

            /// <summary>
            /// An array is used as given, not copied.
            /// </summary>
            public DataRowLayer(DataRow[] dataSource, ReportDataLayer dataLayer)
                : base(dataSource, dataLayer)
            {
                _dataRows = dataSource;
            }

            /// <summary>
            /// Field names come from the columns of the first row's table and are applied to every
            /// row. An empty array opens with no fields. IndexOf lets a reopen update an existing
            /// field's ordinal instead of adding it again.
            /// </summary>
            protected override bool OnOpen(string userId, string password)
            {
                if (_dataRows.Length != 0)
                {
                    DataColumnCollection dataColls = _dataRows[0].Table.Columns;
                    for (int i = 0, loopTo = dataColls.Count; i < loopTo; i++)
                    {
                        string col = dataColls[i].ColumnName;
                        int num = m_fields.IndexOf(col);
                        if (num == -1)
                        {
                            // add the field.
                            num = m_fields.Add(col, true);
                        }

                        Field field = m_fields[num];
                        field.type = Field.Type.Default;
                        field.ordinal = i;
                    }
                }
                return true;
            }

            protected override void OnClose()
            {
                // do nothing
            }

            /// <summary>
            /// Drops only the array reference; the rows and their table are left as they are.
            /// </summary>
            public override void Dispose()
            {
                if (_dataRows != null)
                {
                    _dataRows = null;
                }
            }

            public override int RecordsCount => _dataRows.Length;

            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                // rowIndex comes from the base clamp, so it stays inside a non-empty array even
                // after the end.
                return _dataRows[rowIndex][ordinal];
            }

            /// <summary>
            /// Example with 2 rows: calls one and two see _recordIndex 0 and 1, both below 2, and
            /// return true. Call three sees 2 and ends. With no rows, the first call ends at once
            /// and NoRecordsAvail becomes true. _recordIndex keeps growing after the end.
            /// </summary>
            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;

                if (_recordIndex >= _dataRows.Length)
                {
                    eof = true;
                }
                else
                {
                    eof = false;
                }

                _recordIndex++;
                if (_recordIndex == 1)
                {
                    NoRecordsAvail = eof;
                }

                if (!eof)
                {
                    m_fields.ResetCachedValues();
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }
        }

        /////////////////////////////////////////////////////

        [Serializable()]
        public class DataSetLayerException : Exception
        {
            /// <summary>
            /// Name of the table that was not found, set by DataSetLayer.OnOpen. Callers receive
            /// the exception wrapped by DataSourceLayerBase.Open.
            /// </summary>
            public string DataMember;

            public DataSetLayerException(string message) : base(message)
            {
            }

            /// <summary>
            /// Serialization constructor. It passes the data only to the Exception base.
            /// </summary>
            protected DataSetLayerException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
        }

        /// <summary>
        /// Reads one table of the DataSet, chosen by DataMember. The table is looked up by name on
        /// every access, so changing DataMember while reading changes which table is read.
        /// </summary>
        private class DataSetLayer : DataSourceLayerBase
        {
            private DataSet _dataSet;
            /// <summary>
            /// Table name. A name with no matching table makes OnOpen throw.
            /// </summary>
            public string DataMember;

            public DataSetLayer(DataSet dataSet, ReportDataLayer dataLayer)
                : base(dataSet, dataLayer)
            {
                _dataSet = dataSet;
            }

            protected override bool OnOpen(string userid, string password)
            {
                // The table is checked before any fields are built, and the exception carries the
                // requested name.
                if (_dataSet.Tables[DataMember] == null)
                {
                    throw new DataSetLayerException("Data not found") { DataMember = DataMember };
                }

                DataColumnCollection dataCols = _dataSet.Tables[DataMember].Columns;
                for (int i = 0, loopTo = dataCols.Count; i < loopTo; i++)
                {
                    string col = dataCols[i].ColumnName;
                    int num = m_fields.IndexOf(col);
                    if (num == -1)
                    {
                        // add the field.
                        num = m_fields.Add(col, true);
                    }

                    Field field = m_fields[num];
                    field.type = Field.Type.Default;
                    field.ordinal = i;
                }
                return true;
            }

            protected override void OnClose()
            {
                // do nothing
            }
            /// <summary>
            /// Disposes the DataSet itself, which came in through DataSource.
            /// </summary>
            public override void Dispose()
            {
                _dataSet?.Dispose();
            }

            public override int RecordsCount => _dataSet.Tables[DataMember].Rows.Count;

            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                return _dataSet.Tables[DataMember].Rows[rowIndex][ordinal];
            }

            /// <summary>
            /// Advances the same way as the row-array adapter, counting against the selected
            /// table's rows at each call.
            /// </summary>
            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;

                if (_recordIndex >= _dataSet.Tables[DataMember].Rows.Count)
                {
                    eof = true;
                }
                else
                {
                    eof = false;
                }

                _recordIndex++;
                if (_recordIndex == 1)
                {
                    NoRecordsAvail = eof;
                }

                if (!eof)
                {
                    m_fields.ResetCachedValues();
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }
        }

        /// <summary>
        /// Reads the rows of one DataTable in collection order, indexing Rows by position.
        /// </summary>
        private class DataTableLayer : DataSourceLayerBase
        {
            private DataTable _dataTable;

            public DataTableLayer(DataTable dataTable, ReportDataLayer dataLayer)
                : base(dataTable, dataLayer)
            {
                _dataTable = dataTable;
            }

            /// <summary>
            /// Fields follow the table's columns. IndexOf updates existing fields on a reopen
            /// instead of adding them twice.
            /// </summary>
            protected override bool OnOpen(string userid, string password)
            {
                DataColumnCollection dataCols = _dataTable.Columns;
                for (int i = 0, loopTo = dataCols.Count; i < loopTo; i++)
                {
                    string col = dataCols[i].ColumnName;
                    int num = m_fields.IndexOf(col);
                    if (num == -1)
                    {
                        // add the field.
                        num = m_fields.Add(col, true);
                    }

                    Field field = m_fields[num];
                    field.type = Field.Type.Default;
                    field.ordinal = i;
                }

                return true;
            }

            protected override void OnClose()
            {
                // do nothing.
            }

            /// <summary>
            /// Drops only the reference; the table itself is not disposed.
            /// </summary>
            public override void Dispose()
            {
                if (_dataTable != null)
                {
                    _dataTable = null;
                }
            }

            public override int RecordsCount => _dataTable.Rows.Count;

            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                return _dataTable.Rows[rowIndex][ordinal];
            }

            /// <summary>
            /// Same advance rule as the other table-based adapters: a row is available while
            /// _recordIndex is below the row count at the time of the call.
            /// </summary>
            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;

                if (_recordIndex >= _dataTable.Rows.Count)
                {
                    eof = true;
                }
                else
                {
                    eof = false;
                }

                _recordIndex++;
                if (_recordIndex == 1)
                {
                    NoRecordsAvail = eof;
                }

                if (!eof)
                {
                    m_fields.ResetCachedValues();
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }
        }

        /// <summary>
        /// Walks the rows in the view's own order, after its sort and filter, while field names
        /// come from the underlying table's columns.
        /// </summary>
        private class DataViewLayer : DataSourceLayerBase
        {
            private DataView _dataView;

            public DataViewLayer(DataView dataView, ReportDataLayer dataLayer)
                : base(dataView, dataLayer)
            {
                _dataView = dataView;
            }

            protected override bool OnOpen(string userId, string passowrd)
            {
                DataColumnCollection dataCols = _dataView.Table.Columns;
                for (int i = 0, loopTo = dataCols.Count; i < loopTo; i++)
                {
                    string col = dataCols[i].ColumnName;
                    int num = m_fields.IndexOf(col);
                    if (num == -1)
                    {
                        // add the field.
                        num = m_fields.Add(col, true);
                    }

                    Field field = m_fields[num];
                    field.type = Field.Type.Default;
                    field.ordinal = i;
                }

                return true;
            }

            protected override void OnClose()
            {
                // do nothing
            }

            public override void Dispose()
            {
                if (_dataView != null)
                {
                    _dataView = null;
                }
            }

            /// <summary>
            /// The view's count, which can be lower than the table's row count when a row filter
            /// applies.
            /// </summary>
            public override int RecordsCount => _dataView.Count;

            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                // Position rowIndex is taken in view order, and the value is read from that
                // entry's underlying DataRow.
                return _dataView[rowIndex].Row[ordinal];
            }

            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;

                if (_recordIndex >= _dataView.Count)
                {
                    eof = true;
                }
                else
                {
                    eof = false;
                }

                _recordIndex++;
                if (_recordIndex == 1)
                {
                    NoRecordsAvail = eof;
                }

                if (!eof)
                {
                    m_fields.ResetCachedValues();
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }
        }

        /////////////////////////////////////////////////////
        ///

        private class DbDataSourceLayer : DataSourceLayerBase
        {
            private readonly DbDataSource _dataSource;
            private readonly IParametersProvider _parametersProvider;
            /// <summary>
            /// The last row read, used once the end flag is set. It stays null until a row has been
            /// read.
            /// </summary>
            private List<object> _lastRow;
            /// <summary>
            /// The connection created in OnOpen, kept so OnClose and Dispose can close it with the
            /// reader.
            /// </summary>
            private IDbConnection _connToClose;
            private IDataReader _dataReader;
            private Func<ResourceLocator> _resourceLocatorFn;

            public DbDataSourceLayer(DbDataSource dataSource, IParametersProvider parametersProvider, ReportDataLayer dataLayer,
                Func<ResourceLocator> resourceLocatorFn) : base(dataSource, dataLayer)
            {
                _dataSource = dataSource;
                _parametersProvider = parametersProvider;
                _resourceLocatorFn = resourceLocatorFn;
            }

            /// <summary>
            /// Marks the parameter query as custom first. Then the first provider name tested
            /// builds its reader through CreateExcelDataSource; other providers open a connection
            /// and run a command. With neither a connection string nor SQL, no reader is created
            /// and the open still succeeds, so the first GetNextRecord throws DataSourceException.
            /// </summary>
            protected override bool OnOpen(string userid, string password)
            {
                _parametersProvider.SetParameterQueryAsCustom();

                if (_dataSource.ProviderName == "EXCEL")
                {
                    CreateExcelDataSource(_dataSource, _resourceLocatorFn);
                }
                else
                {
                    // For the second provider name tested, an empty or whitespace CommandText is
                    // refused before any connection is made.
                    if (_dataSource.ProviderName == "SQLITE" && String.IsNullOrWhiteSpace(_dataSource.CommandText))
                        throw new DataSourceException(DataSourceException.Codes.General, Resources.CommandTextEmptyErrorMessage);

                    if (!string.IsNullOrEmpty(_dataSource.ConnectionString) ||
                        !string.IsNullOrEmpty(_dataSource.SQL))
                    {
                        // CreateConnection may yield null. No credentials are set and nothing is
                        // opened then, and the null connection is still handed to CreateCommand.
                        IDbConnection conn = _dataSource.CreateConnection();
                        if (conn != null)
                        {
                            try
                            {
                                // SetCredentials returns the connection string to use with these
                                // credentials. A provider that throws NotImplementedException
                                // keeps the connection string it was created with.
                                conn.ConnectionString = _dataSource.SetCredentials(userid, password);
                            }
                            catch (NotImplementedException)
                            {
                                // the providers which can't set credentials
                            }

                            conn.Open();  // ok, open connection
                        }

                        _connToClose = conn;

                        // If the report has built at least one parameter query, the SQL is
                        // rewritten by ParamQueryBuild and used as the command text. Otherwise the
                        // query-created state is cleared and CreateCommand receives null text.
                        if (_parametersProvider.AtLeastOneQueryCreated())
                        {
                            string mySQL = _parametersProvider.ParamQueryBuild(_dataSource.SQL, false);
                            try
                            {
                                _dataReader = ((IDbDataSource)_dataSource).CreateCommand(mySQL, conn).ExecuteReader();
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                        else
                        {
                            _parametersProvider.ClearQueryCreated();
                            _dataReader = ((IDbDataSource)_dataSource).CreateCommand(null, conn).ExecuteReader();
                        }

                        // Columns with repeated names are skipped, and each kept field takes the
                        // reader's column ordinal.
                        List<string> fieldNames = GetFields(_dataReader);
                        for (int i = 0; i < fieldNames.Count; i++)
                        {
                            string col = fieldNames[i];
                            if (col != null)
                            {
                                int num = m_fields.Add(col, true);
                                Field field = m_fields[num];
                                field.type = Field.Type.Default;
                                field.ordinal = i;
                            }
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Closes and disposes the reader, then the connection. Errors from each step are
            /// swallowed, so the connection is still released when the reader fails. Both
            /// references are nulled, so a reopen starts fresh.
            /// </summary>
            protected override void OnClose()
            {
                try
                {
                    _dataReader?.Close();
                    _dataReader?.Dispose();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _dataReader = null;
                }

                try
                {
                    _connToClose?.Close();
                    _connToClose?.Dispose();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _connToClose = null;
                }
            }

            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                // Once the end flag is set, values come from the cached last row. rowIndex is
                // ignored.
                return _isEOF ? _lastRow[ordinal] : _dataReader.GetValue(ordinal);
            }

            /// <summary>
            /// Builds an executor around the source's single provider and the resource locator
            /// current at open time. It reads the query schema into fields only when the collection
            /// is empty, then keeps the reader the executor returns.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void CreateExcelDataSource(DbDataSource dbDataSource, Func<ResourceLocator> resourceLocatorFn)
            {
                // A new ServiceContainer is created on each call just to obtain the expression
                // evaluator service.
                var expressionService = (IExpressionEvaluatorService)new ServiceContainer().GetService(typeof(IExpressionEvaluatorService));
                var provider = new DataSourceExecutor(new CustomDataProvidersFactory(
                    new DataProviderInfo[]
                    {
                            dbDataSource.Provider
                    }, null), expressionService, resourceLocatorFn());

                var connectionPropertiesUsedInTheReport = new ConnectionProperties
                {
                    ConnectString = dbDataSource.ConnectionString,
                    DataProvider = dbDataSource.ProviderName
                };

                var query = new Query { CommandText = dbDataSource.CommandText };

                // The collection persists across reopen, so the schema is queried only while no
                // fields exist yet.
                if (this.m_fields.Count == 0)
                {
                    var schema = provider.GetQuerySchema(connectionPropertiesUsedInTheReport, query, null);
                    var ordinal = 0;
                    foreach (var field in schema.Fields)
                    {
                        int num = m_fields.IndexOf(field.Name);
                        if (num == -1)
                        {
                            // add the field.
                            num = m_fields.Add(field.Name, true);
                        }
                        Field outputField = m_fields[num];
                        outputField.type = Field.Type.Default;
                        // Ordinals follow schema order and count every schema field, so a name
                        // already present gets its ordinal updated.
                        outputField.ordinal = ordinal;
                        ordinal++;

                    }
                }

                // No connection is tracked on this path, so closing releases only this reader.
                _dataReader = provider.GetReader(connectionPropertiesUsedInTheReport, query, null);
            }

            /// <summary>
            /// Unlike OnClose, exceptions from closing propagate here, and the references are kept.
            /// </summary>
            public override void Dispose()
            {
                _dataReader?.Close();
                _dataReader?.Dispose();
                _connToClose?.Close();
                _connToClose?.Dispose();
            }

            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;

                if (_isEOF)
                {
                    eof = true;
                }
                else
                {
                    // A null reader, as OnOpen leaves when there is no connection string and no
                    // SQL, is reported as a data source error instead of failing on Read.
                    if (_dataReader == null)
                        throw new DataSourceException(DataSourceException.Codes.General, Resources.DataSourceException);

                    // normal runtime
                    try
                    {
                        // A NullReferenceException thrown inside the provider's Read is reported
                        // as DataSourceException with the internal provider message.
                        eof = !_dataReader.Read();
                    }
                    catch (NullReferenceException)
                    {
                        eof = true;
                        throw new DataSourceException(DataSourceException.Codes.General, Resources.InternalProviderErrorMessage);
                    }

                    _recordIndex++;

                    if (!eof)
                    {
                        var values = new object[_dataReader.FieldCount];
                        _dataReader.GetValues(values);
                        _lastRow = new List<object>(values);
                    }
                }

                if (!eof)
                {
                    m_fields.ResetCachedValues();

                }

                if (_recordIndex == 1)
                {
                    m_fields.ResetCachedValues();
                    NoRecordsAvail = eof;
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }

            /// <summary>
            /// Same case-insensitive lookup on the schema's ColumnName as the reader adapter,
            /// returning the reader's current value rather than the cached row.
            /// </summary>
            public override object GetFieldValue(string fieldName, bool isOutputformatNull)
            {
                DataTable schemaTable = _dataReader.GetSchemaTable();
                int? colNameCol = schemaTable?.Columns.IndexOf("ColumnName");

                if (colNameCol != null && colNameCol != -1)
                {
                    for (int i = 0; i < schemaTable.Rows.Count; i++)
                    {
                        if (string.Equals((string)schemaTable.Rows[i][colNameCol.Value], fieldName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return _dataReader.GetValue(i);
                        }
                    }
                }
                return null;
            }
        }

        /////////////////////////////////////////////////////
        ///
        private class FileSourceLayer : DataSourceLayerBase
        {
            private readonly IDataSource _dataSource;
            private readonly IParametersProvider _parametersProvider;
            private Func<ResourceLocator> _resourceLocatorFn;
            private IDataReader _dataReader;
            private IDbConnection _connToClose;
            private bool _disposeReader;
            /// <summary>
            /// The recordset pattern after parameter processing, stored by the last XML open.
            /// </summary>
            internal string _paramQuery;

            public FileSourceLayer(IDataSource dataSource, IParametersProvider parametersProvider, ReportDataLayer dataLayer,
                Func<ResourceLocator> resourceLocatorFn) : base(dataSource, dataLayer)
            {
                _dataSource = dataSource;
                _parametersProvider = parametersProvider;
                _resourceLocatorFn = resourceLocatorFn;
            }

            /// <summary>
            /// Each source kind is prepared differently. XML gets a processed pattern and a schema
            /// loader and is rewound. JSON and CSV are moved to their first record, their columns
            /// become fields and their reader is kept. On a JSON or CSV failure the source is
            /// disposed before the exception propagates.
            /// </summary>
            protected override bool OnOpen(string userid, string password)
            {
                _parametersProvider.SetParameterQueryAsCustom();

                switch (_dataSource)
                {
                    case XMLDataSource xmlDataSource:
                        // The recordset pattern is passed through ParamQueryBuild before any
                        // record is read, and the result is stored on the source.
                        xmlDataSource.ProcessedRecordsetPattern = _parametersProvider.ParamQueryBuild(xmlDataSource.RecordsetPattern, false);
                        _paramQuery = xmlDataSource.ProcessedRecordsetPattern;

                        // pass resource locator to XML data source in order to load schema
                        var rl = _resourceLocatorFn() ?? new DefaultResourceLocator();
                        xmlDataSource.ResourceLocator = r =>
                            rl.GetResource(new ResourceInfo(r, ResourceType.XmlSchema)).Value;

                        if (xmlDataSource.CurrentPosition != 0)
                        {
                            // rewind to first
                            xmlDataSource.MoveFirst();
                        }
                        return true;
                    case JsonDataSource jsonDataSource:
                        // The JSON source calls ParamQueryBuild through this delegate for each
                        // parameter it needs, at the time it needs it.
                        jsonDataSource.GetParameterValueFn = parameter => _parametersProvider.ParamQueryBuild(parameter, false);
                        try
                        {
                            // MoveFirst runs before GetColumns and receives the resource locator
                            // current at open.
                            jsonDataSource.MoveFirst(_resourceLocatorFn());
                            var fields = jsonDataSource.GetColumns();
                            foreach (var field in fields)
                            {
                                m_fields.Add(field, true);
                            }

                            // Ordinals are the positions in the field collection after all columns
                            // are added.
                            for (var i = 0; i < m_fields.Count; i++)
                            {
                                var f = m_fields[i];
                                f.type = Field.Type.Default;
                                f.ordinal = i;
                            }

                            // The JSON source's reader supplies values by ordinal for
                            // GetFieldValue.
                            _dataReader = jsonDataSource.Reader;
                        }
                        catch
                        {
                            jsonDataSource.Dispose();
                            throw;
                        }
                        return true;
                    case CsvDataSource csvDataSource:
                        try
                        {
                            csvDataSource.MoveFirst(_resourceLocatorFn());
                            var fields = csvDataSource.GetColumns();
                            foreach (var field in fields)
                            {
                                m_fields.Add(field, true);
                            }
                            for (var i = 0; i < m_fields.Count; i++)
                            {
                                var f = m_fields[i];
                                f.type = Field.Type.Default;
                                f.ordinal = i;
                            }
                            // As with JSON, the CSV source's reader supplies values by ordinal.
                            _dataReader = csvDataSource.Reader;
                        }
                        catch
                        {
                            csvDataSource.Dispose();
                            throw;
                        }
                        return true;
                    default:
                        // Any other IDataSource opens with no fields. Its reads then yield a
                        // single record, and its field values are null.
                        return true;
                }
            }

            /// <summary>
            /// Releases the reader and any connection, ignoring their errors. It then resets an XML
            /// source and disposes a CSV or JSON source, in that order of checks.
            /// </summary>
            protected override void OnClose()
            {
                try
                {
                    if (_dataReader != null)
                    {
                        _dataReader.Close();
                        _dataReader.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    _dataReader = null;
                }

                if (_connToClose != null)
                {
                    try
                    {
                        _connToClose.Close();
                        _connToClose?.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        _connToClose = null;
                    }
                }

                if (_dataSource is XMLDataSource xmlDataSource)
                {
                    xmlDataSource.Reset();
                }

                if (_dataSource is CsvDataSource csvDataSource)
                {
                    csvDataSource.Dispose();
                }

                if (_dataSource is JsonDataSource jsonDataSource)
                {
                    jsonDataSource.Dispose();

                    _dataReader?.Dispose();
                    _dataReader = null;
                }
            }

            /// <summary>
            /// rowIndex is ignored; the value comes from the stored reader's current position.
            /// </summary>
            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                return _dataReader.GetValue(ordinal);
            }

            /// <summary>
            /// Releases the reader, and the connection with it, only while _disposeReader is set,
            /// then clears that flag.
            /// </summary>
            public override void Dispose()
            {
                if (_disposeReader)
                {
                    if (_dataReader != null)
                    {
                        _dataReader.Close();
                        _dataReader.Dispose();
                        if (_connToClose != null)
                        {
                            _connToClose.Close();
                            _connToClose.Dispose();
                        }
                    }
                }
                _disposeReader = false;
            }

            /// <summary>
            /// Read is called even after the end, and _recordIndex keeps growing. Only the first
            /// call's end flag sets NoRecordsAvail.
            /// </summary>
            public override bool GetNextRecord(string userId = null, string password = null)
            {
                var eof = Read();
                _recordIndex++;

                if (_recordIndex == 1)
                {
                    NoRecordsAvail = eof;
                }
                if (!eof)
                {
                    m_fields.ResetCachedValues();
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }

            /// <summary>
            /// Returns true at the end of data. The first call, at _recordIndex 0, positions XML
            /// with MoveFirst, but for JSON and CSV only checks EOF, since OnOpen already moved
            /// them to their first record. Later calls move to the next record. Any other source
            /// yields exactly one record: false on the first call, true afterwards.
            /// </summary>
            private bool Read()
            {
                bool eof;
                if (_dataSource is XMLDataSource xmlDataSource)
                {
                    if (_recordIndex == 0)
                    {
                        xmlDataSource.MoveFirst();
                    }
                    else
                    {
                        xmlDataSource.MoveNext();
                    }
                    eof = xmlDataSource.EOF;
                }
                else if (_dataSource is JsonDataSource jsonDataSource)
                {
                    if (_recordIndex == 0)
                    {
                        eof = jsonDataSource.EOF;
                    }
                    else
                    {
                        jsonDataSource.MoveNext();
                    }
                    eof = jsonDataSource.EOF;
                }
                else if (_dataSource is CsvDataSource csvDataSource)
                {
                    if (_recordIndex == 0)
                    {
                        eof = csvDataSource.EOF;
                    }
                    else
                    {
                        csvDataSource.MoveNext();
                        eof = csvDataSource.EOF;
                    }
                }
                else
                {
                    if (_recordIndex == 0)
                    {
                        eof = false;
                    }
                    else
                    {
                        eof = true;
                    }
                }
                return eof;
            }

            /// <summary>
            /// Values are read by name from the source's current position. XML receives the
            /// output-format flag, CSV and JSON do not, and any other source gives null.
            /// </summary>
            public override object GetFieldValue(string fieldName, bool isOutputformatNull)
            {
                switch (DataSource)
                {
                    case XMLDataSource xmlDataSource:
                        return xmlDataSource.Field(fieldName, false, isOutputformatNull);
                    case CsvDataSource csvDataSource:
                        return csvDataSource.Field(fieldName);
                    case JsonDataSource jsonDataSource:
                        return jsonDataSource.Field(fieldName);
                    default:
                        return null;
                }
            }
        }

        private class ListDataSourceLayer : DataSourceLayerBase
        {
            /// <summary>
            /// The list wrapper. For a plain IList, one is created around the list with
            /// ListDataSource.
            /// </summary>
            private readonly IListDataSource _listDataSource = null;
            private readonly IDataReader _dataReader;
            private List<object> _lastRow;

            /// <summary>
            /// The base DataSource is the inner List, so the owning layer's DataSource returns the
            /// list rather than the wrapper.
            /// </summary>
            public ListDataSourceLayer(IListDataSource dataSource, ReportDataLayer dataLayer)
                : base(dataSource.List, dataLayer)
            {
                _listDataSource = dataSource;
                // The reader is taken once and reused across opens, and OnClose does nothing, so
                // nothing here rewinds it.
                _dataReader = _listDataSource.DataReader;
            }

            public ListDataSourceLayer(IList dataSource, ReportDataLayer dataLayer)
                : base(dataSource, dataLayer)
            {
                _listDataSource = new ListDataSource(dataSource);
                _dataReader = _listDataSource.DataReader;
            }

            protected override bool OnOpen(string userid, string password)
            {
                // Same field building as the reader adapter: repeated names are skipped and
                // ordinals follow the reader's columns.
                List<string> fieldNames = GetFields(_dataReader);
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    string col = fieldNames[i];
                    if (col != null)
                    {
                        int num = m_fields.Add(col, true);
                        Field field = m_fields[num];
                        field.type = Field.Type.Default;
                        field.ordinal = i;
                    }
                }

                return true;
            }

            protected override void OnClose()
            {
                // do nothing
            }

            public override object GetFieldValue(int rowIndex, int ordinal)
            {
                // After the end, values come from the cached last row; before it, from the
                // reader's current row. rowIndex is ignored.
                return _isEOF ? _lastRow[ordinal] : _dataReader.GetValue(ordinal);
            }

            /// <summary>
            /// Case-insensitive match on the schema's ColumnName, first match wins. It returns the
            /// reader's current value, and null when nothing matches.
            /// </summary>
            public override object GetFieldValue(string fieldName, bool isOutputformatNull)
            {
                DataTable schemaTable = _dataReader.GetSchemaTable();
                int? colNameCol = schemaTable?.Columns.IndexOf("ColumnName");

                if (colNameCol != null && colNameCol != -1)
                {
                    for (int i = 0; i < schemaTable.Rows.Count; i++)
                    {
                        if (string.Equals((string)schemaTable.Rows[i][colNameCol.Value], fieldName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return _dataReader.GetValue(i);
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Reads by name and position straight from the wrapper, independent of the cursor and
            /// the end flag.
            /// </summary>
            public object GetFieldValue(string fieldName, int ordinal)
            {
                return _listDataSource.GetValue(fieldName, ordinal);
            }

            /// <summary>
            /// Delegates the ordinal lookup to the wrapper, with 0 when there is no wrapper.
            /// </summary>
            public int GetListOrdinal(string fieldName)
            {
                return _listDataSource?.GetOrdinal(fieldName) ?? 0;
            }

            /// <summary>
            /// Leaves the list, the wrapper and the reader as they are, and also keeps the field
            /// collection.
            /// </summary>
            public override void Dispose()
            {
                // do nothing
            }

            /// <summary>
            /// Follows the reader adapter's rule: the reader is not touched once the end flag is
            /// stored, and the first advance decides NoRecordsAvail.
            /// </summary>
            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;

                if (_isEOF)
                {
                    eof = true;
                }
                else
                {
                    eof = !_dataReader.Read();
                    _recordIndex++;

                    if (!eof)
                    {
                        object[] values = new object[_dataReader.FieldCount];
                        _dataReader.GetValues(values);
                        _lastRow = new List<object>(values);
                    }
                }

                if (!eof)
                {
                    m_fields.ResetCachedValues();

                }

                if (_recordIndex == 1)
                {
                    m_fields.ResetCachedValues();
                    NoRecordsAvail = eof;
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }
        }

        /////////////////////////////////////////////////////

        private class EmptyDataLayer : DataSourceLayerBase
        {
            /// <summary>
            /// Holds no data object, so the owning layer's DataSource reads null.
            /// </summary>
            public EmptyDataLayer(ReportDataLayer dataLayer) : base(null, dataLayer)
            {
            }

            /// <summary>
            /// Opens with the empty field collection created by the base Open.
            /// </summary>
            protected override bool OnOpen(string userid, string password) => true;

            protected override void OnClose()
            {
                // do nothing
            }

            public override object GetFieldValue(int rowIndex, int ordinal) => null;

            /// <summary>
            /// Yields exactly one record with no fields, subject to FetchData. The first call
            /// returns true and sets NoRecordsAvail to false, and each later call returns false.
            /// </summary>
            public override bool GetNextRecord(string userId = null, string password = null)
            {
                bool eof;
                if (_recordIndex == 0)
                {
                    eof = false;
                }
                else
                {
                    eof = true;
                }

                _recordIndex++;
                if (_recordIndex == 1)
                {
                    NoRecordsAvail = eof;
                }
                if (!eof)
                {
                    m_fields.ResetCachedValues();
                }

                OnRaiseFetchData(ref eof);
                _isEOF = eof;
                return !eof;
            }
        }
    }
}
