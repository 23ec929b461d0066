using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Tools;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataSetModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataSetModel;
	using IAlertManager = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IAlertManager;
	using IDataWizardService = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IDataWizardService;
	using IValidator = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IValidator;
	/// <summary>
	/// Keeps the connection string's column list in step with the bound Columns list and builds a
	/// preview of at most 20 rows, recording which cells fail conversion to their column type.
	/// </summary>
	internal class CsvDataSetModel : DataSetItem, WizardManager.IDataSetsProvider
	{
		#region Constants
		public const int MinColumnWidth = 1;
		#endregion

		#region Fields
		private GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString _csvConnectionString;
		private readonly GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core.ICsvCore _csvCoreImplementation;
		private BindingList<CsvColumnViewModel> _columns = new BindingList<CsvColumnViewModel>();
		private DataTable _table;
		private CsvDataType _dataType;
		private bool _hasNoError;
		/// <summary>
		/// Contains information about errors.
		/// </summary>
		private IAlertManager _alertManager;

		/// <summary>
		/// This indexes contain the AR standart invalid value strigns.
		/// The count of these strings is limited by the preview rows count.
		/// </summary>
		/// <remarks>In _invalidIndexes the key -> row index, the value -> column indexes.</remarks>
		private Dictionary<int, HashSet<int>> _invalidIndexes = new Dictionary<int, HashSet<int>>();
		#endregion

		#region Constructor
		public CsvDataSetModel(IDataWizardService serviceProvider, CsvConnectionString connectionStirng, CsvDataType dataType, IAlertManager alertManager, IValidator validator)
			: base(validator)
		{
			_alertManager = alertManager ?? throw new ArgumentNullException(nameof(alertManager));

			if (serviceProvider == null)
				throw new ArgumentNullException(nameof(serviceProvider));

			_csvConnectionString = connectionStirng ?? throw new ArgumentNullException(nameof(connectionStirng));
			_csvCoreImplementation = new CsvCoreImplementation(serviceProvider.ResourceLocator);

			_dataType = dataType;
			_hasNoError = true;

			SubscribeOnModelChanges();
			InitializeDataSet();
		}
		#endregion

		IEnumerable<DataSetModel> WizardManager.IDataSetsProvider.DataSets => new SingleControlEnumerable<DataSetModel>(this);

		#region Methods
		/// <summary>
		/// Gets <see cref="String"/> columns names that contains missing values.
		/// </summary>
		/// <returns>Returns an empty set if <see cref="_invalidIndexes"/>
		/// is NULL or its count is 0 or <see cref="_csvConnectionString"/> is NULL,
		/// or its <see cref="CsvConnectionString.Columns"/> count is 0.</returns>
		public IEnumerable<string> GetInvalidColumnNames()
		{
			if (_invalidIndexes == null || _invalidIndexes.Count <= 0
				|| _csvConnectionString == null || _csvConnectionString.Columns.Count <= 0)
			{
				return new HashSet<string>();
			}

			var invalidColumnIndexes = new HashSet<int>();
			// we need to get from 0 to PreviewTable.Rows.Count indexes for iterating 
			foreach (int key in _invalidIndexes.Keys)
			{
				// here we add unique column index
				invalidColumnIndexes.AddRange(_invalidIndexes[key]);
				// if hash contains all the considered columns we should break the loop
				if (invalidColumnIndexes.Count == _csvConnectionString.Columns.Count)
					break;
			}

			var invalidColumnNames = new HashSet<string>();
			foreach (var invalidIndex in invalidColumnIndexes)
			{
				invalidColumnNames.Add(_csvConnectionString.Columns[invalidIndex].Name);
			}

			return invalidColumnNames;
		}

		private void InitializeDataSet()
		{
			if (!_csvCoreImplementation.ResourceProvider.IsExists(_csvConnectionString.Path))
				return;

			ClearColumns();
			var csvColumns = GetColumns();
			// Data columns are built before the view models are added, because adding them raises
			// ItemAdded and fills the connection string's columns.
			var dataColumns = csvColumns.Select(x => x.Name.ConvertToDataColumn()).ToArray();
			_columns.AddRange(csvColumns.Select(x => new CsvColumnViewModel(x.Name.ConvertToCsvColumn(x.Type, _csvCoreImplementation))));
			//if type is list type, and one or more colums has a Width = 0, then set the width = MinColumnWidth
			if (_dataType == CsvDataType.List)
			{
				// List columns need a width of at least MinColumnWidth, so a null or 0 width is
				// raised to 1.
				CollectionHelper.ForEach(_columns.Where(c => c.Width == null || c.Width == 0), c => c.Width = MinColumnWidth);
			}

			PreviewTable = CreateDataTable(dataColumns);
		}

		/// <summary>
		/// Determines whether this instance has no errors.
		/// </summary>
		/// <returns></returns>
		internal bool HasNoError()
		{
			return _hasNoError;
		}

		/// <summary>
		/// Gets AR standart invalid value strings indexes.
		/// </summary>
		/// <remarks>In _invalidIndexes the key -> row index, the value -> column indexes.</remarks>
		internal Dictionary<int, HashSet<int>> InvalidIndexes
		{
			get { return _invalidIndexes; }
		}
		#endregion

		#region Properties
		public GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString Builder => _csvConnectionString;
		#endregion

		#region Private Methods
		private void SubscribeOnModelChanges()
		{
			_columns.ListChanged += OnColumnsListChanged;
			_columns.AddingNew += OnColumnsAddingNew;
		}

		private void OnColumnsAddingNew(object sender, AddingNewEventArgs e)
		{
			var column = new Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel
			{
				Name = GenerateColumnName(_columns.Select(x => x?.Name))
			};
			if (_dataType == CsvDataType.List)
			{
				column.Width = MinColumnWidth;
			}
			e.NewObject = column;
		}

		/// <summary>
		/// NewIndex lines up with the connection string's column list only while both lists are
		/// changed only through this handler.
		/// </summary>
		private void OnColumnsListChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					_csvConnectionString.Columns.Add(_columns[e.NewIndex].Column);
					break;

				case ListChangedType.ItemDeleted:
					_csvConnectionString.Columns.RemoveAt(e.NewIndex);
					break;

				case ListChangedType.Reset:
					_csvConnectionString.Columns.Clear();
					break;

				case ListChangedType.ItemChanged:
					// A blank name removes the column in List mode and gets a generated name
					// otherwise; either change raises ListChanged again and re-enters this
					// handler.
					if (string.IsNullOrWhiteSpace(_columns[e.NewIndex].Column.Name))
					{
						if (_dataType == CsvDataType.List)
							_columns.RemoveAt(e.NewIndex);
						else
							_columns[e.NewIndex].Column.Name = GenerateColumnName(_columns.Select(x => x?.Name));

					}
					break;
			}

			// Rebuilds the preview on every change, which rereads up to 20 rows from the file.
			UpdatePreviewTable();
		}
		#endregion

		#region IDataSetViewModel Members
		public BindingList<CsvColumnViewModel> Columns => _columns;
		#endregion

		private void UpdatePreviewTable()
		{
			if (_table == null || _csvConnectionString == null)
				return;

			UpdateCsvConnectionStringColumns(_csvConnectionString);

			var columns = _columns.Select(x => x.Column.ConvertToDataColumn()).ToArray();
			PreviewTable = CreateDataTable(columns);
		}

		private DataTable CreateDataTable(DataColumn[] columns)
		{
			var dataTable = new DataTable();
			if (!_hasNoError)
				return dataTable;

			CsvConnectionString.ColumnType[] allowedTypes = null;

			try
			{
				// Types are forced to String so the reader never throws on conversion; each cell
				// is converted here against its real type so bad values show as error text instead
				// of aborting the preview.
				allowedTypes = SetCsvConnectionStringColumnTypesToString();
				using (var reader = new CsvDataReader(this._csvConnectionString.ToString(), this._csvCoreImplementation.ResourceProvider.OpenRead))
				{
					dataTable.Columns.AddRange(columns);
					int rowIndex = 0;
					_invalidIndexes?.Clear();
					// The preview holds at most 20 rows, so invalid indexes only ever cover those
					// rows.
					while (dataTable.Rows.Count < 20 && reader.Read())
					{
						var newRow = dataTable.NewRow();
						var invalidColumnIndexes = new HashSet<int>();
						for (var columnIndex = 0; columnIndex < dataTable.Columns.Count; columnIndex++)
						{
							object value;
							// allowedTypes is indexed by connection string column, so the data
							// columns are assumed to match it one to one in count and order.
							if (!TryGetValue(reader.GetValue(columnIndex), allowedTypes[columnIndex], out value))
							{
								invalidColumnIndexes.Add(columnIndex);
							}
							newRow[columnIndex] = value;
						}

						dataTable.Rows.Add(newRow);

						// if a row contains some data errors, add this row index to _invalidIndexes.
						if (invalidColumnIndexes.Count > 0)
							SetInvalidIndexes(rowIndex, invalidColumnIndexes);

						rowIndex++;
					}
				}
			}
			catch
			{
				ShowError(DataBindingWizardResources.CSVDataSetError, DataBindingWizardResources.CSVInvalidDataSetParameters);
				_hasNoError = false;
				return new DataTable();
			}
			finally
			{
				// restore column types
				if (allowedTypes != null && allowedTypes.Count() > 0)
				{
					// Runs even after a failure so the user's column types are never left as
					// String.
					SetColumnsTypeToCsvConnectionString(allowedTypes);
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Shows an error via <see cref="_alertManager"/>.
		/// </summary>
		internal void ShowError(string header, string details)
		{
			if (!string.IsNullOrWhiteSpace(header) &&
					!string.IsNullOrWhiteSpace(details))
			{
				_alertManager?.ShowError(DataBindingWizardResources.CSVDataSetErrorTitle,
												header,
												details);
			}
		}

		/// <summary>
		/// Sets <paramref name="rowIndex"/> to <see cref="_invalidIndexes"/>
		/// and <paramref name="columnIndexes"/> to its Value.
		/// </summary>
		internal void SetInvalidIndexes(int rowIndex, HashSet<int> columnIndexes)
		{
			// A negative row index is ignored. Within one preview a row arrives only once, so its
			// set is normally stored as given.
			if (rowIndex < 0 || columnIndexes.Count < 0)
				return;

			if (_invalidIndexes == null)
				_invalidIndexes = new Dictionary<int, HashSet<int>>();

			if (_invalidIndexes.ContainsKey(rowIndex))
				_invalidIndexes[rowIndex].AddRange(columnIndexes);
			else
				_invalidIndexes.Add(rowIndex, columnIndexes);
		}

		/// <summary>
		/// Converts <paramref name="csvValue"/> into <paramref name="value"/>
		/// considering <see cref="CsvConnectionString.ColumnType"/>.
		/// </summary>
		internal bool TryGetValue(object csvValue, CsvConnectionString.ColumnType columnType, out object value)
		{
			// A null cell counts as valid and shows as an empty string.
			if (csvValue == null)
			{
				value = string.Empty;
				return true;
			}

			try
			{
				value = Convert.ChangeType(csvValue, columnType.ConvertToSystemType());
			}
			catch
			{
				value = DataBindingWizardResources.CsvTypeErrorText;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets each column type <see cref="CsvConnectionString.Columns"/> to 
		/// <see cref="CsvConnectionString.ColumnType.String"/> preventing from possible errors.
		/// </summary>
		/// <exception cref="ArgumentException">If <see cref="_csvConnectionString"/> is NULL.</exception>
		private CsvConnectionString.ColumnType[] SetCsvConnectionStringColumnTypesToString()
		{
			if (_csvConnectionString == null)
				throw new ArgumentException(nameof(_csvConnectionString));

			// the index correlates to corresponding conntection string column index
			var allowedTypes = new CsvConnectionString.ColumnType[_csvConnectionString.Columns.Count];

			for (int columnIndex = 0; columnIndex < _csvConnectionString.Columns.Count; columnIndex++)
			{
				allowedTypes[columnIndex] = _csvConnectionString.Columns[columnIndex].Type;
				_csvConnectionString.Columns[columnIndex].Type = CsvConnectionString.ColumnType.String;
			}

			return allowedTypes;
		}

		/// <summary>
		/// Sets <paramref name="allowedTypes"/> column types to corresponding columns in <see cref="_csvConnectionString"/>.
		/// </summary>
		/// <exception cref="ArgumentException">If <see cref="_csvConnectionString"/> is NULL
		/// or <paramref name="allowedTypes"/> is NULL or its Length is 0,
		/// or <see cref="CsvConnectionString.Columns"/> count is 0.
		/// </exception>
		private void SetColumnsTypeToCsvConnectionString(
						CsvConnectionString.ColumnType[] allowedTypes)
		{
			if (_csvConnectionString == null || allowedTypes == null || allowedTypes.Length == 0
											|| _csvConnectionString.Columns.Count <= 0)
			{
				throw new ArgumentException(DataBindingWizardResources.CSVColumnInvalidParameters);
			}

			for (int columnIndex = 0; columnIndex < _csvConnectionString.Columns.Count; columnIndex++)
			{
				_csvConnectionString.Columns[columnIndex].Type = allowedTypes[columnIndex];
			}
		}

		private IEnumerable<CsvColumnInfo> GetColumns()
		{
			IEnumerable<CsvColumnInfo> columns = new List<CsvColumnInfo>();
			try
			{
				using (var reader = new CsvDataReader(this._csvConnectionString.ToString(), this._csvCoreImplementation.ResourceProvider.OpenRead))
				{
					columns = CalculateColumns(reader);
				}
			}
			catch
			{
				ShowError(DataBindingWizardResources.CSVDataSetError, DataBindingWizardResources.CSVInvalidDataSetParameters);
				_hasNoError = false;
				return columns;
			}

			_hasNoError = true;
			return columns;
		}

		/// <summary>
		/// Extracts <see cref="CsvColumnInfo"/> from <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="reader"><see cref="CsvDataReader"/> for spliting.</param>
		/// <returns></returns>
		private IEnumerable<CsvColumnInfo> CalculateColumns(CsvDataReader reader)
		{
			var columns = new List<CsvColumnInfo>();
			// Inference is capped at 500 columns, even when the file has more fields.
			var countColumns = Math.Min(500, reader.FieldCount);
			for (int i = 0; i < countColumns; ++i)
			{
				// Without headers nothing can be inferred, so every column starts as string.
				var type = _csvConnectionString.HasHeaders ? reader.GetFieldType(i) : typeof(string);
				var column = new CsvColumnInfo(_csvCoreImplementation.LocalizeDefaultColumnName(reader.GetName(i), _csvConnectionString,
							(PreviewTable == null) ? 0 : PreviewTable.Columns.Count, _columns.Count), type);

				columns.Add(column);
			}
			return UpdateInvalidColumns(columns);
		}

		private bool ContainsColumnDuplicates(IEnumerable<CsvColumnInfo> columns, CsvColumnInfo column)
		{
			if (column == null || columns == null || columns.Count() <= 0)
				return false;

			var duplicates = 0;
			foreach (var item in columns)
			{
				if (item.Name.ToLower() == column.Name.ToLower())
					duplicates++;

				if (duplicates > 1)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Updates invalid columns.
		/// </summary>
		/// <remarks>Replases empty names and fix duplicates</remarks>
		/// <param name="columns"><see cref="CsvColumnInfo"/> collection to update.</param>
		/// <returns>Returns update invalid columns.</returns>
		private IEnumerable<CsvColumnInfo> UpdateInvalidColumns(IEnumerable<CsvColumnInfo> columns)
		{
			if (columns == null || columns.Count() <= 0)
				return columns;

			CsvColumnInfo invalid = null;
			// Repeats until no column is blank or duplicated, ignoring case; each pass renames
			// only the first offender. Example: A, a becomes A, Column1 when no ColumnN name
			// exists yet.
			do
			{
				invalid = columns.FirstOrDefault(x => string.IsNullOrWhiteSpace(x?.Name) || ContainsColumnDuplicates(columns, x));
				if (invalid != null)
				{
					invalid.Name = GenerateColumnName(columns.Select(x => x.Name));
					// A renamed column loses its inferred type.
					invalid.Type = typeof(string);
				}
			} while (invalid != null);

			return columns;
		}

		/// <summary>
		/// Returns one more than the highest ColumnN number in use, so Column2 and Column10 give
		/// Column11; with no such name it gives Column1, and for a null or empty list it gives an
		/// empty string.
		/// </summary>
		internal string GenerateColumnName(IEnumerable<string> names)
		{
			if (names == null || names.Count() <= 0)
				return string.Empty;

			int index = 1;

			// The numeric comparer is needed because ordinal ordering would put Column9 after
			// Column10.
			var columnName = names.Where(x => x != null && CsvCoreImplementation.DefaultColumnNameRegex.IsMatch(x))
								.OrderByDescending(x => x, new ColumnNameComparer())
								.FirstOrDefault();

			if (columnName != null)
				index = Convert.ToInt32(columnName.Substring("Column".Length,
											columnName.Length - "Column".Length)) + 1;

			return "Column" + index;
		}

		/// <summary>
		/// Makes column names unique across <paramref name="connectionString"/>.
		/// </summary>
		private void UpdateCsvConnectionStringColumns(CsvConnectionString connectionString)
		{
			var currentColumns = connectionString.Columns.Select(x => x.Name).ToArray();
			var columns = _csvCoreImplementation.GenerateColumnNames(CommonResources.CsvColumnDefaultName,
																	currentColumns)
													.ToArray();

			for (int columnIndex = 0; columnIndex < connectionString.Columns.Count; columnIndex++)
			{
				// Assumes GenerateColumnNames returns one name per input name, in the same order.
				connectionString.Columns[columnIndex].Name = columns[columnIndex];
			}
		}

		private void ClearColumns()
		{
			_columns?.Clear();

			_csvConnectionString?.Columns.Clear();
		}
		#region Nested types

		private sealed class CsvColumnInfo
		{
			public CsvColumnInfo(string name, Type type)
			{
				Name = name;
				Type = type;
			}

			/// <summary>
			/// Gets or sets the column name.
			/// </summary>
			internal string Name { get; set; }
			/// <summary>
			/// Gets or sets the type of all data in the column.
			/// </summary>
			internal Type Type { get; set; }
		}
		#region Nested type: ColumnNameComparer

		/// <summary>
		/// Represents a comparer to compare the default column names
		/// like Column1, Column2, Columnn101, Columnn102, Columnn201.
		/// </summary>
		private class ColumnNameComparer : IComparer<string>
		{
			/// <summary>
			/// Assumes both names match the default pattern; any suffix that is not a number
			/// throws.
			/// </summary>
			public int Compare(string x, string y)
			{
				var okx = int.TryParse(x.Substring("Column".Length), out int xNumber);
				var oky = int.TryParse(y.Substring("Column".Length), out int yNumber);

				if (!okx)
					throw new ArgumentException(nameof(x));

				if (!oky)
					throw new ArgumentException(nameof(y));

				return xNumber.CompareTo(yNumber);
			}
		}
		#endregion
		#endregion

		#region IDataSetViewModel Members
		public DataTable PreviewTable
		{
			get { return _table; }
			set { SetProperty(() => PreviewTable, ref _table, value); }
		}

		public CsvDataType DataType
		{
			get => _dataType;
			set => SetProperty(() => DataType, ref _dataType, value);
		}

		public Array GetAllowedTypes()
		{
			return Enum.GetValues(typeof(CsvConnectionString.ColumnType));
		}
		#endregion
	}
}
