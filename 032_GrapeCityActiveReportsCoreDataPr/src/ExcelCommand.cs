/*
 * Runs read-only queries against a loaded workbook. CommandText is stored as parsed
 * ExcelQueryOptions. Executing a reader resolves the named sheet, named range or table through the
 * connection's IExcelWorkbookSource lookups, then wraps a SheetRowEnumerator in an
 * ExcelDataReader. Only reader execution produces data: non-query and scalar execution, Prepare,
 * parameter creation, transactions and UpdatedRowSource all throw NotSupportedException, Cancel
 * does nothing, and the parameter collection is always empty. Connection must be set and opened
 * before execution, because the lookups throw when no workbook is loaded.
 */
using System;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	/// <summary>
	/// 	Represents an ExcelCommand to be executed against an <see cref="ExcelConnection"/>.
	/// </summary>
	public sealed class ExcelCommand : DbCommand
	{
		#region Fields (1) 

		/// <summary>
		/// Holds the parsed query. Assigning CommandText parses into it, and reading CommandText
		/// returns its ToString, so the text read back is produced by the options rather than kept
		/// verbatim.
		/// </summary>
		private readonly ExcelQueryOptions _excelQueryString = new ExcelQueryOptions();

		#endregion Fields 

		#region Properties (8) 

		/// <inheritdoc />
		public override string CommandText
		{
			get { return _excelQueryString.ToString(); }
			set { _excelQueryString.Parse(value); }
		}
		/// <inheritdoc />
		public override int CommandTimeout { get; set; }

		/// <inheritdoc />
		public override CommandType CommandType { get; set; }

		/// <inheritdoc />
		public override bool DesignTimeVisible { get; set; }

		/// <inheritdoc />
		protected override DbConnection DbConnection { get; set; }

		/// <inheritdoc />
		protected override DbParameterCollection DbParameterCollection
		{
			// Each access builds a fresh collection that reports zero items and rejects additions.
			get { return new ExcelDbParameterCollection(); }
		}

		/// <inheritdoc />
		protected override DbTransaction DbTransaction
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		/// <inheritdoc />
		public override UpdateRowSource UpdatedRowSource
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		#endregion Properties 

		#region Methods (7) 

		/// <inheritdoc />
		public override void Cancel()
		{
			// command cannot be canceled
		}

		/// <inheritdoc />
		public override int ExecuteNonQuery()
		{
			// data update from excel not supported
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override object ExecuteScalar()
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			// The as-cast turns both a null Connection and a connection type without the workbook
			// lookups into null, so both end in the exception below.
			var excelConnection = Connection as IExcelWorkbookSource;
			if (excelConnection == null)
			{
				throw new InvalidCastException("Connection does not implement the IExcelConnection interface.");
			}
			
			// The check runs on the text produced from the stored options, so an assignment that
			// parsed to nothing also fails here.
			if (string.IsNullOrEmpty(CommandText))
			{
				throw ExcelDataProviderException.CommandTextIsEmpty;
			}
			// parse 
			var query = ExcelQueryOptions.FromString(CommandText);
			// The query is rebuilt from that text into a fresh options object, which is
			// independent of the stored field.
			return CreateExcelDataReader(query, excelConnection);
		}

		/// <inheritdoc />
		public override void Prepare()
		{
			// not implemented
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		protected override DbParameter CreateDbParameter()
		{
			// not implemented
			throw new NotSupportedException();
		}

		private DbDataReader CreateExcelDataReader(ExcelQueryOptions query, IExcelWorkbookSource connection)
		{
			SheetRowEnumerator rowIterator;
			// Each source type uses its own connection lookup. Each lookup returns null when the
			// name is absent, which becomes a SourceNotFound error carrying the name. The sheet
			// and named-range lookups ignore case, but the table lookup needs an exact match.
			switch (query.SourceType)
			{
				case SourceType.Sheet:
					var ws = connection.GetSheetByName(query.Source);
					if (ws == null)
					{
						throw ExcelDataProviderException.SourceNotFound(query.Source);
					}
					// A sheet is read through its used range. Header, empty-row, hidden-row and
					// hidden-column options pass straight through to the enumerator in all three
					// cases.
					rowIterator = new SheetRowEnumerator(ws, query.FirstRowIsHeader, query.SkipEmptyRows, query.SkipHiddenRows, query.SkipHiddenColumns);
					break;
				case SourceType.NamedRange:
					var namedRange = connection.GetRangeByName(query.Source);
					if (namedRange == null)
					{
						throw ExcelDataProviderException.SourceNotFound(query.Source);
					}
					rowIterator = new SheetRowEnumerator(namedRange, query.FirstRowIsHeader, query.SkipEmptyRows, query.SkipHiddenRows, query.SkipHiddenColumns);
					break;
				case SourceType.Table:
					var table = connection.GetTableRangeByName(query.Source);
					if (table == null)
					{
						throw ExcelDataProviderException.SourceNotFound(query.Source);
					}
					rowIterator = new SheetRowEnumerator(table, query.FirstRowIsHeader, query.SkipEmptyRows, query.SkipHiddenRows, query.SkipHiddenColumns);
					break;
				default:
					// Any SourceType value other than the three handled here cannot be read.
					throw new NotSupportedException();
			}
			// The reader's constructor pulls the first row at once, so row skipping and schema
			// building have already run when this returns.
			return new ExcelDataReader(rowIterator);
		}

		#endregion Methods 

		#region Nested Classes (1) 

		/// <summary>
		/// Stands in for parameters: it reports zero items, lookups report absence (-1 or false),
		/// enumeration yields nothing, Clear and CopyTo do nothing, and every adding, removing or
		/// indexing member throws.
		/// </summary>
		private sealed class ExcelDbParameterCollection : DbParameterCollection
		{
			#region Properties (4) 

			/// <inheritdoc />
			public override int Count
			{
				get { return 0; }
			}

			/// <inheritdoc />
			public override bool IsFixedSize
			{
				get { return true; }
			}

			/// <inheritdoc />
			public override bool IsReadOnly
			{
				get { return true; }
			}

			/// <inheritdoc />
			public override object SyncRoot
			{
				// Returns the collection itself, since it has no state worth locking separately.
				get { return this; }
			}

			#endregion Properties 

			#region Methods (17) 

			/// <inheritdoc />
			public override int Add(object value)
			{
				// not implemented
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			public override void AddRange(Array values)
			{
				// not implemented
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			public override void Clear()
			{
				// do not change parameters
			}

			/// <inheritdoc />
			public override bool Contains(object value)
			{
				// parameters are not supported
				return false;
			}

			/// <inheritdoc />
			public override bool Contains(string value)
			{
				// parameters are not supported
				return false;
			}

			/// <inheritdoc />
			public override void CopyTo(Array array, int index)
			{
				// not implemented
			}

			/// <inheritdoc />
			public override System.Collections.IEnumerator GetEnumerator()
			{
				// parameters are not supported
				return new object[0].GetEnumerator();
			}

			/// <inheritdoc />
			protected override DbParameter GetParameter(int index)
			{
				// parameters are not supported
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			protected override DbParameter GetParameter(string parameterName)
			{
				// parameters are not supported
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			public override int IndexOf(object value)
			{
				// parameters are not supported
				return -1;
			}

			/// <inheritdoc />
			public override int IndexOf(string parameterName)
			{
				// parameters are not supported
				return -1;
			}

			/// <inheritdoc />
			public override void Insert(int index, object value)
			{
				// not implemented
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			public override void Remove(object value)
			{
				// not implemented
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			public override void RemoveAt(int index)
			{
				// not implemented
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			public override void RemoveAt(string parameterName)
			{
				// not implemented
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			protected override void SetParameter(int index, DbParameter value)
			{
				// not implemented
				throw new NotSupportedException();
			}

			/// <inheritdoc />
			protected override void SetParameter(string parameterName, DbParameter value)
			{
				// not implemented
				throw new NotSupportedException();
			}

			#endregion Methods 
		}

		#endregion Nested Classes 
	}
}
