/*
 * Backs the CSV data source editor: it reads the CSV file named by the connection string, derives
 * a column list from it and shows up to 20 rows as a preview table, marking cells that fail type
 * conversion. The BindingList of column view models is the edited model, and its ListChanged
 * handler copies each add, delete and reset into the connection string's column list before
 * rebuilding the preview, so code throughout indexes both lists by the same position. The preview
 * is read with every column temporarily typed as string, and each value is then converted to the
 * column's real type to find invalid cells, which are recorded per row. A failed read sets an
 * error flag, after which previews come back empty until a later column read succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CsvDataSourceViewModel : GrapeCity.ActiveReports.Design.Win.Internal.DataSetItemBase
	{
		/// <summary>
		/// Smallest column width; fixed-width columns that have no width or a zero width are given
		/// 1.
		/// </summary>
		public const int MinColumnWidth = 1;

		private GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString _csvConnectionString;

		private GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core.ICsvCore _csvCoreImplementation;

		private GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core.CsvDataType _dataType;

		private AlertManager _alertManager;

		private DataTable _table;

		private BindingList<GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel> _columns;

		/// <summary>
		/// Maps a preview row index to the column indexes whose value failed conversion in that
		/// row; CreateDataTable clears and refills it on each rebuild.
		/// </summary>
		private Dictionary<int, HashSet<int>> _invalidIndexes;

		/// <summary>
		/// Set to false when reading the file throws; CreateDataTable then returns an empty table,
		/// and only a successful GetColumns sets it back to true.
		/// </summary>
		private bool _hasNoError;

        /// <summary>
        /// Subscribes to column changes before InitializeDataSet runs, so the columns it adds are
        /// copied into the connection string by OnColumnsListChanged.
        /// </summary>
        public CsvDataSourceViewModel(IServiceProvider serviceProvider, CsvConnectionString connectionStirng, CsvDataType dataType, AlertManager alertManager, IDataSetValidator sourceSetupBase) : base(sourceSetupBase)
		{
			_columns = new BindingList<GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel>();
			_invalidIndexes = new Dictionary<int, HashSet<int>>();
			_alertManager = alertManager ?? throw new ArgumentNullException("alertManager");
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
			_csvConnectionString = connectionStirng ?? throw new ArgumentNullException("connectionStirng");
			_csvCoreImplementation = new CsvCoreImplementation(serviceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator);
			_dataType = dataType;
			_hasNoError = true;

			SubscribeOnModelChanges();
			InitializeDataSet();
		}

		/// <summary>
		/// Unions the column indexes recorded for all preview rows and maps them to
		/// connection-string column names, stopping early once every column is covered; e.g.
		/// entries {0: {1}, 3: {1, 2}} give the names of columns 1 and 2. Returns an empty set when
		/// nothing is recorded or there are no columns.
		/// </summary>
		public IEnumerable<string> GetInvalidColumnNames()
		{
			if (_invalidIndexes == null || _invalidIndexes.Count <= 0 || _csvConnectionString == null || _csvConnectionString.Columns.Count <= 0)
			{
				return new HashSet<string>();
			}
			
			HashSet<int> hashSet = new HashSet<int>();
			foreach (int key in _invalidIndexes.Keys)
			{
				CollectionExtensions.AddRange(hashSet, _invalidIndexes[key]);
				if (hashSet.Count == _csvConnectionString.Columns.Count)
				{
					break;
				}
			}
			
			HashSet<string> hashSet2 = new HashSet<string>();
			foreach (int item in hashSet)
			{
				hashSet2.Add(_csvConnectionString.Columns[item].Name);
			}
			
			return hashSet2;
		}

		/// <summary>
		/// Create a preview table with automatically generated columns from csv if the file exists.
		/// </summary>
		private void InitializeDataSet()
		{
			// When the file is missing nothing is read and PreviewTable stays null, which also
			// keeps UpdatePreviewTable from doing anything.
			if (!_csvCoreImplementation.ResourceProvider.IsExists(_csvConnectionString.Path))
			{
				return;
			}
			
			// Clearing the BindingList raises a reset, which clears the connection-string columns
			// too; the generated columns added below reach the connection string through the
			// ItemAdded case.
			ClearColumns();
			// Materialized once so both projections below work on the same definitions.
			var generatedColumns = GetColumns().ToArray();
			DataColumn[] columns = generatedColumns.Select((a) =>
			{
				return ColumnTypeConverter.ConvertToDataColumn(a.Name);
			}).ToArray();
			
			CollectionExtensions.AddRange(_columns, generatedColumns.Select((a) =>
			{
				return new GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel(ColumnTypeConverter.ConvertToCsvColumn(a.Name, a.Type, _csvCoreImplementation));
			}));
			
			// Fixed-width columns with no width or a zero width are given width 1.
			if (_dataType == CsvDataType.Fixed)
			{
				CollectionHelper.ForEach(_columns.Where((a) =>
				{
					int? width = a.Width;
					if (width.HasValue)
					{
						width = a.Width;
						int num = 0;
						return width.GetValueOrDefault() == num && width.HasValue;
					}
					return true;
				}), delegate(GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel a)
				{
					a.Width = 1;
				});
			}
			
			// CreateDataTable pairs each of these DataColumns with the connection-string column at
			// the same index, so both lists must be filled first.
			PreviewTable = CreateDataTable(columns);
		}

		internal bool HasNoError()
		{
			return _hasNoError;
		}

		internal Dictionary<int, HashSet<int>> InvalidIndexes => _invalidIndexes;

		public CsvConnectionString Builder => _csvConnectionString;

		private void SubscribeOnModelChanges()
		{
			_columns.ListChanged += OnColumnsListChanged;
			_columns.AddingNew += OnColumnsAddingNew;
		}

		/// <summary>
		/// Supplies the item the grid adds, named one past the highest existing default name and
		/// given width 1 for fixed-width data; with no columns yet GenerateColumnName returns an
		/// empty name.
		/// </summary>
		private void OnColumnsAddingNew(object sender, AddingNewEventArgs e)
		{
			GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel csvColumnViewModel = new GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel();
			csvColumnViewModel.Name = GenerateColumnName(_columns.Select((GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel d) =>
			{
				return d?.Name;
			}));
			
			if (_dataType == CsvDataType.Fixed)
			{
				csvColumnViewModel.Width = 1;
			}
			
			e.NewObject = csvColumnViewModel;
		}

		/// <summary>
		/// A column whose name is cleared is removed for fixed-width data, which raises ItemDeleted
		/// and a nested preview rebuild, and otherwise receives a generated name; every change ends
		/// with a rebuild.
		/// </summary>
		private void OnColumnsListChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// Appended at the end of the connection-string list regardless of e.NewIndex.
					_csvConnectionString.Columns.Add(_columns[e.NewIndex].Column);
					break;
				case ListChangedType.ItemChanged:
					if (string.IsNullOrWhiteSpace(_columns[e.NewIndex].Column.Name))
					{
						if (_dataType == CsvDataType.Fixed)
						{
							_columns.RemoveAt(e.NewIndex);
						}
						else
						{
							_columns[e.NewIndex].Column.Name = GenerateColumnName(_columns.Select((GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel c) =>
							{
								return c?.Name;
							}));
						}
					}
					break;
				case ListChangedType.ItemDeleted:
					// Removes by the same index, relying on both lists holding the columns in the
					// same order.
					_csvConnectionString.Columns.RemoveAt(e.NewIndex);
					break;
				case ListChangedType.Reset:
					_csvConnectionString.Columns.Clear();
					break;
			}
			
			UpdatePreviewTable();
		}

		public BindingList<GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel> Columns => _columns;

		/// <summary>
		/// Does nothing until InitializeDataSet has created a table; names in the connection string
		/// are normalized first, then the preview is rebuilt from the column view models.
		/// </summary>
		private void UpdatePreviewTable()
		{
			if (_table == null || _csvConnectionString == null)
			{
				return;
			}
			
			UpdateCsvConnectionStringColumns(_csvConnectionString);
			DataColumn[] columns = _columns.Select((GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel a) =>
			{
				return ColumnTypeConverter.ConvertToDataColumn(a.Column);
			}).ToArray();
			
			PreviewTable = CreateDataTable(columns);
		}

		/// <summary>
		/// Reads at most 20 rows; each cell is converted to its column's saved type, and a failure
		/// puts the error text in the cell and records the row and column. Any exception shows an
		/// error, sets the error flag and yields an empty table.
		/// </summary>
		private DataTable CreateDataTable(DataColumn[] columns)
		{
			DataTable dataTable = new DataTable();
			if (!_hasNoError)
			{
				return dataTable;
			}
			
			CsvConnectionString.ColumnType[] array = null;
			try
			{
				// change types to string for preview and guarantee consistency preview between all data types
				array = SetCsvConnectionStringColumnTypesToString();
				using (CsvDataReader csvDataReader = new CsvDataReader(_csvConnectionString.ToString(), _csvCoreImplementation.ResourceProvider.OpenRead))
				{
					dataTable.Columns.AddRange(columns);
					int num = 0;
					// Cleared before reading so only this preview's failures remain.
					Dictionary<int, HashSet<int>> invalidIndexes = _invalidIndexes;
					if (invalidIndexes != null)
					{
						invalidIndexes.Clear();
					}

					while (dataTable.Rows.Count < 20 && csvDataReader.Read())
					{
						DataRow dataRow = dataTable.NewRow();
						HashSet<int> hashSet = new HashSet<int>();
						for (int i = 0; i < dataTable.Columns.Count; i++)
						{
							// array[i] is the type saved before the switch to string, so the text
							// read is converted to the column's chosen type; when that conversion
							// throws, the cell gets the error text and i is recorded for this row.
							if (!TryGetValue(csvDataReader.GetValue(i), array[i], out var value))
							{
								hashSet.Add(i);
							}
							
							dataRow[i] = value;
						}

						dataTable.Rows.Add(dataRow);
						if (hashSet.Count > 0)
						{
							SetInvalidIndexes(num, hashSet);
						}
						
						num++;
					}
				}
			}
			catch
			{
				ShowError(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.CSVDataSetError, GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.CSVInvalidDataSetParameters);
				_hasNoError = false;
				return new DataTable();
			}
			finally
			{
				// Runs on success and failure, so the column types switched to string are put back
				// whenever they were saved.
				if (array != null && array.Count() > 0)
				{
					SetColumnsTypeToCsvConnectionString(array);
				}
			}
			
			return dataTable;
		}

		/// <summary>
		/// Shows nothing unless both texts are non-blank; the passed title goes in as the second
		/// argument, after a fixed dialog title.
		/// </summary>
		internal void ShowError(string title, string errorText)
		{
			if (!string.IsNullOrWhiteSpace(title) && !string.IsNullOrWhiteSpace(errorText) && _alertManager != null)
			{
				_alertManager.ShowError(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.CSVDataSetErrorTitle, title, errorText);
			}
		}

		/// <summary>
		/// Merges the column indexes into an existing entry for the row, or stores the given set as
		/// a new entry; negative row indexes are ignored.
		/// </summary>
		internal void SetInvalidIndexes(int rowIndex, HashSet<int> columnIndexes)
		{
			if (rowIndex < 0 || columnIndexes.Count < 0)
			{
				return;
			}
			
			if (_invalidIndexes == null)
			{
				_invalidIndexes = new Dictionary<int, HashSet<int>>();
			}
			
			if (_invalidIndexes.ContainsKey(rowIndex))
			{
				CollectionExtensions.AddRange(_invalidIndexes[rowIndex], columnIndexes);
				return;
			}
			
			_invalidIndexes.Add(rowIndex, columnIndexes);
		}

		/// <summary>
		/// A null value counts as valid and becomes an empty string; otherwise Convert.ChangeType
		/// to the mapped system type decides, and if it throws the result is the type-error text
		/// and false is returned.
		/// </summary>
		internal bool TryGetValue(object value, CsvConnectionString.ColumnType type, out object result)
		{
			if (value == null)
			{
				result = string.Empty;
				return true;
			}
			
			try
			{
				result = Convert.ChangeType(value, ColumnTypeConverter.ConvertToSystemType(type));
			}
			catch
			{
				result = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.CsvTypeErrorText;
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Saves each column's type by index and switches it to String; the returned array must be
		/// passed to SetColumnsTypeToCsvConnectionString to restore them.
		/// </summary>
		private CsvConnectionString.ColumnType[] SetCsvConnectionStringColumnTypesToString()
		{
			if (_csvConnectionString == null)
			{
				throw new ArgumentException("_csvConnectionString");
			}
			
			CsvConnectionString.ColumnType[] array = new CsvConnectionString.ColumnType[_csvConnectionString.Columns.Count];
			for (int i = 0; i < _csvConnectionString.Columns.Count; i++)
			{
				array[i] = _csvConnectionString.Columns[i].Type;
				_csvConnectionString.Columns[i].Type = CsvConnectionString.ColumnType.String;
			}
			
			return array;
		}

		/// <summary>
		/// Restores types by index; throws when either list is empty, and columnType must be at
		/// least as long as the column list.
		/// </summary>
		private void SetColumnsTypeToCsvConnectionString(CsvConnectionString.ColumnType[] columnType)
		{
			if (_csvConnectionString == null || columnType == null || columnType.Length == 0 || _csvConnectionString.Columns.Count <= 0)
			{
				throw new ArgumentException(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.CSVColumnInvalidParameters);
			}
			
			for (int i = 0; i < _csvConnectionString.Columns.Count; i++)
			{
				_csvConnectionString.Columns[i].Type = columnType[i];
			}
		}

		/// <summary>
		/// On failure shows an error, sets the error flag and returns an empty list; on success
		/// clears the flag.
		/// </summary>
		private IEnumerable<ColumnDefinition> GetColumns()
		{
			IEnumerable<ColumnDefinition> result = new List<ColumnDefinition>();
			try
			{
				using (CsvDataReader csvDataReader = new CsvDataReader(_csvConnectionString.ToString(), _csvCoreImplementation.ResourceProvider.OpenRead))
				{
					result = CalculateColumns(csvDataReader);
				}
			}
			catch
			{
				ShowError(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.CSVDataSetError, GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.CSVInvalidDataSetParameters);
				_hasNoError = false;
				return result;
			}
			
			_hasNoError = true;
			return result;
		}

		/// <summary>
		/// Takes at most 500 fields; the reader's field type is kept only when the file has
		/// headers, otherwise each column is string. Names from LocalizeDefaultColumnName are then
		/// made non-blank and unique.
		/// </summary>
		private IEnumerable<ColumnDefinition> CalculateColumns(CsvDataReader reader)
		{
			List<ColumnDefinition> list = new List<ColumnDefinition>();
			for (int i = 0; i < Math.Min(500, reader.FieldCount); i++)
			{
				Type type = (_csvConnectionString.HasHeaders ? reader.GetFieldType(i) : typeof(string));
				ColumnDefinition column = new ColumnDefinition(_csvCoreImplementation.LocalizeDefaultColumnName(reader.GetName(i), _csvConnectionString, PreviewTable == null ? 0 : PreviewTable.Columns.Count, _columns.Count), type);
				list.Add(column);
			}
			
			return UpdateInvalidColumns(list);
		}

		/// <summary>
		/// Counts case-insensitive name matches with current itself included, so a second match
		/// means a duplicate.
		/// </summary>
		private bool ContainsColumnDuplicates(IEnumerable<ColumnDefinition> columns, ColumnDefinition current)
		{
			if (current == null || columns == null || columns.Count() <= 0)
			{
				return false;
			}
			
			int num = 0;
			foreach (ColumnDefinition column in columns)
			{
				if (column.Name.ToLower() == current.Name.ToLower())
				{
					num++;
				}
				
				if (num > 1)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Repeatedly takes the first blank or duplicated name, gives it a generated name and
		/// resets its type to string, until none is left; the list is changed in place. For names
		/// A, a and a blank one, A is renamed, a is then unique, and the blank one is renamed next.
		/// </summary>
		private IEnumerable<ColumnDefinition> UpdateInvalidColumns(IEnumerable<ColumnDefinition> columns)
		{
			if (columns != null && columns.Count() > 0)
			{
				ColumnDefinition csvColumnData;
				do
				{
					csvColumnData = columns.FirstOrDefault((ColumnDefinition b) => {
						return (string.IsNullOrWhiteSpace(b?.Name) || ContainsColumnDuplicates(columns, b));
					});
					if (csvColumnData != null)
					{
						csvColumnData.Name = GenerateColumnName(columns.Select((ColumnDefinition d) =>
						{
							return d.Name;
						}));
						csvColumnData.Type = typeof(string);
					}
				}
				while (csvColumnData != null);
			}
			
			return columns;
		}

		/// <summary>
		/// Returns Column followed by one more than the largest number among names matching the
		/// default-name pattern, Column1 when none match, and an empty string for a null or empty
		/// sequence. The comparer orders numerically, so if Column2 and Column10 both match, the
		/// result is Column11.
		/// </summary>
		internal string GenerateColumnName(IEnumerable<string> columns)
		{
			if (columns == null || columns.Count() <= 0)
			{
				return string.Empty;
			}
			
			int num = 1;
			string col = columns.Where((string d) => {
				return d != null && CsvCoreImplementation.DefaultColumnNameRegex.IsMatch(d);
			})
				.OrderByDescending((string e) => {
				return e;
			}, new ColumnNameComparer())
				.FirstOrDefault();
			
			if (col != null)
			{
				num = Convert.ToInt32(col.Substring("Column".Length, col.Length - "Column".Length)) + 1;
			}
			
			return "Column" + num.ToString();
		}

		/// <summary>
		/// Writes the names returned by GenerateColumnNames back by position, which needs at least
		/// one returned name per column.
		/// </summary>
		private void UpdateCsvConnectionStringColumns(CsvConnectionString csvConnectionString)
		{
			string[] columnNames = csvConnectionString.Columns.Select((CsvConnectionString.Column a) =>
			{
				return a.Name;
			}).ToArray();
			
			string[] array = _csvCoreImplementation.GenerateColumnNames(CommonResources.CsvColumnDefaultName, columnNames).ToArray();
			for (int columnIndex = 0; columnIndex < csvConnectionString.Columns.Count; columnIndex++)
			{
				csvConnectionString.Columns[columnIndex].Name = array[columnIndex];
			}
		}

		private void ClearColumns()
		{
			if (_columns != null)
			{
				_columns.Clear();
			}
			
			if (_csvConnectionString != null)
			{
				_csvConnectionString.Columns.Clear();
			}
		}

		public DataTable PreviewTable
		{
			get
			{
				return _table;
			}
			set
			{
				SetProperty<DataTable>(() => PreviewTable, ref _table, value);
			}
		}

		public CsvDataType DataType
		{
			get
			{
				return _dataType;
			}
			set
			{
				SetProperty<GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core.CsvDataType>(() => DataType, ref _dataType, value);
			}
		}

		/// <summary>
		/// Returns all values of the connection string's column type enum.
		/// </summary>
		public Array GetAllowedTypes()
		{
			return Enum.GetValues(typeof(CsvConnectionString.ColumnType));
		}

		/// <summary>
		/// Compares the integers after the six-character Column prefix and throws ArgumentException
		/// when either suffix is not an integer, so it relies on names already filtered by the
		/// default-name pattern.
		/// </summary>
		private class ColumnNameComparer : IComparer<string>
		{
			public int Compare(string x, string y)
			{
				int result;
				bool num = int.TryParse(x.Substring("Column".Length), out result);
				bool flag = int.TryParse(y.Substring("Column".Length), out var result2);
				if (!num)
				{
					throw new ArgumentException("x");
				}
				
				if (!flag)
				{
					throw new ArgumentException("y");
				}
				
				return result.CompareTo(result2);
			}
		}

		/// <summary>
		/// Name and type are settable so UpdateInvalidColumns can fix a definition in place.
		/// </summary>
		private sealed class ColumnDefinition
		{
			public ColumnDefinition(string name, Type type)
			{
				Name = name;
				Type = type;
			}

			internal string Name { get; set; }

			internal Type Type { get; set; }
		}
	}
}
