/*
 * Turns command text into a reader over a DataView taken from the connection's DataView, from its
 * DataSet, or from data returned by its LocateDataSource callback. Text of the form
 * Table[sort=...;filter=...] is split into a table name, a sort and a filter. The chosen view gets
 * that sort and filter before a DataSetDataReader wraps it. ExecuteDbDataReader tries the sources
 * in order: a connection DataView is read unchanged, a null DataSet means the callback is asked,
 * and otherwise a table is picked from the DataSet.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Diagnostics;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.ActiveReports.Core.DataProviders;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using GrapeCity.BI.Data.DataProviders.DataSet;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal sealed class DataSetCommand : TextDbCommand, IExDbCommand
	{
		// Fields
		private string commandText = "";
		private bool disposed;
        private DataSet dataSet;
		private DataView dataView;
		private string filter = "";
		private bool fromDataView;
		private string tableName = "";
		private string sort = "";

		// Methods
		public DataSetCommand(DataSetConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			// Both are captured once here, so later assignments on the connection do not reach
			// this command.
			dataSet = connection.DataSet;
			dataView = connection.DataView;
			if (dataView != null)
			{
				fromDataView = true;
			}
		}

		// Properties
		public override string CommandText
		{
			get
			{
				return commandText;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				commandText = value;
			}
		}

		// Methods
		private void CommandFullParser(string text)
		{
			if (text.IndexOf("[") == -1)
			{
				tableName = text;
			}
			int startIndex = text.IndexOf("[");
			int index = text.IndexOf("]");
			if (startIndex == -1)
			{
				tableName = text;
				return;
			}
			// A missing ']' gives index -1, which is below any found '[', so 'Orders[sort=Id'
			// throws as well.
			if (index < startIndex)
			{
				throw new InvalidOperationException("Invalid connection string '" + text + "'");
			}
			// Example: 'Orders[sort=Date DESC;filter=Qty > 5]' gives table 'Orders', and after the
			// split on ';' it gives sort 'Date DESC' and filter 'Qty > 5'. Text after ']' is
			// ignored.
			tableName = text.Substring(0, startIndex);
			string str = text.Substring(startIndex + 1, (index - (startIndex + 1)));
			string[] strArray = str.Split(';');
			if (strArray.Length == 0)
			{
				if (str.ToLower(CultureInfo.InvariantCulture).IndexOf("sort") > -1)
				{
					sort = ParseSort(str);
				}
				else if (str.ToLower(CultureInfo.InvariantCulture).IndexOf("filter") > -1)
				{
					filter = ParseFilter(str);
				}
			}
			else
			{
				Parserloop(strArray);
			}
		}

		private string ParseSort(string value)
		{
			// After leading spaces are trimmed, a five-character prefix such as "sort=" is dropped,
			// which assumes the option starts the segment. Quotes are removed so the value can go
			// straight to DataView.Sort.
			value = value.TrimStart();
			value = value.Substring(Math.Min(5, value.Length)).Replace("\"", "");
			return value;
		}

		private string ParseFilter(string value)
		{
			// After leading spaces are trimmed, a seven-character prefix such as "filter=" is dropped.
			// Note that Parserloop tests "sort" first, so a filter whose text contains "sort" is
			// treated as a sort.
			value = value.TrimStart();
			value = value.Substring(Math.Min(7, value.Length)).Replace("\"", "");
			return value;
		}

		private void Parserloop(string[] Parameters)
		{
			for (int i = 0; i < Parameters.Length; i++)
			{
				string str = Parameters[i];
				if (str.ToLower(CultureInfo.InvariantCulture).IndexOf("sort") > -1)
				{
					sort = ParseSort(str);
				}
				else if (str.ToLower(CultureInfo.InvariantCulture).IndexOf("filter") > -1)
				{
					filter = ParseFilter(str);
				}
			}
		}

		private void SetDataViewFromDataTable(DataTable dataTable)
		{
			// This is the table's shared DefaultView, so the sort and filter set on it are seen by
			// every other user of that view. Both are replaced here, so empty values clear them.
			this.dataView = dataTable.DefaultView;
			this.dataView.Sort = sort;
			this.dataView.RowFilter = filter;
		}

		private void SetDataViewFilterAndSort(DataView dataView)
		{
			// Only non-empty values are applied, so a view from the callback keeps its own sort or
			// filter when the command sets none.
			if (sort.Length > 0)
			{
				dataView.Sort = sort;
			}
			if (filter.Length > 0)
			{
				dataView.RowFilter = filter;
			}
		}

		/// <exception cref="T:System.InvalidOperationException">The command was disposed.</exception>
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			if (disposed)
			{
				throw new InvalidOperationException("The command was disposed.");
			}
			if (this.fromDataView)
			{
				return new DataSetDataReader(this.dataView);
			}
			// Parsing runs only while no table name is known. Once one is found, the stored table,
			// sort and filter are reused on later executions.
			if (String.IsNullOrEmpty(this.tableName))
			{
				CommandFullParser(this.commandText);
			}

			if (HasLocateDataSourceEvent)
			{
				if (LocateDataSource == null)
				{
					throw DataSetProviderException.NoDataNoLocateDataSource;
				}
				// A null result, from a handler that set no data, matches none of the cases below
				// and ends in NoData.
				object o = LocateDataSource();
				if (o is System.Data.DataTable)
				{
					this.SetDataViewFromDataTable((DataTable)o);
					return new DataSetDataReader(this.dataView);
				}
				if (o is System.Data.DataView)
				{
					DataView view = (DataView)o;
					this.SetDataViewFilterAndSort(view);
					return new DataSetDataReader(view);
				}
				if (o is DataSet)
				{
					// Only a one-table DataSet is accepted here, and the parsed table name is not
					// consulted in this branch.
					if (((DataSet)o).Tables.Count == 1)
					{
						this.SetDataViewFromDataTable(((DataSet)o).Tables[0]);
						return new DataSetDataReader(this.dataView);
					}
				}
				throw DataSetProviderException.NoData;
			}
			// Several tables need a table name, but a single table is read whatever name is given.
			// For example, 'Customers' on a DataSet holding only 'Orders' reads 'Orders'.
			if ((this.dataSet.Tables.Count > 1) && (this.tableName.Length == 0))
			{
				throw DataSetProviderException.NotSpecifiedMainTable;
			}
			if (this.dataSet.Tables.Count == 1)
			{
				this.SetDataViewFromDataTable(this.dataSet.Tables[0]);
				return new DataSetDataReader(this.dataView);
			}
			// An unknown name, or an empty DataSet, yields an empty reader and a trace warning
			// instead of an exception.
			if (!this.dataSet.Tables.Contains(this.tableName))
			{
				Trace.TraceWarning("Table '" + this.tableName + "' was not found in the dataset.");
				return new DataSetDataReader(new DataView(new DataTable()));
			}
			this.SetDataViewFromDataTable(this.dataSet.Tables[this.tableName]);
			return new DataSetDataReader(this.dataView);
		}

		public string GenerateRewrittenCommandText()
		{
			return this.commandText;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The flag makes later executions throw. The DataSet reference is only cleared
				// here; the connection's Dispose is what disposes it.
				this.disposed = true;
				this.dataSet = null;
			}
		}

		private bool HasLocateDataSourceEvent => this.dataSet == null;

		private Func<object> LocateDataSource
		{
			get
			{
				Action<LocateDataSourceArgs> callback = ((DataSetConnection)this.Connection).LocateDataSource;
				if (callback == null)
				{
					return null;
				}
				return delegate
				{
					// The handler sees the current command text and parameters.
					LocateDataSourceArgs e = new LocateDataSourceArgs(this.CommandText, this.Parameters);
					callback(e);

					if (!e.HasTheDataBeenSet)
					{
						return null;
					}
					return e.Data;
				};
			}
		}

		public bool CanBeCached => !HasLocateDataSourceEvent;
    }
}
