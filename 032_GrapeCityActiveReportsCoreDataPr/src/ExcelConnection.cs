/*
 * Loads a workbook and answers name lookups over it. Open reads the connection string's
 * DataSource, first offering it to ResourceLocator for a stream and otherwise opening it as a file
 * path. GetSchema lists the readable sources, and the three explicit IExcelWorkbookSource methods
 * resolve one sheet, named range or table for ExcelCommand. The workbook object is the shared
 * state. Open must run before GetSchema or any lookup; otherwise they throw ConnectionClosed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal;
using GrapeCity.Documents.Excel;
using IRange = GrapeCity.Documents.Excel.IRange;
using IWorksheet = GrapeCity.Documents.Excel.IWorksheet;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	/// <summary>
	/// 	Represents a connection to a Excel book.
	/// </summary>
	public sealed class ExcelConnection : DbConnection, IExcelWorkbookSource
	{
		//fields ----------------
		private const string SchemaTableName = "DataSources";

		/// <summary>
		/// Holds DataSource and LicenseKey. Re-parsed whenever ConnectionString is assigned.
		/// </summary>
		private ExcelConnectionStringBuilder _connectionStringBuilder;
		private ConnectionState _state;
		/// <summary>
		/// Null until Open; GetSchema and the lookups test this rather than State.
		/// </summary>
		private Workbook _book;

		//constructor -----------
		public ExcelConnection()
		{
			// The provider factory's builder method returns an ExcelConnectionStringBuilder, so
			// the cast gives a usable builder.
			_connectionStringBuilder = DbProviderFactory.CreateConnectionStringBuilder() as ExcelConnectionStringBuilder;
		}

		//properties ------------
		/// <summary>
		///		Locates Excel data sources by name, e.g. file path.
		/// </summary>
		public Func<string, Stream> ResourceLocator { get; set; }

		/// <inheritdoc />
		protected override DbProviderFactory DbProviderFactory
		{
			get { return ExcelDataProviderFactory.Instance; }
		}

		/// <inheritdoc />
		ExcelConnectionStringBuilder IExcelWorkbookSource.ConnectionStringBuilder
		{
			get { return _connectionStringBuilder; }
		}

		/// <inheritdoc />
		public override string ConnectionString
		{
			get { return _connectionStringBuilder.ConnectionString; }
			// The builder clears its earlier keys before parsing and throws on unknown keys, so
			// each assignment replaces the whole setting.
			set { _connectionStringBuilder.Parse(value); }
		}

		/// <inheritdoc />
		public override ConnectionState State
		{
			get { return _state; }
		}

		/// <inheritdoc />
		public override string DataSource
		{
			// Surrounding double quotes are removed, so a value of "book.xlsx" in quotes becomes
			// book.xlsx.
			get { return _connectionStringBuilder?.DataSource?.Trim('"'); }
		}

		/// <inheritdoc />
		public override string Database
		{
			get { return string.Empty; }
		}

		/// <inheritdoc />
		public override string ServerVersion
		{
			get { throw new NotSupportedException(); }
		}

		//methods -------------
		/// <inheritdoc />
		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override void Close()
		{
			_state = ConnectionState.Closed;
			this.Dispose();
		}

		/// <inheritdoc />
		public override void Open()
		{
			// Only the whole string is checked here; a string holding just a Key still gets past
			// this point.
			if (string.IsNullOrWhiteSpace(ConnectionString))
			{
				throw ExcelDataProviderException.ConnectionStringIsEmpty;
			}
			string licenseKey = _connectionStringBuilder?.LicenseKey;
			// Each Open builds a new Workbook with the license key, replacing any earlier one.
			_book = new Workbook(licenseKey);
			if (ResourceLocator != null)
			{
				// The locator gets first chance. A stream it returns wins even when DataSource is
				// also a valid file path.
				if (OpenFromResourceLocator(ResourceLocator))
				{
					_state = ConnectionState.Open;
					return;
				}
				else if (string.IsNullOrEmpty(DataSource))
				{
					// The locator found nothing and there is no path to fall back to.
					throw ExcelDataProviderException.LocateDataSourceReturnsNoData;
				}
			}
			// Reached with no locator, or when the locator returned null but DataSource is set.
			OpenFromFile();
		}

		private void OpenFromFile()
		{
			if (string.IsNullOrEmpty(DataSource))
			{
				throw ExcelDataProviderException.NoDataSource;
			}
			try
			{
				_book.Open(DataSource);
				// State becomes Open only after the library has loaded the file.
				_state = ConnectionState.Open;
			}
			catch (Exception e)
			{
				// Any failure from the library is wrapped together with the path that was tried.
				throw ExcelDataProviderException.BookOpeningFailed(DataSource, e);
			}
		}

		private bool OpenFromResourceLocator(Func<string, Stream> resourceLocator)
		{
			// DataSource is passed as a name, which may be empty or null; the locator decides what
			// it means.
			var stream = resourceLocator(DataSource);
			if (stream == null)
			{
				// A null stream means "not found here", which lets Open fall back to the file
				// path.
				return false;
			}
			try
			{
				_book.Open(stream);
			}
			catch (Exception e)
			{
				throw ExcelDataProviderException.BookOpeningFailed(DataSource, e);
			}
			// State is left to Open, which sets it on a true result.
			return true;
		}

		/// <summary>
		/// 	Gets schema of data sources.
		/// </summary>
		/// <returns>
		/// 	The schema table.
		/// </returns>
		/// <remarks>
		/// 	Columns of the table are as follows: Name, Type.
		/// 	Possible types: Sheet, NamedRange, Table.
		/// </remarks>
		public override DataTable GetSchema()
		{
			if (_book == null)
			{
				throw ExcelDataProviderException.ConnectionClosed;
			}
			var table = new DataTable(SchemaTableName);
			table.Columns.Add("Name");
			table.Columns.Add("Type");
			// Collects every name met while walking the sheets, so a workbook-level name is not
			// listed twice. The default string comparer is case-sensitive, so "Data" and "data"
			// are both kept.
			var usedNames = new System.Collections.Generic.HashSet<string>();
			foreach (GrapeCity.Documents.Excel.IWorksheet ws in _book.Worksheets)
			{
				table.Rows.Add(ws.Name, SourceType.Sheet);
				usedNames.Add(ws.Name);
				for (int i = 0; i < ws.Names.Count; i++)
				{
					var nameStr = ws.Names[i].Name;
					// A sheet-scoped name is listed only when it resolves to a range, but it is
					// still recorded, which also hides a workbook-level name of the same spelling.
					if (ws.Range[nameStr] != null)
					{
						table.Rows.Add(nameStr, SourceType.NamedRange);
					}
					usedNames.Add(nameStr);
				}
				foreach (ITable t in ws.Tables)
				{
					table.Rows.Add(t.Name, SourceType.Table);
					usedNames.Add(t.Name);
				}
			}
			// Workbook-level names come after all sheets, so they are appended at the end of the
			// table.
			for (int i = 0; i < _book.Names.Count; i++)
			{
                IName bookNamedRange = _book.Names[i];
                string nameStr = bookNamedRange.Name;
                // A name whose reference is exactly "=#REF!" points at deleted cells and is left
                // out.
                if (!usedNames.Contains(nameStr) && !bookNamedRange.RefersTo.Equals("=#REF!"))
                {
                    usedNames.Add(nameStr);
                    table.Rows.Add(nameStr, SourceType.NamedRange);
                }
			}
			return table;
		}

		/// <inheritdoc />
		protected override DbCommand CreateDbCommand()
		{
			// The command is bound to this connection, which is the lookup source
			// ExecuteDbDataReader requires.
			return new ExcelCommand { Connection = this };
		}

		/// <inheritdoc />
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			// transaction is not supported
			throw new NotSupportedException();
		}

		IWorksheet IExcelWorkbookSource.GetSheetByName(string name)
		{
			if (_book == null) throw ExcelDataProviderException.ConnectionClosed;
			foreach (GrapeCity.Documents.Excel.IWorksheet ws in _book.Worksheets)
			{
				// Matches with invariant-culture case-insensitive comparison; the first sheet in
				// workbook order wins.
				if (ws.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					return ws;
				}
			}
			return null;
		}

		IRange IExcelWorkbookSource.GetRangeByName(string rangeName)
		{
			if (_book == null)
			{
				throw ExcelDataProviderException.ConnectionClosed;
			}
			foreach (GrapeCity.Documents.Excel.IWorksheet ws in _book.Worksheets)
			{
				// Sheet-scoped names are searched before workbook-level ones, so a sheet's local
				// name shadows a workbook name spelled the same.
				for (int i = 0; i < ws.Names.Count; i++)
				{
					var nameStr = ws.Names[i].Name;
					if (string.Equals(rangeName, nameStr, StringComparison.OrdinalIgnoreCase))
					{
						var range = ws.Range[nameStr];
						if (range != null)
						{
							return range;
						}
					}
				}
			}
			for (int i = 0; i < _book.Names.Count; i++)
			{
                IName bookNamedRange = _book.Names[i];
                string nameStr = bookNamedRange.Name;
                if (string.Equals(rangeName, nameStr, StringComparison.OrdinalIgnoreCase) && !bookNamedRange.RefersTo.Equals("=#REF!"))
                {
                    var refersTo = bookNamedRange.RefersTo;
                    // The sheet name is taken from between the leading "=" and the last "!". For
                    // example, "='My Sheet'!$A$1:$B$3" gives My Sheet. A reference with no "!"
                    // gives no sheet name.
                    var bangIndex = refersTo.LastIndexOf("!");
                    var worksheetName = bangIndex > 0 ? refersTo.Substring(1, bangIndex - 1).Trim('\'') : null;
                    if (!string.IsNullOrEmpty(worksheetName))
                    {
                        // A sheet name that no longer exists gives null through the conditional
                        // access, and the search moves on to later names.
                        var range = _book.Worksheets[worksheetName]?.Range[nameStr];
                        if (range != null)
                        {
                            return range;
                        }
                    }
                }
			}
			return null;
		}

		IRange IExcelWorkbookSource.GetTableRangeByName(string name)
		{
			if (_book == null)
			{
				throw ExcelDataProviderException.ConnectionClosed;
			}
			foreach (GrapeCity.Documents.Excel.IWorksheet ws in _book.Worksheets)
			{
				foreach (ITable t in ws.Tables)
				{
					// Uses an exact, case-sensitive match; the first table in sheet order wins.
					if (name.Equals(t.Name))
					{
						return t.Range;
					}
				}
			}
			return null;
		}
	}
}
