/*
 * Turns a command against a bound DataSet, a bound DataView or a located data source into a
 * TextDataSetReader. The constructor copies the connection's bound objects, and a bound view makes
 * the command cacheable, so every execution reads that view as it is. Otherwise
 * ExecuteDbDataReader parses CommandText into a table name plus optional sort and filter, picks a
 * table, applies both to a new DataView and reads it. With no bound DataSet, the data comes from
 * the LocateDataSource callback instead.
 */
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// DataSet に対して実行するコマンドを表します。
	/// </summary>
	internal sealed class TextDataSetCommand : TextDbCommand, GrapeCity.BI.Data.DataProviders.IExDbCommand
	{

		private Boolean disposed;
		private String commandText = "";
		private DataSet dataSet;
		private DataView dataView;
		private Boolean cacheable;
		private String tableName = "";
		private String sortExpression = "";
		private String filterExpression = "";

		/// <summary>
		///  TextDataSetCommandクラスの新しいインスタンスを初期化します。 
		/// </summary>
		/// <exception cref="ArgumentNullException">接続が null の場合</exception>
		public TextDataSetCommand(TextDataSetConnection connection)
		{
			if(connection == null)
				throw new ArgumentNullException("connection");
			this.dataSet = connection.BoundDataSet;
			this.dataView = connection.BoundDataView;
			if(this.dataView != null)
			{
				this.cacheable = true;
			}
		}

		/// <summary>
		/// commandTextの設定
		/// </summary>
		public override String CommandText
		{
			get { return this.commandText; }
			set
			{
				// Null is stored as an empty string, so Parse always receives a string.
				if(value == null)
					value = "";
				this.commandText = value;
			}
		}

		/// <summary>
		/// Command text has the form Table@options], with options separated by ';'. For example,
		/// "Orders@sort=Date DESC;filter=Qty &gt; 5]" gives table Orders, sort "Date DESC" and
		/// filter "Qty &gt; 5". Text without '@' is taken whole as the table name.
		/// </summary>
		private void Parse(String commandText)
		{
			if(commandText.IndexOf("@") == -1)
			{
				tableName = commandText;
			}
			Int32 start = commandText.IndexOf("@");
			// end is the first ']' anywhere in the text. A missing ']' gives -1, which is below
			// start and throws, as does a ']' placed before the '@'.
			Int32 end = commandText.IndexOf("]");

			if(start == -1)
			{
				tableName = commandText;
				return;
			}
			if(end < start)
			{
				throw new InvalidOperationException("The specified command text " + commandText + " is invalid.");
			}

			tableName = commandText.Substring(0, start);

			// Only the text between '@' and the first ']' is read; anything after the ']' is
			// ignored.
			String option = commandText.Substring(start + 1, end - (start + 1));
			var nameParts = option.Split(new Char[] { ';' });
			if(nameParts.Length == 0)
			{
				if(option.ToLower(CultureInfo.InvariantCulture).IndexOf("sort=") > -1)
				{
					SaveSort(option);
				}
				else if(option.ToLower(CultureInfo.InvariantCulture).IndexOf("filter=") > -1)
				{
					SaveFilter(option);
				}
				return;
			}
			ParseOptions(nameParts);
		}
		/// <summary>
		/// For example, Sort="Name DESC" stores Name DESC.
		/// </summary>
		private void SaveSort(String s)
		{
			// Everything up to and including the first "sort=" (any case) is removed. Quotes are
			// also stripped.
			this.sortExpression = s.Substring(s.IndexOf("sort=", StringComparison.OrdinalIgnoreCase) + 5).Replace("\"", "");
		}

		private void SaveFilter(String f)
		{
			// Likewise, everything up to and including the first "filter=" (any case) is removed.
			// Quotes are stripped.
			this.filterExpression = f.Substring(f.IndexOf("filter=", StringComparison.OrdinalIgnoreCase) + 7).Replace("\"", "");
		}

		private void ParseOptions(String[] array)
		{
			for(Int32 i = 0; i < array.Length; i++)
			{
				var t = array[i];
				// Each option is tested for sort first, so an option containing both sort= and
				// filter= counts as sort. A later option of the same kind overwrites an earlier
				// one.
				if(t.ToLower(CultureInfo.InvariantCulture).IndexOf("sort=") > -1)
				{
					SaveSort(t);
				}
				else if(t.ToLower(CultureInfo.InvariantCulture).IndexOf("filter=") > -1)
				{
					SaveFilter(t);
				}
			}
		}
		private void SetInfo(DataTable dataTable)
		{
			// A new view is used for each run, so the sort and filter set here do not stay on the
			// table's shared DefaultView after this command.
			this.dataView = new DataView(dataTable);
			SetInfo(this.dataView);
		}

		/// <summary>
		/// Empty expressions leave the view's existing sort and filter untouched. For a view
		/// returned by LocateDataSource, the settings are applied to that same view object.
		/// </summary>
		private void SetInfo(DataView dataView)
		{
			if(sortExpression.Length > 0)
				dataView.Sort = sortExpression;
			if(filterExpression.Length > 0)
				dataView.RowFilter = filterExpression;

		}

		/// <summary>
		/// コマンドを実行してデータリーダを返します。
		/// </summary>
		/// <exception cref="InvalidOperationException">破棄済みの場合</exception>
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			if(disposed)
				throw new InvalidOperationException(ResourceLookup.LookupString(17129));

			// Parsing runs only while tableName is empty, so once a table name has been parsed, a
			// changed CommandText no longer changes the table, sort or filter.
			if(!this.cacheable)
			{
				if(string.IsNullOrEmpty(tableName))
					Parse(commandText);
				if(IsDataSourceLocator)
				{
					if(LocateDataSource == null)
					{
						throw DataSetProviderException.NoLocateDataSourceError;
					}
					// The located object is tried as a DataTable, then as a DataView, then as a
					// DataSet with exactly one table. Anything else, null included, raises
					// NoDataError.
					Object ret = LocateDataSource();
					System.Data.DataTable dt = ret as System.Data.DataTable;
					if(dt != null)
					{
						SetInfo(dt);
						return new TextDataSetReader(this.dataView);
					}
					System.Data.DataView dv = ret as System.Data.DataView;
					if(dv != null)
					{
						SetInfo(dv);
						return new TextDataSetReader(dv);
					}
					System.Data.DataSet ds = ret as System.Data.DataSet;
					if(ds != null)
					{
						if(ds.Tables.Count == 1)
						{
							System.Data.DataTable table = ds.Tables[0];
							SetInfo(table);
							return new TextDataSetReader(this.dataView);
						}
					}
					throw DataSetProviderException.NoDataError;
				}
				else
				{
					// With a bound DataSet, several tables need a table name, and a single table
					// is used whatever the name. An unknown name gives a reader over an empty
					// table, and so does a DataSet with no tables and an empty name.
					if(this.dataSet.Tables.Count > 1 && this.tableName.Length == 0)
					{
						throw DataSetProviderException.MainTableNotSpecifiedError;
					}
					else if(this.dataSet.Tables.Count == 1)
					{
						SetInfo(dataSet.Tables[0]);
						return new TextDataSetReader(this.dataView);
					}
					else
					{
						if(!dataSet.Tables.Contains(tableName))
						{
							return new TextDataSetReader(new DataView(new DataTable()));
						}
						SetInfo(dataSet.Tables[this.tableName]);
						return new TextDataSetReader(this.dataView);
					}
				}
			}
			else
			{
				// Cacheable path: the bound view is read without applying any parsed sort or
				// filter.
				return new TextDataSetReader(this.dataView);
			}
		}

		/// <summary>IExDbCommandのIF定義 </summary>
		public String GetCommandText()
		{
			return this.commandText;
		}

		/// <summary>
		/// Disposal marks the command so later executions throw, and it drops the DataSet
		/// reference.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				disposed = true;
				dataSet = null;
			}
		}

		/// <summary>
		/// No bound DataSet means the data must come from LocateDataSource; this also holds after
		/// disposal.
		/// </summary>
		private bool IsDataSourceLocator
		{
			get { return dataSet == null; }
		}

		private System.Func<object> locateDataSource;
		/// <summary>
		/// データソースを特定するためのコールバック
		/// </summary>
		public System.Func<object> LocateDataSource
		{
			get { return locateDataSource; }
			set { locateDataSource = value; }
		}
		/// <summary>キャッシングタイプ</summary>
		/// <remarks>IExDbCommandのIF定義 </remarks>
		public Boolean CanBeCached => !IsDataSourceLocator;
	}
}
