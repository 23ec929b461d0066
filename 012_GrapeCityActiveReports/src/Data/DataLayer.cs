/*
 * Adapts whatever object is assigned as a report's data source into one forward-only record cursor
 * with a single API. DataLayer picks a private DataLayerBase subclass by the runtime type of the
 * assigned object, then forwards Open, Close, GetNextRecord, Fields and value lookups to it. Each
 * subclass fills the shared FieldCollection in OnOpen and advances a record counter in
 * GetNextRecord. Each subclass also passes its end-of-data flag through its FetchData event, which
 * DataLayer relays to its own FetchData subscribers so they can override it. Query-backed layers
 * expand parameters through IParametersProvider, which for section reports forwards to the
 * report's parameters. Callers set DataSource (and DataMember for a DataSet), open or simply call
 * GetNextRecord, read values, then Close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.AR.Data;
using GrapeCity.ActiveReports.AR.Tools;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Implements ADO.NET data provider logic.
	/// </summary>
	internal sealed class DataLayer : IDataLayer, IDisposable
	{
		/// <summary>
		/// IDataLayer factory creates DataLayer for ActiveReports report
		/// </summary>
		/// <param name="report">Active report</param>
		/// <returns>instance of IDataLayer</returns>
		public static IDataLayer CreateForReport(SectionReport report)
		{
			// The resource locator is passed as a lambda, so each layer reads the report's current
			// ResourceLocator at open time rather than a value captured here.
			return new DataLayer(new ReportParametersProvider(report), () => report.ResourceLocator);
		}

		/// <summary>
		/// Serializes the open-then-close probe in GetFields so two callers cannot open the same
		/// layer at once.
		/// </summary>
		readonly object _lockObj = new object();

		internal DataLayer(IParametersProvider parametersProvider, Func<ResourceLocator> resourceLocatorFn)
		{
			_parametersProvider = parametersProvider;
			// Starting with NoDataLayer means the layer is usable before any DataSource is
			// assigned: the first GetNextRecord yields one record of null values.
			_dataImpl = new NoDataLayer(this);
			_dataImpl.FetchData += OnFetchData;
			_resourceLocatorFn = resourceLocatorFn;
		}
		#region Data

		private DataLayerBase _dataImpl;
		private readonly IParametersProvider _parametersProvider;
		private Func<ResourceLocator> _resourceLocatorFn;
		private bool _disposed;
		/// <summary>
		/// Kept here so it survives a change of DataSource and can be copied into a DataSetLayer
		/// created later.
		/// </summary>
		private string _dataMember;
		#endregion Data

		#region Implementation of IDataLayer

		public string DataMember
		{
			get => _dataMember;
			set
			{
				// Forwarded to a live DataSetLayer so the next open and every later row read use
				// the new table name.
				if (_dataImpl is DataSetLayer dsl)
					dsl.DataMember = value;
				_dataMember = value;
			}
		}

		/// <summary>
		/// Open sets the layer's flag to true and the first GetNextRecord replaces it with whether
		/// that first read already hit the end. Before the first open the layer's field is still
		/// false, so this reads false then.
		/// </summary>
		public bool NoRecordsAvail => _dataImpl?.NoRecordsAvail ?? true;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed flag makes repeated Dispose calls no-ops, so the current layer is disposed
		/// at most once through this path.
		/// </summary>
		private void Dispose(bool bdisposing)
		{
			if (!_disposed)
				_dataImpl?.Dispose();
			_disposed = true;
		}

		public object DataSource
		{
			get => _dataImpl?.DataSource;
			set
			{
				// The current layer is closed and unsubscribed first, so the old layer stops
				// raising FetchData into this object once it has been replaced.
				Close();
				if (_dataImpl != null)
					_dataImpl.FetchData -= OnFetchData;
				// Cases are tested top to bottom and the first match wins. DataView and DataRow[]
				// both implement IList, so they must stay above the IList case. An IListDataSource
				// whose List is null falls through to the later cases. null and any unmatched type
				// end in NoDataLayer.
				switch (value)
				{
					case IListDataSource listdatasource when listdatasource.List != null:
						_dataImpl = new ListDataSourceLayer(listdatasource, this);
						break;
					case IDataReader datareader:
						_dataImpl = new DataReaderLayer(datareader, this);
						break;
					case DataSet ds:
						// Applies a DataMember that was set before the DataSet was assigned.
						_dataImpl = new DataSetLayer(ds, this) { DataMember = _dataMember };
						break;
					case DbDataSource dbdatasource:
						_dataImpl = new DbDataSourceLayer(dbdatasource, _parametersProvider, this, _resourceLocatorFn);
						break;
					case IARDataSource ardatasource:
						_dataImpl = new ArDataSourceLayer(ardatasource, _parametersProvider, this, _resourceLocatorFn);
						break;
					case DataView dataview:
						_dataImpl = new DataViewLayer(dataview, this);
						break;
					case DataTable datatable:
						_dataImpl = new DataTableLayer(datatable, this);
						break;
					case DataRowCollection datarow:
						_dataImpl = new DataRowCollectionLayer(datarow, this);
						break;
					case DataRow[] datarow:
						_dataImpl = new DataRowCollectionLayer(datarow, this);
						break;
					case IList list:
						_dataImpl = new ListDataSourceLayer(list, this);
						break;
					default:
						_dataImpl = new NoDataLayer(this);
						break;
				}
				// Resubscribes so the new layer's end-of-data flag reaches this object's FetchData
				// subscribers.
				if (_dataImpl != null)
					_dataImpl.FetchData += OnFetchData;
			}
		}

		public event Func<bool, bool> FetchData;

		/// <summary>
		/// With no subscribers the layer's flag passes through unchanged. With several subscribers,
		/// the multicast Func returns the value from the last one, and that value becomes the
		/// layer's stored EOF.
		/// </summary>
		private bool OnFetchData(bool eof)
		{
			return FetchData?.Invoke(eof) ?? eof;
		}

		public bool EOF => _dataImpl?.IsEof ?? false;

		/// <summary>
		/// Does nothing when already open. A layer whose OnOpen returned false stays closed, so a
		/// later call tries to open it again.
		/// </summary>
		public void Open(string userid = null, string password = null)
		{
			if (_dataImpl is null || _dataImpl.IsOpen)
				return;

			_dataImpl.Open(userid, password);
		}

		public void Close()
		{
			if (_dataImpl is null || !_dataImpl.IsOpen)
				return;

			_dataImpl.Close();
		}
		/// <summary>
		/// Returns -1 before any record has been fetched and for every layer that is not
		/// list-based; otherwise the ordinal comes from the underlying list source.
		/// </summary>
		public int GetListOrdinal(string fieldName)
		{
			if (NoRecordsAvail)
				return -1;

			if (!(_dataImpl is ListDataSourceLayer dataLayer))
				return -1;

			return dataLayer.GetListOrdinal(fieldName);
		}
		public object GetListFieldValue(string fieldName, int ordinal)
		{
			if (NoRecordsAvail)
				return null;

			if (_dataImpl is ListDataSourceLayer layer)
				return layer.GetFieldValue(fieldName, ordinal);
			return null;
		}
		private int RecordsCount => _dataImpl?.RecordsCount ?? -1;
		public object GetFieldValue(int ordinal)
		{
			return _dataImpl?.GetFieldValue(ordinal);
		}

		public object GetFieldValue(string fieldName, bool isOutputformatNull)
		{
			return _dataImpl?.GetFieldValue(fieldName, isOutputformatNull);
		}

		/// <summary>
		/// Free-form mode applies only when the source is an XML data source.
		/// </summary>
		public bool IsFreeForm => DataSource is XMLDataSource;

		/// <summary>
		/// Opens lazily, so callers may skip Open. The credentials reach both the open and the
		/// layer's read.
		/// </summary>
		public bool GetNextRecord(string userId = null, string password = null)
		{
			if (_dataImpl is not null && !_dataImpl.IsOpen)
				Open(userId, password);
			return _dataImpl?.GetNextRecord(userId, password) ?? false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public FieldCollection Fields => this.GetFields();

		[EditorBrowsable(EditorBrowsableState.Never)]
		public FieldCollection GetFields(string userid = null, string password = null)
		{
			// With no layer at all, an empty collection bound to this object is returned.
			if (_dataImpl is null)
				return new FieldCollection(this);
			// When fields have not been built yet or the layer is closed, the layer is opened just
			// long enough for OnOpen to fill its field collection, then closed again. The inner
			// IsOpen check inside the lock skips the probe if another caller opened the layer
			// meanwhile. The finally block ensures the probe never leaves the layer open.
			if (_dataImpl.Fields is null || !_dataImpl.IsOpen)
			{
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
			var fields = _dataImpl.Fields;
			// For JSON sources a fresh collection is returned whose names are cleaned by
			// DataLayerJsonHelper, with type, ordinal and value copied. The layer's own collection
			// keeps the raw names.
			if (DataSource is JsonDataSource)
			{
				var newFieldCollection = new FieldCollection(this);
				foreach (var f in fields)
				{
					var newField = DataLayerJsonHelper.CleanJsonFieldName(f.Name, this);
					var cleanField = new Field();
					cleanField.type = f.type;
					cleanField.ordinal = f.ordinal;
					cleanField.Value = f.Value;
					cleanField.name = newField;
					cleanField.trimmedName = newField.Trim();
					newFieldCollection.Add(cleanField);
				}
				return newFieldCollection;
			}
			return fields;
		}
		public bool IsListDataSourceNull
		{
			get
			{
				if (_dataImpl is ListDataSourceLayer layer)
					return layer.DataSource == null;
				return false;
			}
		}

		#endregion Implementation of IDataLayer

		/// <summary>
		/// Returns one entry per reader column, indexed by the column ordinal. Names come from the
		/// schema table's "ColumnName" column when the schema has at least FieldCount rows;
		/// otherwise they are "Field0", "Field1" and so on. A repeated name becomes null so callers
		/// skip it while the remaining ordinals stay aligned. For example, columns A, B, A give
		/// ["A", "B", null], so only the first A is reachable by name.
		/// </summary>
		private static List<string> GetFields(IDataReader dataReader)
		{
			var list = new List<string>();

			var fieldCount = dataReader.FieldCount;
			var schemaTable = dataReader.GetSchemaTable();
			int nameIndex = -1;
			// Requiring at least FieldCount schema rows keeps Rows[i] in range for every i in the
			// loop below.
			if (schemaTable != null && schemaTable.Rows.Count >= fieldCount)
				nameIndex = schemaTable.Columns.IndexOf("ColumnName");
			for (var i = 0; i < fieldCount; i++)
			{
				if (schemaTable != null && nameIndex != -1)
				{
					var name = schemaTable.Rows[i][nameIndex].ToString();
					if (list.IndexOf(name) == -1)
						list.Add(name);
					else
						list.Add(null);
				}
				else
				{
					var name = "Field" + i;
					if (list.IndexOf(name) == -1)
						list.Add(name);
					else
						list.Add(null);
				}
			}
			return list;
		}

		/// <summary>
		/// Reads records from XML, JSON and CSV sources by moving their own cursors. JSON and CSV
		/// also expose a reader for access by ordinal. Any other IARDataSource makes OnOpen return
		/// false, so the layer does not count as open.
		/// </summary>
		private class ArDataSourceLayer : DataLayerBase
		{
			private readonly IARDataSource _dataSource;
			private readonly IParametersProvider _parametersProvider;
			private readonly Func<ResourceLocator> _resourceLocatorFn;
			private IDataReader _dataReader;
			private IDbConnection _connToClose;
			private bool _disposeReader;
			internal string _paramQuery;

			public ArDataSourceLayer(IARDataSource dataSource, IParametersProvider parametersProvider, DataLayer dataLayer, Func<ResourceLocator> resourceLocatorFn)
				: base(dataSource, dataLayer)
			{
				_dataSource = dataSource;
				_parametersProvider = parametersProvider;
				_resourceLocatorFn = resourceLocatorFn;
			}

			protected override bool OnOpen(string userid, string password)
			{
				// Marks the parameter query as custom before any pattern or parameter value is
				// built.
				_parametersProvider.SetParameterQueryAsCustom();
				switch (_dataSource)
				{
					case XMLDataSource xmlDataSource:
						// The recordset pattern goes through parameter substitution, and the
						// result is stored both on the source and in _paramQuery.
						xmlDataSource.ProcessedRecordsetPattern = _parametersProvider.ParamQueryBuild(xmlDataSource.RecordsetPattern, false);
						_paramQuery = xmlDataSource.ProcessedRecordsetPattern;
						// The provider falls back to DefaultResourceLocator when the report has no
						// locator. The XML source resolves each resource by name through it as an
						// Xml resource.
						var rl = _resourceLocatorFn() ?? new DefaultResourceLocator();
						xmlDataSource.ResourceLocator = (r) => rl.GetResource(new ResourceInfo(r, ResourceType.Xml)).Value;
						// Rewinds a source left mid-way by an earlier pass. XML fields are not
						// added to m_fields here.
						if (xmlDataSource.CurrentPosition != 0)
							xmlDataSource.MoveFirst();
						return true;
					case JsonDataSource jsonDataSource:
						// JSON parameter references are resolved through the parameters provider
						// whenever the source asks for them.
						jsonDataSource.GetParameterValueFn = parameter => _parametersProvider.ParamQueryBuild(parameter, false);
						// On any failure the JSON source is disposed and the exception rethrown;
						// the base Open then wraps it with DataLayerException.WrapException.
						try
						{
							jsonDataSource.MoveFirst(_resourceLocatorFn());
							var columns = jsonDataSource.GetColumns();
							foreach (var column in columns)
								m_fields.Add(column);
							// Each column gets the default type and its position in the returned
							// column list as its ordinal.
							for (int idx = 0; idx < m_fields.Count; idx++)
							{
								Field field = m_fields[idx];
								field.type = Field.Type.Default;
								field.ordinal = idx;
							}
							_dataReader = jsonDataSource.Reader;
						}
						catch
						{
							jsonDataSource.Dispose();
							throw;
						}
						return true;
					case CsvDataSource csvDataSource:
						// Mirrors the JSON branch: the CSV source is positioned, its columns
						// become fields with positional ordinals, and it is disposed on failure
						// before the exception is rethrown.
						try
						{
							csvDataSource.MoveFirst(_resourceLocatorFn());
							var columns = csvDataSource.GetColumns();
							foreach (var column in columns)
								m_fields.Add(column);
							for (int idx = 0; idx < m_fields.Count; idx++)
							{
								Field field = m_fields[idx];
								field.type = Field.Type.Default;
								field.ordinal = idx;
							}
							_dataReader = csvDataSource.Reader;
						}
						catch
						{
							csvDataSource.Dispose();
							throw;
						}
						return true;
					default:
						return false;
				}
			}

			/// <summary>
			/// Errors while closing the reader or connection are swallowed so Close always
			/// finishes, and both fields are nulled in finally. The source-specific steps run
			/// afterwards: XML is reset, and CSV and JSON sources are disposed, so the next Open
			/// starts again with MoveFirst.
			/// </summary>
			protected override void OnClose()
			{
				try
				{
					if (_dataReader != null)
					{
						_dataReader.Close();
						_dataReader?.Dispose();
					}
				}
				catch (Exception) { }
				finally { _dataReader = null; }
				if (_connToClose != null)
				{
					try
					{
						_connToClose.Close();
						_connToClose?.Dispose();
					}
					catch (Exception) { }
					finally { _connToClose = null; }
				}
				if (_dataSource is XMLDataSource)
				{
					((XMLDataSource)_dataSource).Reset();
				}
				if (_dataSource is CsvDataSource)
				{
					((CsvDataSource)_dataSource).Dispose();
				}
				if (_dataSource is JsonDataSource)
				{
					((JsonDataSource)_dataSource).Dispose();
					_dataReader?.Dispose();
					_dataReader = null;
				}
			}

			/// <summary>
			/// Reads from the reader taken from the JSON or CSV source at its current row. The row
			/// index is ignored.
			/// </summary>
			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				return _dataReader.GetValue(ordinal);
			}

			/// <summary>
			/// Releases the reader and connection only when _disposeReader is set, then clears the
			/// flag so repeat calls do nothing.
			/// </summary>
			public override void Dispose()
			{
				if (_disposeReader && _dataReader != null)
				{
					_dataReader.Close();
					_dataReader.Dispose();
					if (_connToClose != null)
					{
						_connToClose.Close();
						_connToClose.Dispose();
					}
				}
				_disposeReader = false;
			}

			/// <summary>
			/// Read runs before the counter is incremented, so it sees 0 only on the first call
			/// after Open. That first call records whether the source was empty. Cached field
			/// values are reset only when a record was read, and FetchData subscribers get the
			/// final say on the flag stored in _isEOF.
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
			/// On the first call XML is moved to its first node. JSON and CSV are left on the row
			/// that OnOpen's MoveFirst positioned them at. Later calls move each source forward
			/// with MoveNext.
			/// </summary>
			private bool Read()
			{
				bool eof;
				switch (_dataSource)
				{
					case XMLDataSource dsXml:
						if (_recordIndex == 0)
							dsXml.MoveFirst();
						else
							dsXml.MoveNext();
						eof = dsXml.EOF;
						break;
					case JsonDataSource dsJson:
						if (_recordIndex == 0)
						{
							eof = dsJson.EOF;
						}
						else
							dsJson.MoveNext();
						eof = dsJson.EOF;
						break;
					case CsvDataSource dsCsv:
						if (_recordIndex == 0)
						{
							eof = dsCsv.EOF;
						}
						else
						{
							dsCsv.MoveNext();
							eof = dsCsv.EOF;
						}
						break;
					default:
						eof = _recordIndex != 0;
						break;

				}
				return eof;
			}

			/// <summary>
			/// Looks fields up by name through the source's own Field method. Only the XML source
			/// receives isOutputformatNull, and other sources return null.
			/// </summary>
			public override object GetFieldValue(string fieldName, bool isOutputformatNull)
			{
				return DataSource switch
				{
					XMLDataSource dsXml => dsXml.Field(fieldName, false, isOutputformatNull),
					CsvDataSource dsCsv => dsCsv.Field(fieldName),
					JsonDataSource dsJson => dsJson.Field(fieldName),
					_ => null,
				};
			}
		}

		/// <summary>
		/// Binds IParametersProvider to a section report by forwarding every call to the report's
		/// Parameters collection or to ParamQuery.Build.
		/// </summary>
		private class ReportParametersProvider : IParametersProvider
		{
			private SectionReport apx;

			public ReportParametersProvider(SectionReport report)
			{
				apx = report;
			}

			public void SetParameterQueryAsCustom()
			{
				apx.Parameters.SetParameterQueryAsCustom();
			}

			public void ClearQueryCreated()
			{
				apx.Parameters.ClearQueryCreated();
			}

			public bool AtLeastOneQueryCreated()
			{
				return apx.Parameters.AtLeastOneQueryCreated();
			}

			public string ParamQueryBuild(string sql, bool designTime)
			{
				return ParamQuery.Build(apx, sql, designTime);
			}
		}

		/// <summary>
		/// Holds the open/read state that every layer shares. _recordIndex counts GetNextRecord
		/// calls since the last Open, so the current row is _recordIndex - 1. NoRecordsAvail and
		/// _isEOF are reset by Open and written by each subclass's GetNextRecord.
		/// </summary>
		private abstract class DataLayerBase : IDisposable
		{
			private readonly DataLayer _dataLayer;
			private bool _isOpened;
			protected bool _isEOF;
			internal bool NoRecordsAvail;
			protected int _recordIndex;

			protected FieldCollection m_fields;

			protected abstract bool OnOpen(string userid, string password);
			protected abstract void OnClose();
			public abstract object GetFieldValue(int rowIndex, int ordinal);
			public abstract bool GetNextRecord(string userId = null, string password = null);

			public FieldCollection Fields => m_fields;

			public DataLayerBase(object dataSource, DataLayer dataLayer)
			{
				_dataLayer = dataLayer;
				DataSource = dataSource;
			}

			public object DataSource { get; }

			public void Close()
			{
				if (_isOpened)
				{
					OnClose();
					_isOpened = false;
				}
			}

			public void Open(string userid, string password)
			{
				if (_isOpened)
					return;

				// The collection is created once and reused across reopen cycles, so subclasses
				// check IndexOf or their own flags before adding names again.
				if (m_fields == null)
					m_fields = new FieldCollection(_dataLayer);

				// Every successful open restarts the cursor: no records are reported until the
				// first GetNextRecord says otherwise.
				NoRecordsAvail = true;
				_isEOF = false;
				_recordIndex = 0;
				try
				{
					// The subclass's result decides whether the layer counts as open. False leaves
					// it closed, so the next Open runs OnOpen again.
					_isOpened = OnOpen(userid, password);
				}
				catch (Exception e)
				{
					// Every exception from OnOpen leaves here wrapped by
					// DataLayerException.WrapException.
					throw DataLayerException.WrapException(e);
				}
			}

			/// <summary>
			/// Returns null until a first record exists. The row index is clamped for in-memory
			/// layers: with RecordsCount 3, the call that hits the end leaves _recordIndex at 4, so
			/// row 3 is clamped to row 2, the last real row. Streaming layers report -1, which
			/// clamps every row to 0, and they ignore the row index anyway.
			/// </summary>
			public object GetFieldValue(int ordinal)
			{
				if (NoRecordsAvail)
					return null;
				var row = _recordIndex - 1;
				if (row >= RecordsCount)
					row = Math.Max(RecordsCount - 1, 0);

				return GetFieldValue(row, ordinal);
			}

			public virtual void Dispose()
			{
				m_fields = null;
			}

			public virtual int RecordsCount => -1;

			public virtual bool IsEof => _isEOF;

			public bool IsOpen => _isOpened;

			public virtual object GetFieldValue(string fieldName, bool isOutputformatNull)
			{
				return null;
			}

			public event Func<bool, bool> FetchData;

			/// <summary>
			/// The flag is passed by ref so a handler's return value replaces the subclass's own
			/// end-of-data result.
			/// </summary>
			protected void OnRaiseFetchData(ref bool eof)
			{
				if (FetchData != null)
					eof = FetchData(eof);
			}
		}

		/// <summary>
		/// Streams an IDataReader supplied by the caller. It keeps a copy of the last row read so
		/// values stay readable after the reader reaches its end.
		/// </summary>
		private class DataReaderLayer : DataLayerBase
		{
			private IDataReader _dataReader;
			/// <summary>
			/// A separate flag from the base one: it keeps field names from being added a second
			/// time when the base class reopens after Close.
			/// </summary>
			private bool _isOpened;
			private List<object> _lastRow = new List<object>();

			public DataReaderLayer(IDataReader dataSource, DataLayer dataLayer) : base(dataSource, dataLayer)
			{
				_dataReader = dataSource;
			}

			protected override bool OnOpen(string userid, string password)
			{
				if (_isOpened)
					return _isOpened;

				var fieldNames = GetFields(_dataReader);
				for (var i = 0; i < fieldNames.Count; i++)
				{
					var name = fieldNames[i];
					if (name != null)
					{
						var ordinal = m_fields.Add(name);
						var field = m_fields[ordinal];
						field.type = Field.Type.Default;
						field.ordinal = i;
					}
				}
				_isOpened = true;
				return _isOpened;
			}

			protected override void OnClose()
			{
			}

			/// <summary>
			/// Reads the live reader while rows remain and the saved copy once the end is reached.
			/// The row index is ignored.
			/// </summary>
			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				if (!_isEOF)
					return _dataReader.GetValue(ordinal);
				return _lastRow[ordinal];
			}

			public override bool GetNextRecord(string userId = null, string password = null)
			{
				bool eof;
				// Once the end is reached the reader is not read again and the counter stops
				// moving.
				if (_isEOF)
					eof = true;
				else
				{
					eof = !_dataReader.Read();
					_recordIndex++;
					if (!eof)
					{
						// Copies the current row so GetFieldValue still works after the reader has
						// moved past it.
						var values = new object[_dataReader.FieldCount];
						_dataReader.GetValues(values);
						_lastRow = new List<object>(values);
					}
				}
				if (!eof)
				{
					m_fields.ResetCachedValues();
				}
				// The first call also resets cached values and records whether the reader had no
				// rows at all.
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
			/// Matches the schema's ColumnName case-insensitively and returns the reader's value at
			/// that position. If GetSchemaTable returns null, nameIndex is null, the lifted
			/// comparison is false, and null is returned.
			/// </summary>
			public override object GetFieldValue(string fieldName, bool isOutputformatNull)
			{
				var schemaTable = _dataReader.GetSchemaTable();
				var nameIndex = schemaTable?.Columns.IndexOf("ColumnName");
				if (nameIndex > -1)
					for (var i = 0; i < schemaTable.Rows.Count; i++)
						if (string.Equals((string)schemaTable.Rows[i][nameIndex.Value], fieldName, StringComparison.InvariantCultureIgnoreCase))
							return _dataReader.GetValue(i);

				return null;
			}
		}

		/// <summary>
		/// Serves rows from an in-memory DataRow array by position, using RecordsCount for the
		/// clamping in the base class.
		/// </summary>
		private class DataRowCollectionLayer : DataLayerBase
		{
			private DataRow[] _dataRows;

			public DataRowCollectionLayer(DataRowCollection dataSource, DataLayer dataLayer) : base(dataSource, dataLayer)
			{
				// The collection is copied into an array at construction, so rows added or removed
				// later are not seen. The array overload uses the caller's array as it is.
				var rows = new DataRow[dataSource.Count];
				dataSource.CopyTo(rows, 0);
				_dataRows = rows;
			}

			public DataRowCollectionLayer(DataRow[] dataSource, DataLayer dataLayer) : base(dataSource, dataLayer)
			{
				_dataRows = dataSource;
			}

			protected override bool OnOpen(string userId, string password)
			{
				// Columns come from the first row's table. An empty array produces no fields but
				// still counts as open.
				if (_dataRows.Length > 0)
				{
					var columns = _dataRows[0].Table.Columns;
					var columnsCount = columns.Count;
					for (var columnIndex = 0; columnIndex < columnsCount; columnIndex++)
					{
						var name = columns[columnIndex].ColumnName;
						// Looking the name up first avoids duplicate fields on reopen. The ordinal
						// is always rewritten to the column's current index.
						var ordinal = m_fields.IndexOf(name);
						if (ordinal == -1)
							ordinal = m_fields.Add(name);
						var field = m_fields[ordinal];
						field.type = Field.Type.Default;
						field.ordinal = columnIndex;
					}
				}
				return true;
			}

			protected override void OnClose()
			{
			}

			public override void Dispose()
			{
				if (_dataRows != null)
					_dataRows = null;
			}

			public override int RecordsCount => _dataRows.Length;

			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				return _dataRows[rowIndex][ordinal];
			}

			/// <summary>
			/// The end test runs before the increment. With 2 rows, calls 1 and 2 return true for
			/// rows 0 and 1. Call 3 returns false with _recordIndex at 3, and value reads are then
			/// clamped to row 1.
			/// </summary>
			public override bool GetNextRecord(string userId = null, string password = null)
			{
				bool eof;
				if (_recordIndex >= _dataRows.Length)
					eof = true;
				else
					eof = false;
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
		/// Raised when the DataSet has no table named by DataMember, and carries that name. The
		/// protected constructor supports serialization.
		/// </summary>
		[Serializable]
		public class DataSetLayerException : Exception
		{
			public string DataMember;

			public DataSetLayerException(string message)
				: base(message)
			{
			}

			protected DataSetLayerException(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
			}
		}

		private class DataSetLayer : DataLayerBase
		{
			private DataSet _dataSet;
			public string DataMember;

			public DataSetLayer(DataSet dataSet, DataLayer dataLayer) : base(dataSet, dataLayer)
			{
				_dataSet = dataSet;
			}

			protected override bool OnOpen(string userid, string password)
			{
				// A missing table stops the open. Base Open then wraps this exception before it
				// reaches the caller.
				if (_dataSet.Tables[DataMember] == null)
					throw new DataSetLayerException("Data not found")
					{
						DataMember = DataMember
					};

				var columns = _dataSet.Tables[DataMember].Columns;
				var columnsCount = columns.Count;
				for (var columnIndex = 0; columnIndex < columnsCount; columnIndex++)
				{
					var name = columns[columnIndex].ColumnName;
					var ordinal = m_fields.IndexOf(name);
					if (ordinal == -1)
						ordinal = m_fields.Add(name);
					var field = m_fields[ordinal];
					field.type = Field.Type.Default;
					field.ordinal = columnIndex;
				}
				return true;
			}

			protected override void OnClose()
			{
			}

			public override void Dispose()
			{
				// Disposing the layer also disposes the DataSet it was given.
				_dataSet?.Dispose();
			}

			/// <summary>
			/// The table is looked up by DataMember on every access, so changing DataMember while
			/// the layer is open redirects later reads.
			/// </summary>
			public override int RecordsCount => _dataSet.Tables[DataMember].Rows.Count;

			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				return _dataSet.Tables[DataMember].Rows[rowIndex][ordinal];
			}

			public override bool GetNextRecord(string userId = null, string password = null)
			{
				bool eof;
				if (_recordIndex >= _dataSet.Tables[DataMember].Rows.Count)
					eof = true;
				else
					eof = false;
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
		/// Same positional scheme as DataRowCollectionLayer, reading rows straight from the table,
		/// so rows added to it later are counted.
		/// </summary>
		private class DataTableLayer : DataLayerBase
		{
			private DataTable _dataTable;

			public DataTableLayer(DataTable dataTable, DataLayer dataLayer) : base(dataTable, dataLayer)
			{
				_dataTable = dataTable;
			}

			protected override bool OnOpen(string userid, string password)
			{
				var columns = _dataTable.Columns;
				var columnsCount = columns.Count;
				for (var columnIndex = 0; columnIndex < columnsCount; columnIndex++)
				{
					var name = columns[columnIndex].ColumnName;
					var ordinal = m_fields.IndexOf(name);
					if (ordinal == -1)
						ordinal = m_fields.Add(name);
					var field = m_fields[ordinal];
					field.type = Field.Type.Default;
					field.ordinal = columnIndex;
				}
				return true;
			}

			protected override void OnClose()
			{
			}

			public override void Dispose()
			{
				if (_dataTable != null)
					_dataTable = null;
			}

			public override int RecordsCount => _dataTable.Rows.Count;

			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				return _dataTable.Rows[rowIndex][ordinal];
			}

			public override bool GetNextRecord(string userId = null, string password = null)
			{
				bool eof;
				if (_recordIndex >= _dataTable.Rows.Count)
					eof = true;
				else
					eof = false;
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
		/// Walks the view's rows in view order, so its sort and row filter decide what is read.
		/// Column names come from the underlying table.
		/// </summary>
		private class DataViewLayer : DataLayerBase
		{
			private DataView _dataView;

			public DataViewLayer(DataView dataView, DataLayer dataLayer) : base(dataView, dataLayer)
			{
				_dataView = dataView;
			}

			protected override bool OnOpen(string userId, string passowrd)
			{
				var columns = _dataView.Table.Columns;
				var columnsCount = columns.Count;
				for (var columnIndex = 0; columnIndex < columnsCount; columnIndex++)
				{
					var name = columns[columnIndex].ColumnName;
					var ordinal = m_fields.IndexOf(name);
					if (ordinal == -1)
						ordinal = m_fields.Add(name);
					var field = m_fields[ordinal];
					field.type = Field.Type.Default;
					field.ordinal = columnIndex;
				}
				return true;
			}

			protected override void OnClose()
			{
			}

			public override void Dispose()
			{
				if (_dataView != null)
					_dataView = null;
			}

			public override int RecordsCount => _dataView.Count;

			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				// Each view row is resolved to its DataRow, and the value is read by column
				// ordinal.
				return _dataView[rowIndex].Row[ordinal];
			}

			public override bool GetNextRecord(string userId = null, string password = null)
			{
				bool eof;
				if (_recordIndex >= _dataView.Count)
					eof = true;
				else
					eof = false;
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
		/// Opens a database connection and command, or an Excel reader, and streams the results. It
		/// keeps the last row read for access after the end.
		/// </summary>
		private class DbDataSourceLayer : DataLayerBase
		{
			private readonly DbDataSource _dataSource;
			private readonly IParametersProvider _parametersProvider;

			private IDataReader _dataReader;
			private IDbConnection _connToClose;

			private List<object> _lastRow;
			private Func<ResourceLocator> _resourceLocatorFn;
			public DbDataSourceLayer(DbDataSource dataSource, IParametersProvider parametersProvider, DataLayer dataLayer, Func<ResourceLocator> resourceLocatorFn)
				: base(dataSource, dataLayer)
			{
				_dataSource = dataSource;
				_parametersProvider = parametersProvider;
				_resourceLocatorFn = resourceLocatorFn;
			}

			protected override bool OnOpen(string userid, string password)
			{
				_parametersProvider.SetParameterQueryAsCustom();

				// The Excel provider skips connection handling and gets its reader from
				// CreateExcelDataSource.
				if (_dataSource.ProviderName == "EXCEL")
				{
					CreateExcelDataSource(_dataSource, _resourceLocatorFn);
					return true;
				}
				if (_dataSource.ProviderName == "SQLITE")
				{
					// A SQLite source must have non-blank command text; otherwise the open fails
					// with a DataSourceException.
					if (string.IsNullOrWhiteSpace(_dataSource.CommandText))
					{
						throw new DataSourceException(DataSourceException.Codes.General, Resources.CommandTextEmptyErrorMessage);
					}
				}
				// When both the connection string and the SQL are empty, no reader is created, yet
				// the open still succeeds. The first GetNextRecord then throws a
				// DataSourceException.
				if (!string.IsNullOrEmpty(_dataSource.ConnectionString) || !string.IsNullOrEmpty(_dataSource.SQL))
				{
					var connection = _dataSource.CreateConnection();
					if (connection != null)
					{
						try
						{
							// Credentials are merged into the connection string by the data
							// source. A provider that throws NotImplementedException keeps its
							// existing connection string.
							connection.ConnectionString = _dataSource.SetCredentials(userid, password);
						}
						catch (NotImplementedException)
						{
						}
						connection.Open();
					}
					// The connection is kept so OnClose and Dispose can close it.
					_connToClose = connection;

					// If a parameter query was created, the SQL goes through parameter
					// substitution. Otherwise the flag is cleared and CreateCommand is given null
					// SQL.
					if (_parametersProvider.AtLeastOneQueryCreated())
					{
						var sql = _parametersProvider.ParamQueryBuild(_dataSource.SQL, false);
						try
						{
							IDbCommand? command = ((IDataProvider)_dataSource).CreateCommand(sql, connection);
							_dataReader = command.ExecuteReader();

						}
						catch (Exception)
						{
							throw;
						}
					}
					else
					{
						_parametersProvider.ClearQueryCreated();
						var command = ((IDataProvider)_dataSource).CreateCommand(null, connection);
						_dataReader = command.ExecuteReader();
					}
					// Fields are taken from the reader's columns, and duplicate names are skipped
					// as described for GetFields.
					var fieldNames = GetFields(_dataReader);
					for (var i = 0; i < fieldNames.Count; i++)
					{
						var name = fieldNames[i];
						if (name != null)
						{
							var ordinal = m_fields.Add(name);
							var field = m_fields[ordinal];
							field.type = Field.Type.Default;
							field.ordinal = i;
						}
					}
				}
				return true;
			}

			/// <summary>
			/// Close errors are swallowed so both steps always run. Each field is nulled in
			/// finally, so a later Dispose skips them.
			/// </summary>
			protected override void OnClose()
			{
				try
				{
					_dataReader?.Close();
					_dataReader?.Dispose();
				}
				catch (Exception) { }
				finally { _dataReader = null; }
				try
				{
					_connToClose?.Close();
					_connToClose?.Dispose();
				}
				catch (Exception) { }
				finally { _connToClose = null; }
			}

			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				if (!_isEOF)
					return _dataReader.GetValue(ordinal);
				return _lastRow[ordinal];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void CreateExcelDataSource(DbDataSource dbDataSource, Func<ResourceLocator> resourceLocatorFn)
			{
				var exprServ = (IExpressionEvaluatorService)new ServiceContainer().GetService(typeof(IExpressionEvaluatorService));
				// The helper is built from the source's provider, an expression service from a new
				// ServiceContainer, and the report's resource locator.
				SectionDataSourceHelper helper = new SectionDataSourceHelper(new CustomDataProvidersFactory(new[] { dbDataSource.Provider }), exprServ, resourceLocatorFn());
				ConnectionProperties connProps = new ConnectionProperties { ConnectString = dbDataSource.ConnectionString, DataProvider = dbDataSource.ProviderName };
				Query query = new Query { CommandText = dbDataSource.CommandText };
				// The schema query runs only when no fields exist yet, so a reopen keeps the
				// earlier fields. Ordinals follow the order of the schema fields.
				if (m_fields.Count == 0)
				{
					var fieldsSchema = helper.GetQuerySchema(connProps, query);
					var columnIndex = 0;
					foreach (var item in fieldsSchema.Fields)
					{
						var name = item.Name;
						var ordinal = m_fields.IndexOf(name);
						if (ordinal == -1)
							ordinal = m_fields.Add(name);
						var field = m_fields[ordinal];
						field.type = Field.Type.Default;
						field.ordinal = columnIndex;
						columnIndex++;
					}
				}
				// The reader comes from the helper, and no connection is stored, so only the
				// reader is closed later.
				_dataReader = helper.GetReader(connProps, query, null);
			}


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
					eof = true;
				else
				{
					// The reader is null when the open built no command, and reading is refused
					// with a DataSourceException.
					if (_dataReader == null)
						throw new DataSourceException(DataSourceException.Codes.General, Resources.DataSourceException);
					try
					{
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

			public override object GetFieldValue(string fieldName, bool isOutputformatNull)
			{
				var schemaTable = _dataReader.GetSchemaTable();
				var nameIndex = schemaTable?.Columns.IndexOf("ColumnName");
				if (nameIndex > -1)
					for (var i = 0; i < schemaTable.Rows.Count; i++)
						if (string.Equals((string)schemaTable.Rows[i][nameIndex.Value], fieldName, StringComparison.InvariantCultureIgnoreCase))
							return _dataReader.GetValue(i);

				return null;
			}
		}

		/// <summary>
		/// Reads a list through the DataReader of an IListDataSource. A plain IList is first
		/// wrapped in a ListDataSource. With an IListDataSource, the base DataSource is its inner
		/// List, which IsListDataSourceNull checks.
		/// </summary>
		private class ListDataSourceLayer : DataLayerBase
		{
			private readonly IListDataSource _listDataSource;
			private readonly IDataReader _dataReader;
			private List<object> _lastRow;

			public ListDataSourceLayer(IListDataSource dataSource, DataLayer dataLayer) : base(dataSource.List, dataLayer)
			{
				_listDataSource = dataSource;
				_dataReader = _listDataSource.DataReader;
			}

			public ListDataSourceLayer(IList dataSource, DataLayer dataLayer) : base(dataSource, dataLayer)
			{
				_listDataSource = new ListDataSource(dataSource);
				_dataReader = _listDataSource.DataReader;
			}

			protected override bool OnOpen(string userid, string password)
			{
				var fieldNames = GetFields(_dataReader);
				for (var i = 0; i < fieldNames.Count; i++)
				{
					var name = fieldNames[i];
					if (name != null)
					{
						var ordinal = m_fields.Add(name);
						var field = m_fields[ordinal];
						field.type = Field.Type.Default;
						field.ordinal = i;
					}
				}
				return true;
			}

			protected override void OnClose()
			{
			}

			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				if (!_isEOF)
					return _dataReader.GetValue(ordinal);
				return _lastRow[ordinal];
			}

			public override object GetFieldValue(string fieldName, bool isOutputformatNull)
			{
				var schemaTable = _dataReader.GetSchemaTable();
				var nameIndex = schemaTable?.Columns.IndexOf("ColumnName");
				if (nameIndex > -1)
					for (var i = 0; i < schemaTable.Rows.Count; i++)
						if (string.Equals((string)schemaTable.Rows[i][nameIndex.Value], fieldName, StringComparison.InvariantCultureIgnoreCase))
							return _dataReader.GetValue(i);

				return null;
			}
			/// <summary>
			/// Asks the list source directly, independent of the record cursor.
			/// </summary>
			public object GetFieldValue(string fieldName, int ordinal)
			{
				return _listDataSource.GetValue(fieldName, ordinal);
			}
			public int GetListOrdinal(string fieldName)
			{
				return _listDataSource?.GetOrdinal(fieldName) ?? 0;
			}


			/// <summary>
			/// Overrides the base without calling it, so m_fields is kept.
			/// </summary>
			public override void Dispose()
			{
			}

			/// <summary>
			/// Same cursor scheme as DataReaderLayer: after the end it stops reading, and the saved
			/// last row serves value reads.
			/// </summary>
			public override bool GetNextRecord(string userId = null, string password = null)
			{
				bool eof;
				if (_isEOF)
					eof = true;
				else
				{
					eof = !_dataReader.Read();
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
		}

		/// <summary>
		/// Stands in when there is no usable data source. GetNextRecord returns true once (record
		/// index 0 to 1) and false afterwards, and every value read returns null.
		/// </summary>
		private class NoDataLayer : DataLayerBase
		{
			public NoDataLayer(DataLayer dataLayer) : base(null, dataLayer) { }

			protected override bool OnOpen(string userid, string password)
			{
				return true;
			}

			protected override void OnClose()
			{
			}

			public override object GetFieldValue(int rowIndex, int ordinal)
			{
				return null;
			}

			public override bool GetNextRecord(string userId = null, string password = null)
			{
				bool eof;
				if (_recordIndex == 0)
					eof = false;
				else
					eof = true;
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
		/// Parameter operations the query-backed layers need: mark the query as custom, track
		/// whether a parameter query was created, and build SQL or patterns with parameters
		/// substituted.
		/// </summary>
		internal interface IParametersProvider
		{
			void SetParameterQueryAsCustom();
			void ClearQueryCreated();
			bool AtLeastOneQueryCreated();
			string ParamQueryBuild(string dataSourceSql, bool designTime);
		}
	}
}
