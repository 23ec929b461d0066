/*
 * Adapts whatever object is assigned as a report's data source into one record cursor, so the
 * report reads every source through the same Open, GetNextRecord, GetFieldValue and Close calls.
 * Setting DataSource closes the current adapter and picks a new adapter derived from
 * DataSourceBase by the value's runtime type. It then routes that adapter's FetchData event
 * through this layer's own FetchData event, whose handlers may override the end-of-data flag on
 * each step. Fields are collected lazily when a source opens, and GetFields opens and closes a
 * closed source just to fill the field list. Database and file-based sources build their queries
 * through IParametersProvider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.AR.Data;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Resources;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data;
using ResourceLocator = GrapeCity.ActiveReports.Core.Resources.ResourceLocator;
using GrapeCity.ActiveReports.Core.Utility;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class ReportDataLayer : IDisposable
	{
		/// <summary>
		/// Starts with an EmptyDataSource so _dataImpl is set from the outset, and subscribes
		/// OnFetchData so adapter fetch events reach this layer's subscribers. The resource locator
		/// is passed as a function and is only invoked when a file-based source is assigned or an
		/// Excel database source opens.
		/// </summary>
		internal ReportDataLayer(IParametersProvider parameters, Func<ResourceLocator> resourceLocatorFn)
		{
			_parametersProvider = parameters;
			_dataImpl = new EmptyDataSource(this);
			_dataImpl.FetchData += OnFetchData;
			_resourceLocatorFn = resourceLocatorFn;
		}

		/// <summary>
		/// Parameter queries go through the report's Parameters, and the resource locator is read
		/// from the report each time the function is invoked rather than captured now.
		/// </summary>
		public static ReportDataLayer CreateForReport(SectionReport report)
		{
			return new ReportDataLayer(new ReportParametersProvider(report), () => report.ResourceLocator);
		}


		#region Implementation

		/// <summary>
		/// Parameter access used by DbDataSourceAdapter and ParameterizedDataSource when building
		/// queries, so the layer can be built over anything that supplies these four operations.
		/// </summary>
		internal interface IParametersProvider
		{
			void SetParameterQueryAsCustom();
			void ClearQueryCreated();
			bool AtLeastOneQueryCreated();
			string ParamQueryBuild(string query, bool flag);
		}

		private sealed class ReportParametersProvider : IParametersProvider
		{
			private readonly SectionReport _report;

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

			public string ParamQueryBuild(string query, bool flag)
			{
				return ParamQuery.Build(_report, query, flag);
			}
		}

		/// <summary>
		/// Thrown by DataSetAdapter.OnOpen when the DataSet has no table named by DataMember; the
		/// DataMember field carries the requested name to the catcher.
		/// </summary>
		[Serializable]
		public class DataSetLayerException : Exception
		{
			public string DataMember;

			public DataSetLayerException(string message)
				: base(message)
			{
			}

			protected DataSetLayerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
			{ }
		}

		// super class for combining functionality for DataSource objects.
		private abstract class DataSourceBase : IDisposable
		{
			private readonly ReportDataLayer _dataLayer;
			/// <summary>
			/// Set only from OnOpen's result, so an OnOpen that returns false leaves the source
			/// closed and a later Open tries again.
			/// </summary>
			private bool _isOpened;
			protected bool _isEOF;
			// wrap datafields with datafields objects

			internal bool NoRecordsAvail;
			/// <summary>
			/// Counts GetNextRecord calls since Open, so while rows remain the current row is
			/// _recordIndex - 1. NoRecordsAvail starts true in Open and is settled by the first
			/// GetNextRecord call, when _recordIndex becomes 1.
			/// </summary>
			protected int _recordIndex;
			protected FieldCollection m_fields;
			public FieldCollection Fields => m_fields;
			/// <summary>
			/// Each handler receives the end-of-data flag and returns the flag to use; the owning
			/// ReportDataLayer subscribes OnFetchData here.
			/// </summary>
			public event Func<bool, bool> FetchData;

			public DataSourceBase(object obj, ReportDataLayer caller)
			{
				_dataLayer = caller;
				DataSource = obj;
			}

			protected abstract bool OnOpen(string login, string password);
			protected abstract void OnClose();

			public abstract object GetFieldValue(int recordIndex, int fieldIndex);

			public abstract bool GetNextRecord(string login = null, string password = null);

			public object DataSource { get; }

			public void Close()
			{
				if (_isOpened)
				{
					OnClose();
					_isOpened = false;
				}
			}

			/// <summary>
			/// Cursor state is reset before OnOpen runs, while m_fields is created only once and
			/// survives Close. Adapters that look fields up with IndexOf before Add therefore reuse
			/// the existing Field objects on a re-open.
			/// </summary>
			public void Open(string login, string password)
			{
				if (_isOpened) return;
				if (m_fields == null) m_fields = new FieldCollection(_dataLayer);
				NoRecordsAvail = true;
				_isEOF = false;
				_recordIndex = 0;
				_isOpened = OnOpen(login, password);
			}

			/// <summary>
			/// Reads the current row, _recordIndex - 1, clamped to the last row once the cursor has
			/// passed the end. Example: with 3 rows, the fourth GetNextRecord returns false and
			/// leaves _recordIndex at 4, so recIndex 3 is clamped to 2. For forward-only adapters
			/// RecordsCount is -1, so recIndex is always clamped to Math.Max(-2, 0) = 0; those
			/// adapters ignore the record index anyway.
			/// </summary>
			public object GetFieldValue(int FieldIndex)
			{
				if (NoRecordsAvail) return null;
				var recIndex = _recordIndex - 1;
				if (recIndex >= RecordsCount)
					recIndex = Math.Max(RecordsCount - 1, 0);
				return GetFieldValue(recIndex, FieldIndex);
			}

			public virtual void Dispose()
			{
				m_fields = null;
			}

			/// <summary>
			/// -1 means the count is unknown, which is the case for the forward-only reader-based
			/// adapters.
			/// </summary>
			public virtual int RecordsCount => -1;

			public virtual bool IsEof => _isEOF;

			public bool IsOpen => _isOpened;

			public virtual object GetFieldValue(string FieldName, bool strict)
			{
				return null;
			}

			/// <summary>
			/// eof is passed by reference so the handler's return value replaces it before the
			/// adapter stores it in _isEOF; with no subscriber it is left unchanged.
			/// </summary>
			protected void OnRaiseFetchData(ref bool eof)
			{
				if (FetchData != null)
				{
					eof = FetchData(eof);
				}
			}
		}

		/// <summary>
		/// Wraps a forward-only IDataReader. Because the reader cannot go back, each row read is
		/// copied into _lastRow so field values stay readable after Read has returned false.
		/// </summary>
		private sealed class DataReaderAdapter : DataSourceBase
		{
			private IDataReader _dataReader;
			/// <summary>
			/// Separate from the base class flag and never reset by OnClose, so a re-open after
			/// Close returns true without adding the fields again.
			/// </summary>
			private bool _isOpened;
			private List<object> _lastRow = new List<object>();

			public DataReaderAdapter(IDataReader dataReader, ReportDataLayer caller)
				: base(dataReader, caller)
			{
				_dataReader = dataReader;
			}

			#region DataSourceBase members

			protected override bool OnOpen(string login, string password)
			{
				if (_isOpened) return _isOpened;

				// GetFields yields null for a repeated column name, so such columns are skipped
				// here. Ordinals still use the loop index so each kept field keeps its reader
				// column position: columns A, B, A give A at 0 and B at 1.
				List<string> fieldNames = GetFields(_dataReader);

				for (int i = 0; i < fieldNames.Count; i++)
				{
					string name = fieldNames[i];
					if (name != null)
					{
						var ind = m_fields.Add(name, true);
						var field = m_fields[ind];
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

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				// Before the end, the live reader row is read; after the end, the last copied row
				// is used. The record index is ignored either way.
				if (!_isEOF)
				{
					return _dataReader.GetValue(nFieldIndex);
				}
				else
				{
					return _lastRow[nFieldIndex];
				}
			}

			// Get next record from datasource
			public override bool GetNextRecord(string login = null, string password = null)
			{
				bool eof;

				// Once the end has been reached the reader is not read again, and _recordIndex
				// stops advancing.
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
				// Only the first call decides NoRecordsAvail: true when the very first Read found
				// no row.
				if (_recordIndex == 1)
				{
					m_fields.ResetCachedValues();
					NoRecordsAvail = eof;
				}
				// A FetchData handler may change eof here, and the changed value is what gets
				// stored and returned.
				OnRaiseFetchData(ref eof);
				_isEOF = eof;
				return !eof;
			}

			public override object GetFieldValue(string FieldName, bool strict)
			{
				// Finds the column by matching the schema table's ColumnName values without regard
				// to case, then reads that ordinal from the live reader. It returns null when the
				// schema is missing, has no ColumnName column or has no match; strict is not used.
				DataTable schemaTable = _dataReader.GetSchemaTable();
				var columnIndex = schemaTable?.Columns.IndexOf("ColumnName");
				if (columnIndex != null && columnIndex != -1)
				{
					for (int i = 0; i < schemaTable.Rows.Count; i++)
					{
						if (string.Equals((string)schemaTable.Rows[i][columnIndex.Value], FieldName, StringComparison.InvariantCultureIgnoreCase))
							return _dataReader.GetValue(i);
					}
				}
				return null;
			}
			#endregion
		}

		// Classes representing data providers
		//
		// DataSet
		private sealed class DataSetAdapter : DataSourceBase
		{
			private DataSet _dataSet;
			/// <summary>
			/// Copied from the layer's DataMember when the adapter is created, and updated later by
			/// the layer's DataMember setter.
			/// </summary>
			public string DataMember;

			public DataSetAdapter(DataSet dataSet, ReportDataLayer caller)
				: base(dataSet, caller)
			{
				_dataSet = dataSet;
			}

			protected override bool OnOpen(string login, string password)
			{
				// DataSet.Tables returns null for an unknown table name, which is turned into
				// DataSetLayerException carrying the requested name.
				if (_dataSet.Tables[DataMember] == null)
				{
					throw new DataSetLayerException("Data not found")
					{
						DataMember = DataMember
					};
				}

				DataColumnCollection columns = _dataSet.Tables[DataMember].Columns;
				for (int nColumn = columns.Count, i = 0; i < nColumn; i++)
				{
					string strField = columns[i].ColumnName;
					// An existing field with the same column name is reused and only its type and
					// ordinal are refreshed.
					int nIdx = m_fields.IndexOf(strField);
					if (nIdx == -1)
					{
						nIdx = m_fields.Add(strField, true);
					}

					var fld = m_fields[nIdx];
					fld.type = Field.Type.Default;
					fld.ordinal = i;
				}

				return true;
			}

			protected override void OnClose()
			{
			}

			/// <summary>
			/// Disposes the DataSet that was assigned as the data source, so disposing the layer
			/// also disposes the caller's DataSet.
			/// </summary>
			public override void Dispose()
			{
				_dataSet?.Dispose();
			}

			public override int RecordsCount => _dataSet.Tables[DataMember].Rows.Count;

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				return _dataSet.Tables[DataMember].Rows[nRecordIndex][nFieldIndex];
			}

			// Get next record from datasource
			public override bool GetNextRecord(string login = null, string password = null)
			{
				bool eof;
				// The row test happens before the increment. With 2 rows, calls one and two see
				// indexes 0 and 1 and return true; call three sees 2, reports the end and leaves
				// _recordIndex at 3. An empty table reports the end on the first call, so
				// NoRecordsAvail becomes true.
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

		// DataTable
		private sealed class DataTableAdapter : DataSourceBase
		{
			private DataTable _dataTable;

			public DataTableAdapter(DataTable dataTable, ReportDataLayer caller)
				: base(dataTable, caller)
			{
				_dataTable = dataTable;
			}

			protected override bool OnOpen(string login, string password)
			{
				DataColumnCollection columns = _dataTable.Columns;

				for (int nColumn = columns.Count, i = 0; i < nColumn; i++)
				{
					string strField = columns[i].ColumnName;
					int nIdx = m_fields.IndexOf(strField);
					if (nIdx == -1)
					{
						nIdx = m_fields.Add(strField, true);
					}

					var fld = m_fields[nIdx];
					fld.type = Field.Type.Default;
					fld.ordinal = i;
				}
				return true;
			}

			protected override void OnClose()
			{
			}

			/// <summary>
			/// Only drops the reference; the DataTable itself is not disposed.
			/// </summary>
			public override void Dispose()
			{
				if (_dataTable != null)
				{
					_dataTable = null;
				}
			}

			public override int RecordsCount => _dataTable.Rows.Count;

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				return _dataTable.Rows[nRecordIndex][nFieldIndex];
			}

			// Get next record from datasource
			public override bool GetNextRecord(string login = null, string password = null)
			{
				bool eof;
				// Same cursor rule as DataSetAdapter: the end is reached when the count of rows
				// already passed equals the row count.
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

		// DataView
		private sealed class DataViewAdapter : DataSourceBase
		{
			private DataView _dataView;

			public DataViewAdapter(DataView dataView, ReportDataLayer caller)
				: base(dataView, caller)
			{
				_dataView = dataView;
			}

			protected override bool OnOpen(string login, string password)
			{
				// Field names come from the underlying table's columns, while rows are read
				// through the view, so the view's sort and row filter decide the order and which
				// rows are seen.
				var columns = _dataView.Table.Columns;

				for (int nColumn = columns.Count, i = 0; i < nColumn; i++)
				{
					string strField = columns[i].ColumnName;
					var nIdx = m_fields.IndexOf(strField);
					if (nIdx == -1)
					{
						nIdx = m_fields.Add(strField, true);
					}

					var fld = m_fields[nIdx];
					fld.type = Field.Type.Default;
					fld.ordinal = i;
				}

				return true;
			}

			protected override void OnClose()
			{
			}

			public override void Dispose()
			{
				if (_dataView != null)
				{
					_dataView = null;
				}
			}

			/// <summary>
			/// The view's Count reflects its current filter, not the table's total rows.
			/// </summary>
			public override int RecordsCount => _dataView.Count;

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				return _dataView[nRecordIndex].Row[nFieldIndex];
			}

			// Get next record from datasource
			public override bool GetNextRecord(string login = null, string password = null)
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

		// File based sources: XML, JSON and CSV
		private sealed class ParameterizedDataSource : DataSourceBase
		{
			/// <summary>
			/// Wraps XML, JSON and CSV sources, which position themselves with MoveFirst and
			/// MoveNext rather than by row index.
			/// </summary>
			private readonly FileBasedDataSource _dataSource;
			private readonly IParametersProvider _parametersProvider;
			private readonly ResourceLocator _resourceLocator;
			private IDataReader _dataReader;
			private IDbConnection _connToClose;
			private bool _disposeReader;
			/// <summary>
			/// Holds the XML recordset pattern after parameter values have been substituted.
			/// </summary>
			internal string _paramQuery;

			public ParameterizedDataSource(FileBasedDataSource dataSource, IParametersProvider parameters, ReportDataLayer caller, ResourceLocator resourceLocator)
				: base(dataSource, caller)
			{
				_dataSource = dataSource;
				_parametersProvider = parameters;
				_resourceLocator = resourceLocator;
			}

			protected override bool OnOpen(string login, string password)
			{
				_parametersProvider.SetParameterQueryAsCustom();

				if (_dataSource is XMLDataSource xmlDataSource)
				{
					// The XML pattern is rebuilt with current parameter values on every open.
					// Relative data file paths are then resolved through the report's resource
					// locator, or a default one when none was given. The XML branch registers no
					// fields; values are read by name through GetFieldValue(string).
					xmlDataSource.ProcessedRecordsetPattern = _parametersProvider.ParamQueryBuild(xmlDataSource.RecordsetPattern, false);
					_paramQuery = xmlDataSource.ProcessedRecordsetPattern;
					ResourceLocator locator = _resourceLocator ?? new DefaultResourceLocator();
					xmlDataSource.ResourceLocator = path => locator.GetResource(new ResourceInfo(path, ResourceType.DataFile)).Value;
					if (xmlDataSource.CurrentPosition != 0)
					{
						xmlDataSource.MoveFirst();
					}
					return true;
				}

				if (_dataSource is JsonDataSource jsonDataSource)
				{
					// JSON parameter expressions are resolved through the parameters provider when
					// the JSON source asks for them, not up front.
					jsonDataSource.GetParameterValueFn = value => _parametersProvider.ParamQueryBuild(value, false);
					try
					{
						jsonDataSource.MoveFirst(_resourceLocator);
						foreach (string column in jsonDataSource.GetColumns())
						{
							m_fields.Add(column, true);
						}
						// Ordinals are positions in m_fields, so they match the column order when
						// the collection started out empty.
						for (int i = 0; i < m_fields.Count; i++)
						{
							var field = m_fields[i];
							field.type = Field.Type.Default;
							field.ordinal = i;
						}
						_dataReader = jsonDataSource.Reader;
					}
					catch
					{
						jsonDataSource.Dispose();
						throw;
					}
					return true;
				}

				if (_dataSource is CsvDataSource csvDataSource)
				{
					try
					{
						csvDataSource.MoveFirst(_resourceLocator);
						foreach (string column in csvDataSource.GetColumns())
						{
							m_fields.Add(column, true);
						}
						for (int i = 0; i < m_fields.Count; i++)
						{
							var field = m_fields[i];
							field.type = Field.Type.Default;
							field.ordinal = i;
						}
						_dataReader = csvDataSource.Reader;
					}
					catch
					{
						csvDataSource.Dispose();
						throw;
					}
					return true;
				}

				// Any other file-based source type reports failure, and Open leaves the adapter
				// closed.
				return false;
			}

			protected override void OnClose()
			{
				// Errors while closing the reader are swallowed, and the reference is cleared in
				// every case so a later close does not touch it again.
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
						if (_connToClose != null)
						{
							_connToClose.Dispose();
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						_connToClose = null;
					}
				}

				// XML is reset while CSV and JSON are disposed, so the next Open has to MoveFirst
				// them again before reading.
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
				}
			}

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				// Reads from the JSON or CSV reader's current row; the record index is ignored.
				return _dataReader.GetValue(nFieldIndex);
			}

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

			// Get next record from datasource
			public override bool GetNextRecord(string login = null, string password = null)
			{
				// Read returns true at the end of data, so eof needs no negation here.
				bool eof = Read();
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

			// Moves to the next record and tells whether the end is reached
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
					if (_recordIndex != 0)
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
					eof = _recordIndex != 0;
				}
				return eof;
			}

			public override object GetFieldValue(string FieldName, bool strict)
			{
				// Named lookup is delegated to each source's own Field method; only the XML source
				// receives strict.
				switch (DataSource)
				{
					case XMLDataSource xmlDataSource:
						return xmlDataSource.Field(FieldName, false, strict);
					case CsvDataSource csvDataSource:
						return csvDataSource.Field(FieldName);
					case JsonDataSource jsonDataSource:
						return jsonDataSource.Field(FieldName);
					default:
						return null;
				}
			}
		}

		// DatabaseSource
		private sealed class DbDataSourceAdapter : DataSourceBase
		{
			/// <summary>
			/// Wraps a database definition: it opens a connection, runs the command and reads the
			/// result forward-only, copying each row into _lastRow like DataReaderAdapter does.
			/// </summary>
			private readonly DbDataSource _dataSource;
			private readonly IParametersProvider _parametersProvider;
			private IDataReader _dataReader;
			private IDbConnection _connToClose;
			private List<object> _lastRow;
			private Func<ResourceLocator> _resourceLocatorFn;

			public DbDataSourceAdapter(DbDataSource dataSource, IParametersProvider parameters, ReportDataLayer caller, Func<ResourceLocator> resourceLocatorFn)
				: base(dataSource, caller)
			{
				_dataSource = dataSource;
				_parametersProvider = parameters;
				_resourceLocatorFn = resourceLocatorFn;
			}

			protected override bool OnOpen(string login, string password)
			{
				_parametersProvider.SetParameterQueryAsCustom();

				// The Excel provider takes a separate path through the query executor and opens no
				// connection of its own.
				if (_dataSource.ProviderName == "EXCEL")
				{
					CreateExcelDataSource(_dataSource, _resourceLocatorFn);
					return true;
				}

				if (_dataSource.ProviderName == "SQLITE")
				{
					// A SQLite source with blank command text fails at open time with a
					// DataSourceException.
					if (string.IsNullOrWhiteSpace(_dataSource.CommandText))
						throw new DataSourceException(DataSourceException.Codes.General, Resources.CommandTextEmptyErrorMessage);
				}

				// With neither a connection string nor SQL, nothing is opened and OnOpen still
				// returns true with no reader, so the later GetNextRecord throws
				// DataSourceException.
				if (!string.IsNullOrEmpty(_dataSource.ConnectionString) || !string.IsNullOrEmpty(_dataSource.SQL))
				{
					var conn = _dataSource.CreateConnection();
					if (conn != null)
					{
						try
						{
							// Login and password are merged into the connection string; providers
							// that throw NotImplementedException keep the connection string they
							// already have.
							conn.ConnectionString = _dataSource.SetCredentials(login, password);
						}
						catch (NotImplementedException)
						{
							// This will call if the dataprovider doesn't
							// support connectionstring. We don't need to throw
							// the exception here. 
						}

						conn.Open();
					}

					// Kept even when CreateConnection returned null, so OnClose and Dispose
					// release whatever was created.
					_connToClose = conn;

					// When a parameter query exists, the SQL is rebuilt with parameter values
					// substituted. Otherwise the query flags are cleared and the command is
					// created with null text.
					if (_parametersProvider.AtLeastOneQueryCreated())
					{
						var queryBuild = _parametersProvider.ParamQueryBuild(_dataSource.SQL, false);
						try
						{
							var cmd = ((ICommandDataSource)_dataSource).CreateCommand(queryBuild, conn);
							_dataReader = cmd.ExecuteReader();
						}
						catch (Exception)
						{
							// Closing here releases the connection that was just opened before the
							// failure propagates, since Open leaves the adapter marked closed.
							OnClose();
							throw;
						}
					}
					else
					{
						_parametersProvider.ClearQueryCreated();
						try
						{
							var cmd = ((ICommandDataSource)_dataSource).CreateCommand(null, conn);
							_dataReader = cmd.ExecuteReader();
						}
						catch (Exception)
						{
							OnClose();
							throw;
						}
					}

					// Same duplicate-name handling as DataReaderAdapter: repeated names are
					// skipped, and the kept fields keep their reader column positions.
					List<string> fieldNames = GetFields(_dataReader);

					for (int nField = 0; nField < fieldNames.Count; nField++)
					{
						var name = fieldNames[nField];
						if (name != null)
						{
							var ind = m_fields.Add(name, true);
							var field = m_fields[ind];
							field.type = Field.Type.Default;
							field.ordinal = nField;
						}
					}
				}

				return true;
			}

			/// <summary>
			/// Builds a query executor from the default configuration's data providers and the
			/// report's resource locator. The schema is fetched only when no fields exist yet, so a
			/// re-open reuses the field list; ordinals count every schema field in order. The
			/// reader then comes straight from the executor.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void CreateExcelDataSource(DbDataSource dataSource, Func<ResourceLocator> resourceLocatorFn)
			{
				var serviceContainer = new ServiceContainer();
				var expressionEvaluatorService = (IExpressionEvaluatorService) serviceContainer.GetService(typeof(IExpressionEvaluatorService));

				// fetch data from XLSX
				CustomDataProvidersFactory factory = new CustomDataProvidersFactory(new ReportingConfiguration(new DefaultConfigurationProvider()).DataProviders, null);
				QueryExecutor dataProvider = new QueryExecutor(factory, expressionEvaluatorService, resourceLocatorFn());

				var conection = new ConnectionProperties()
				{
					ConnectString = dataSource.ConnectionString, DataProvider = dataSource.ProviderName
				};
				var query = new Query { CommandText = dataSource.CommandText };

				if (m_fields.Count == 0)
				{
					QuerySchema schema = dataProvider.GetQuerySchema(conection, query, null);
					int idx = 0;
					foreach (IFieldSchema qf in schema.Fields)
					{
						var nIdx = m_fields.IndexOf(qf.Name);
						if (nIdx == -1)
						{
							nIdx = m_fields.Add(qf.Name, true);
						}

						var field = m_fields[nIdx];
						field.type = Field.Type.Default;
						field.ordinal = idx;
						idx++;
					}
				}
				_dataReader = dataProvider.GetReader(conection, query, null);
			}

			protected override void OnClose()
			{
				// Each release step swallows its own exceptions, so a failure closing the reader
				// does not stop the connection from being closed. Both references are cleared.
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
				try
				{
					if (_connToClose != null)
					{
						_connToClose.Close();
						if (_connToClose != null)
						{
							_connToClose.Dispose();
						}
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					_connToClose = null;
				}
			}

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				// Same live-row versus last-copied-row rule as DataReaderAdapter.
				if (!_isEOF)
				{
					return _dataReader.GetValue(nFieldIndex);
				}
				else
				{
					return _lastRow[nFieldIndex];
				}
			}

			public override void Dispose()
			{
				if (_dataReader != null)
				{
					_dataReader.Close();
					_dataReader.Dispose();
				}
				if (_connToClose != null)
				{
					_connToClose.Close();
					_connToClose.Dispose();
				}
			}

			// Get next record from datasource
			public override bool GetNextRecord(string login = null, string password = null)
			{
				bool eof;

				if (_isEOF)
				{
					eof = true;
				}
				else
				{
					// Reached when OnOpen found no connection string and no SQL and so created no
					// reader.
					if (_dataReader == null)
					{
						throw new DataSourceException(DataSourceException.Codes.General, Resources.DataSourceException);
					}
					try
					{
						eof = !_dataReader.Read();
					}
					catch (NullReferenceException)
					{
						// A NullReferenceException raised inside the provider's Read is reported
						// as a provider error instead.
						throw new DataSourceException(DataSourceException.Codes.General, Resources.InternalProviderErrorMessage);
					}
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
				// The first call settles NoRecordsAvail: true when the command returned no rows.
				if (_recordIndex == 1)
				{
					m_fields.ResetCachedValues();
					NoRecordsAvail = eof;
				}
				OnRaiseFetchData(ref eof);
				_isEOF = eof;
				return !eof;
			}

			public override object GetFieldValue(string FieldName, bool strict)
			{
				// Same schema-table name lookup as DataReaderAdapter, reading the value from the
				// live reader row.
				DataTable schemaTable = _dataReader.GetSchemaTable();
				var columnIndex = schemaTable?.Columns.IndexOf("ColumnName");
				if (columnIndex != null && columnIndex != -1)
				{
					for (int i = 0; i < schemaTable.Rows.Count; i++)
					{
						if (string.Equals((string)schemaTable.Rows[i][columnIndex.Value], FieldName, StringComparison.InvariantCultureIgnoreCase))
							return _dataReader.GetValue(i);
					}
				}
				return null;
			}
		}

		// System.Collections.IList objects
		private sealed class ListDataSourceAdapter : DataSourceBase
		{
			/// <summary>
			/// Wraps an IListDataSource, or a plain IList placed in a ListDataSource, and reads it
			/// through that source's DataReader. Dotted member paths go to the list source
			/// directly.
			/// </summary>
			private readonly IListDataSource _listDataSource;
			private readonly IDataReader _dataReader;
			private List<object> _lastRow;

			public ListDataSourceAdapter(IListDataSource listDataSource, ReportDataLayer caller)
				: base(listDataSource.List, caller)
			{
				_listDataSource = listDataSource;
				_dataReader = _listDataSource.DataReader;
			}

			public ListDataSourceAdapter(System.Collections.IList list, ReportDataLayer caller)
				: base(list, caller)
			{
				_listDataSource = new ListDataSource(list);
				_dataReader = _listDataSource.DataReader;
			}

			protected override bool OnOpen(string login, string password)
			{
				List<string> fieldNames = GetFields(_dataReader);

				for (int i = 0; i < fieldNames.Count; i++)
				{
					string name = fieldNames[i];
					if (name != null)
					{
						var ind = m_fields.Add(name, true);
						var field = m_fields[ind];
						field.type = Field.Type.Default;
						field.ordinal = i;
					}
				}
				return true;
			}

			protected override void OnClose()
			{
			}

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				if (!_isEOF)
				{
					return _dataReader.GetValue(nFieldIndex);
				}
				else
				{
					return _lastRow[nFieldIndex];
				}
			}

			public override object GetFieldValue(string FieldName, bool strict)
			{
				DataTable schemaTable = _dataReader.GetSchemaTable();
				var columnIndex = schemaTable?.Columns.IndexOf("ColumnName");
				if (columnIndex != null && columnIndex != -1)
				{
					for (int i = 0; i < schemaTable.Rows.Count; i++)
					{
						if (string.Equals((string)schemaTable.Rows[i][columnIndex.Value], FieldName, StringComparison.InvariantCultureIgnoreCase))
							return _dataReader.GetValue(i);
					}
				}
				return null;
			}

			// Get the value associated with dotted syntax
			public object GetFieldValue(string dottedField, int recordIndex)
			{
				return _listDataSource.GetValue(dottedField, recordIndex);
			}

			// Get a calculated value associated with dotted field path
			public int GetListOrdinal(string dottedColumn)
			{
				// Yields 0 when there is no list source.
				return _listDataSource?.GetOrdinal(dottedColumn) ?? 0;
			}

			/// <summary>
			/// Nothing is released: the list and its reader belong to the list source.
			/// </summary>
			public override void Dispose()
			{
			}

			public override bool GetNextRecord(string login = null, string password = null)
			{
				bool eof;

				if (_isEOF)
				{
					eof = true;
				}
				else
				{
					// Same forward-only stepping and last-row copy as DataReaderAdapter.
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

		// No data found. For example, when datasource is not set.
		private sealed class EmptyDataSource : DataSourceBase
		{
			/// <summary>
			/// Stands in when no usable source is assigned. It has no fields, and every value it
			/// returns is null.
			/// </summary>
			public EmptyDataSource(ReportDataLayer caller)
				: base(null, caller)
			{
			}

			protected override bool OnOpen(string login, string password)
			{
				return true;
			}

			protected override void OnClose()
			{
			}

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				return null;
			}

			public override bool GetNextRecord(string login = null, string password = null)
			{
				bool eof;
				// Yields exactly one record: the first call reports data and every later call
				// reports the end. As a result NoRecordsAvail becomes false after the first call.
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

		// Get field list from a dataset
		private static List<string> GetFields(IDataReader ds)
		{
			// Returns one entry per reader field. Names come from the schema table's ColumnName
			// column when the schema has at least FieldCount rows; otherwise the names are Field0,
			// Field1 and so on. A repeated name becomes null so callers skip it while later
			// entries keep their positions: Id, Name, Id gives Id, Name, null.
			List<string> fields = new List<string>();
			int nFields = ds.FieldCount;
			int nField;
			var schemaTable = ds.GetSchemaTable();

			int i = -1;
			if (schemaTable != null && (schemaTable.Rows.Count >= nFields))
			{
				i = schemaTable.Columns.IndexOf("ColumnName");
			}
			for (nField = 0; nField < nFields; nField++)
			{
				if (schemaTable != null && i != -1)
				{
					string strField = schemaTable.Rows[nField][i].ToString();
					if (fields.IndexOf(strField) == -1)
						fields.Add(strField);
					else
						fields.Add(null);
				}
				else
				{
					string strField = "Field" + nField.ToString();
					if (fields.IndexOf(strField) == -1)
						fields.Add(strField);
					else
						fields.Add(null);
				}
			}

			return fields;
		}

		// DataSource
		private DataSourceBase _dataImpl;
		private readonly IParametersProvider _parametersProvider;
		private Func<ResourceLocator> _resourceLocatorFn;

		#endregion Implementation

		#region Dispose

		private bool _disposed;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The current adapter is disposed at most once, and it is not closed first.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					_dataImpl?.Dispose();
				}
			}
			_disposed = true;
		}

		#endregion Dispose

		#region Properties

		internal object DataSource
		{
			get => _dataImpl?.DataSource;
			set
			{
				// The old adapter is closed and unsubscribed so it no longer forwards fetch events
				// to this layer; it is not disposed here.
				Close();
				if (_dataImpl != null)
				{
					_dataImpl.FetchData -= OnFetchData;
				}
				switch (value)
				{
					// Case order matters. An IListDataSource with a null List skips the first
					// case. DataView and DataRow[] both implement IList, so they must be matched
					// before the general IList case, which would otherwise capture them.
					case IListDataSource listDataSource when listDataSource.List != null:
						_dataImpl = new ListDataSourceAdapter(listDataSource, this);
						break;
					case IDataReader dataReader:
						_dataImpl = new DataReaderAdapter(dataReader, this);
						break;
					case DataSet dataSet:
						// Carries the layer's current DataMember, which chooses the table this
						// DataSet adapter reads.
						_dataImpl = new DataSetAdapter(dataSet, this) { DataMember = _dataMember };
						break;
					case DbDataSource dbDataSource:
						_dataImpl = new DbDataSourceAdapter(dbDataSource, _parametersProvider, this, _resourceLocatorFn);
						break;
					case FileBasedDataSource fileDataSource:
						// The resource locator is evaluated once, when the source is assigned, not
						// when it opens.
						_dataImpl = new ParameterizedDataSource(fileDataSource, _parametersProvider, this, _resourceLocatorFn.Invoke());
						break;
					case DataView dataView:
						_dataImpl = new DataViewAdapter(dataView, this);
						break;
					case DataTable dataTable:
						_dataImpl = new DataTableAdapter(dataTable, this);
						break;
					case DataRowCollection dataRows:
						_dataImpl = new DataRowsAdapter(dataRows, this);
						break;
					case DataRow[] dataRows:
						_dataImpl = new DataRowsAdapter(dataRows, this);
						break;
					case System.Collections.IList lst:
						_dataImpl = new ListDataSourceAdapter(lst, this);
						break;
					default:
						_dataImpl = new EmptyDataSource(this);
						break;
				}

				if (_dataImpl != null)
				{
					_dataImpl.FetchData += OnFetchData;
				}
			}
		}

		private string _dataMember;

		public string DataMember
		{
			get => _dataMember;
			set
			{
				// Pushes the new table name into a DataSet adapter that is already assigned, and
				// stores it for DataSets assigned later. An open adapter is not re-opened by this
				// change.
				if (_dataImpl is DataSetAdapter dataSet)
				{
					dataSet.DataMember = value;
				}
				_dataMember = value;
			}
		}

		/// <summary>
		/// Reports no records when there is no adapter.
		/// </summary>
		internal bool NoRecordsAvail => _dataImpl?.NoRecordsAvail ?? true;

		private Func<bool, bool> _fetchData;
		public event Func<bool, bool> FetchData
		{
			add
			{
				// The handler list is swapped with a compare-and-exchange loop, so a concurrent
				// add or remove is never lost. If another thread changed _fetchData between the
				// read and the swap, the combine is retried against the newer value.
				Func<bool, bool> a = _fetchData;
				Func<bool, bool> b;
				do
				{
					b = a;
					Func<bool, bool> value2 = (Func<bool, bool>)Delegate.Combine(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref _fetchData, value2, b);
				}
				while (a != b);
			}
			remove
			{
				Func<bool, bool> a = _fetchData;
				Func<bool, bool> b;
				do
				{
					b = a;
					Func<bool, bool> value2 = (Func<bool, bool>)Delegate.Remove(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref _fetchData, value2, b);
				}
				while (a != b);
			}
		}

		private bool OnFetchData(bool eof)
		{
			// With several handlers, a multicast Func returns the last handler's result; with
			// none, eof passes through unchanged.
			return _fetchData?.Invoke(eof) ?? eof;
		}

		internal bool EOF => _dataImpl?.IsEof ?? false;

		#endregion Propeties

		#region Control


		// Internal methods

		public void Open(string login = null, string password = null)
		{
			if (_dataImpl != null)
			{
				// Opening is skipped when already open, and login and password only matter to the
				// database adapter.
				if (!_dataImpl.IsOpen)
				{
					_dataImpl.Open(login, password);
				}
			}
		}

		public void Close()
		{
			if (_dataImpl != null)
			{
				if (_dataImpl.IsOpen)
				{
					_dataImpl.Close();
				}
			}
		}

		internal int GetListOrdinal(string dottedColumn)
		{
			// Returns -1 when there are no records, and 0 when the current source is not a list.
			if (NoRecordsAvail)
				return -1;

			var list = _dataImpl as ListDataSourceAdapter;
			if (list == null) return 0;
			return list.GetListOrdinal(dottedColumn);
		}

		internal object GetListFieldValue(string dottedColumn, int recordIndex)
		{
			if (NoRecordsAvail)
				return null;

			var list = _dataImpl as ListDataSourceAdapter;
			return list?.GetFieldValue(dottedColumn, recordIndex);
		}

		private int RecordsCount => _dataImpl?.RecordsCount ?? -1;

		/// <summary>
		/// Reads the current row through DataSourceBase's clamping rule.
		/// </summary>
		internal object GetFieldValue(int nFieldIndex)
		{
			return _dataImpl?.GetFieldValue(nFieldIndex);
		}
		internal object GetFieldValue1(string FieldName)
		{
			// Looks the field up by name in strict mode.
			return GetFieldValue(FieldName, true);
		}

		internal object GetFieldValue(string FieldName, bool strict)
		{
			return _dataImpl?.GetFieldValue(FieldName, strict);
		}

		/// <summary>
		/// True only while an XML source is assigned.
		/// </summary>
		internal bool IsFreeForm => DataSource is XMLDataSource;

		internal bool GetNextRecord(string login = null, string password = null)
		{
			if (_dataImpl != null)
			{
				// Opens lazily, so a caller may start stepping without calling Open first.
				if (!_dataImpl.IsOpen)
				{
					Open(login, password);
				}
			}
			return _dataImpl?.GetNextRecord(login, password) ?? false;
		}

		/// <summary>
		/// Reading this property may open and then close the source without credentials.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public FieldCollection Fields => GetFields(null, null);

		private readonly object _lockObj = new object();


		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public FieldCollection GetFields(string login = null, string password = null)
		{
			if (_dataImpl == null)
			{
				return new FieldCollection(this);
			}

			// Optimization. Return an existing field list.
			if (_dataImpl.Fields != null && _dataImpl.IsOpen)
			{
				return _dataImpl.Fields;
			}


			// Opens just to collect the fields and closes again even when Open throws. The field
			// list survives Close because m_fields is kept. For a database source this runs the
			// command.
			lock (_lockObj)
			{
				if (!_dataImpl.IsOpen)
				{
					try
					{
						Open(login, password);
					}
					finally
					{
						Close();
					}
				}
			}
			return _dataImpl.Fields;
		}

		// IListDataSource datasource is applied.
		internal bool IsListDataSourceNull => _dataImpl is ListDataSourceAdapter && _dataImpl.DataSource == null;

		#endregion Control

		#region Secondary classes

		/// <summary>
		/// Reads a fixed set of rows. A DataRowCollection is copied into an array at construction,
		/// so rows added to or removed from the collection later are not seen, though the row
		/// objects themselves are shared.
		/// </summary>
		private sealed class DataRowsAdapter : DataSourceBase
		{
			private DataRow[] _dataRows;

			public DataRowsAdapter(DataRowCollection dataRows, ReportDataLayer caller)
				: base(dataRows, caller)
			{
				DataRow[] rows = new DataRow[dataRows.Count];
				dataRows.CopyTo(rows, 0);
				_dataRows = rows;
			}

			public DataRowsAdapter(DataRow[] dataRows, ReportDataLayer caller)
				: base(dataRows, caller)
			{
				_dataRows = dataRows;
			}

			protected override bool OnOpen(string login, string password)
			{
				// Columns come from the first row's table, so an empty array yields no fields at
				// all.
				if (_dataRows.Length > 0)
				{
					DataColumnCollection columns = _dataRows[0].Table.Columns;

					for (int nColumn = columns.Count, i = 0; i < nColumn; i++)
					{
						string strField = columns[i].ColumnName;
						var nIdx = m_fields.IndexOf(strField);
						if (nIdx == -1)
						{
							nIdx = m_fields.Add(strField, true);
						}

						var fld = m_fields[nIdx];
						fld.type = Field.Type.Default;
						fld.ordinal = i;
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
				{
					_dataRows = null;
				}
			}

			public override int RecordsCount => _dataRows.Length;

			public override object GetFieldValue(int nRecordIndex, int nFieldIndex)
			{
				return _dataRows[nRecordIndex][nFieldIndex];
			}

			// Get next record from datasource
			public override bool GetNextRecord(string login = null, string password = null)
			{
				bool eof;
				// Same cursor rule as DataTableAdapter, counted against the array length.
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
		#endregion Class
	}
}
