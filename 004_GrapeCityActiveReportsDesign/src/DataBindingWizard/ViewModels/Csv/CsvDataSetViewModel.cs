/*
 * Builds the editable column list and a preview table for a delimited or fixed-width data source,
 * keeping a BindingList of column view models mirrored into the connection string's column list.
 * The constructor subscribes to list changes first and then reads the file once to infer columns,
 * repairing blank or duplicate names. It then fills a preview of at most 20 rows. Later edits to
 * the list update the connection string and rebuild the preview, which reads every value as text,
 * converts it to the declared column type and records failing cells by row and column. A read
 * failure shows an alert and sets a flag that keeps later previews empty.
 */
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.BI.Data.DataProviders.Csv;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Csv
{
    internal class CsvDataSetViewModel : DataSetViewModel, WizardManager.IStepWithDataSets
    {
        #region Private fields
        /// <summary>
        /// Width given to fixed-width columns that arrive with no width or a zero width, and to new
        /// fixed-width rows.
        /// </summary>
        public const int MinColumnWidth = 1;
        /// <summary>
        /// The ListChanged handler keeps _csvConnectionString.Columns index-aligned with this list,
        /// which the ItemDeleted and ItemChanged cases rely on when they use e.NewIndex in both
        /// lists.
        /// </summary>
        private BindingList<CsvColumnViewModel> _columns = new BindingList<CsvColumnViewModel>();
        private CsvConnectionString _csvConnectionString;
        private ICsvCore _csvCoreImplementation;
        private CsvDataType _dataType;
        private IAlertManager _alertManager;
        private DataTable _table;
        /// <summary>
        /// Cleared when reading the file fails; while it is false CreateDataTable returns an empty
        /// table at once, and only a successful GetColumns sets it back to true.
        /// </summary>
        private bool _hasNoError;
        #endregion

        #region Constructor
        public CsvDataSetViewModel(IReportWizardService serviceProvider, CsvConnectionString connectionStirng, CsvDataType dataType, IAlertManager alertManager, IValidator validator)
            : base(validator)
        {
            _alertManager = alertManager ?? throw new ArgumentNullException(nameof(alertManager));
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }
            _csvConnectionString = connectionStirng ?? throw new ArgumentNullException(nameof(connectionStirng));
            _csvCoreImplementation = new CsvCoreImplementation(serviceProvider.ResourceLocator);
            _dataType = dataType;
            _hasNoError = true;
            // Subscribing before InitializeDataSet lets the ItemAdded handler mirror the inferred
            // columns into the connection string as they are added.
            SubscribeOnModelChanges();
            InitializeDataSet();
        }
        #endregion

        #region IStepWithDataSets members
        /// <summary>
        /// The wizard sees this view model as its only data set.
        /// </summary>
        System.Collections.Generic.IEnumerable<IDataSetViewModel> WizardManager.IStepWithDataSets.DataSets => new[] { this };
        #endregion


        /// <summary>
        /// Returns unduplicated columns names from values in the <see cref="InvalidIndexes"/>. 
        /// List of indexes can contain duplicates, so we need to return distinct names to avoid confusing report consumer.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> GetInvalidColumnNames()
        {
            // An empty set is returned when no cell is marked invalid or the connection string has
            // no columns.
            if (_invalidIndexes == null
                || _invalidIndexes.Count <= 0
                || _csvConnectionString == null
                || _csvConnectionString.Columns.Count <= 0)
            {
                return new System.Collections.Generic.HashSet<string>();
            }
            System.Collections.Generic.HashSet<int> columnIndexes = new System.Collections.Generic.HashSet<int>();
            // Unions the bad column indexes over all preview rows and stops early once every
            // column is covered; for example {0:{1,2}, 3:{2}} gives {1,2}, and the names of
            // columns 1 and 2 are returned, merged if they are equal.
            foreach (int key in _invalidIndexes.Keys)
            {
                columnIndexes.AddRange(_invalidIndexes[key]);
                if (columnIndexes.Count == _csvConnectionString.Columns.Count) { break; }
            }

            System.Collections.Generic.HashSet<string> uniqueNames = new System.Collections.Generic.HashSet<string>();
            foreach (int index in columnIndexes)
            {
                uniqueNames.Add(_csvConnectionString.Columns[index].Name);
            }

            return uniqueNames;
        }

        #region Init data

        private void InitializeDataSet()
        {
            // Nothing is read when the resource at Path does not exist, so the columns and
            // PreviewTable stay unset.
            if (!_csvCoreImplementation.ResourceProvider.IsExists(_csvConnectionString.Path))
            {
                return;
            }

            // Clearing raises a Reset on _columns, whose handler also empties the connection
            // string columns; the preview rebuild it triggers is skipped because _table is still
            // null.
            ClearColumns();
            // When reading fails an empty list comes back, so no columns are added and
            // CreateDataTable returns an empty table.
            var csvColumns = GetColumns();
            var columns = csvColumns.Select(x => x.Name.ConvertToDataColumn())
                .ToArray();

            // The ItemAdded handler appends each new view model's Column to the connection string,
            // so the read in CreateDataTable uses these columns.
            _columns.AddRange(csvColumns
                .Select(x => new CsvColumnViewModel(x.Name.ConvertToCsvColumn(x.Type, _csvCoreImplementation)) ));

            // Fixed-width columns need a positive width, so missing or zero widths become the minimum
            // of 1.
            if (_dataType == CsvDataType.Fixed)
            {
                _columns.Where(c => c.Width == null || c.Width == 0)
                    .ForEach(c => c.Width = MinColumnWidth);
            }

            // Setting PreviewTable makes it non-null, which enables the rebuild in
            // UpdatePreviewTable for later edits.
            PreviewTable = CreateDataTable(columns);
        }

        #endregion Init data

        #region Columns

        internal bool HasNoError()
        {
            return _hasNoError;
        }

        /// <summary>
        /// Maps a preview row index to the column indexes whose value failed conversion; it is
        /// cleared and refilled on each preview build.
        /// </summary>
        internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.HashSet<int>> InvalidIndexes => _invalidIndexes;

        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.HashSet<int>> _invalidIndexes = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.HashSet<int>>();

        public CsvConnectionString Builder => _csvConnectionString;

        private void SubscribeOnModelChanges()
        {
            _columns.ListChanged += OnColumnsListChanged;
            _columns.AddingNew += OnColumnsAddingNew;
        }

        /// <summary>
        /// Supplies the object for a row added through the list: the next generated name after the
        /// existing ones, plus the minimum width for fixed-width data. With an empty list
        /// GenerateColumnName returns an empty string, so the name is empty.
        /// </summary>
        private void OnColumnsAddingNew(object sender, AddingNewEventArgs e)
        {
            CsvColumnViewModel newColumn = new CsvColumnViewModel();
            newColumn.Name = GenerateColumnName(_columns.Select(x => x?.Name));

            if (_dataType == CsvDataType.Fixed)
            {
                newColumn.Width = MinColumnWidth;
            }

            e.NewObject = newColumn;
        }

        /// <summary>
        /// Mirrors each list edit into _csvConnectionString.Columns at the same index and then
        /// rebuilds the preview.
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
                    if(String.IsNullOrWhiteSpace(_columns[e.NewIndex].Column.Name))
                    {
                        // A fixed-width column with a blank name is dropped; for other data a blank
                        // name is replaced with a generated one.
                        if(_dataType == CsvDataType.Fixed)
                        { 
                             // RemoveAt raises ItemDeleted, which re-enters this handler to drop
                             // the column from the connection string as well.
                             _columns.RemoveAt(e.NewIndex); 
                        }
                        else
                        {
                            _columns[e.NewIndex].Column.Name = GenerateColumnName(_columns.Select(x => x?.Name));
                        }
                    }
                    break;
            }

            // Runs for every change type, including those not handled above.
            UpdatePreviewTable();
        }

        #endregion Columns

        #region DataSet

        public BindingList<CsvColumnViewModel> Columns => _columns;

        /// <summary>
        /// Does nothing until the first preview exists. After that it renames the connection string
        /// columns and rebuilds the preview from the view models' columns.
        /// </summary>
        private void UpdatePreviewTable()
        {
            if ((_table == null) || (_csvConnectionString == null))
            {
                return;
            }

            UpdateCsvConnectionStringColumns(_csvConnectionString);

            var columns = _columns.Select(x => x.Column.ConvertToDataColumn())
                .ToArray();

            PreviewTable = CreateDataTable(columns);
        }

        private DataTable CreateDataTable(DataColumn[] columns)
        {
            DataTable dataTable = new DataTable();
            if(!_hasNoError)
            {
                return dataTable;
            }

            // The declared types are saved and every column is switched to String so the reader
            // hands back raw text; each value is then converted to its saved type, and the finally
            // block restores the types.
            CsvConnectionString.ColumnType[] types = null;
            try
            {
                types = SetCsvConnectionStringColumnTypesToString();

                using (var reader = new CsvDataReader(_csvConnectionString.ToString(), _csvCoreImplementation.ResourceProvider.OpenRead))
                {
                    dataTable.Columns.AddRange(columns);
                    int i = 0;
                    _invalidIndexes?.Clear();
                    // The preview stops at 20 rows or at the end of the data.
                    while (dataTable.Rows.Count < 20 && reader.Read())
                    {
                        DataRow row = dataTable.NewRow();
                        System.Collections.Generic.HashSet<int> ids = new System.Collections.Generic.HashSet<int>();
                        for (int j = 0; j < dataTable.Columns.Count; j++)
                        {
                            // types[j] relies on the table columns lining up by index with the
                            // connection string columns.
                            if (!TryGetValue(reader.GetValue(j), types[j], out var result))
                            {
                                ids.Add(j);
                            }

                            // A failed cell still gets a value, the error text from TryGetValue;
                            // for example "12x" in a column whose type maps to Int32 shows that
                            // text and puts j into the row's invalid set.
                            row[j] = result;
                        }

                        dataTable.Rows.Add(row);
                        if (ids.Count > 0)
                        {
                            // i counts the rows read, so it equals the row's index in dataTable.
                            SetInvalidIndexes(i, ids);
                        }

                        i++;
                    }
                }
            }
            catch
            {
                // Any failure during the read discards the partial preview and blocks later
                // previews through _hasNoError.
                ShowError(DataBindingWizardResources.CSVDataSetError, DataBindingWizardResources.CSVInvalidDataSetParameters);

                _hasNoError = false;
                return new DataTable();
            }
            finally
            {
                // Runs before either return, so the declared types are restored after both success
                // and failure.
                if (types != null && types.Count() > 0)
                {
                    SetColumnsTypeToCsvConnectionString(types);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// The alert is shown only when both texts are non-blank and an alert manager exists; the
        /// title is always the CSV data set error title.
        /// </summary>
        internal void ShowError(string header, string details)
        {
            if (!String.IsNullOrWhiteSpace(header) && !String.IsNullOrWhiteSpace(details)
                && _alertManager != null)
            {
                _alertManager.ShowError(DataBindingWizardResources.CSVDataSetErrorTitle, header, details);
            }
        }

        /// <summary>
        /// Merges a row's failing column indexes into _invalidIndexes; a new row stores the given
        /// set itself, not a copy, and CreateDataTable passes a fresh set for each row.
        /// </summary>
        internal void SetInvalidIndexes(int rowIndex, System.Collections.Generic.HashSet<int> columnIndexes)
        {
            if (rowIndex < 0 || columnIndexes.Count < 0)
            {
                return;
            }

            if (_invalidIndexes == null)
            {
                _invalidIndexes = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.HashSet<int>>();
            }

            if (_invalidIndexes.ContainsKey(rowIndex))
            {
                _invalidIndexes[rowIndex].AddRange(columnIndexes);
            }
            else
            {
                _invalidIndexes.Add(rowIndex, columnIndexes);
            }
        }

        /// <summary>
        /// Tries to convert value from csv data reader to object with column type
        /// </summary>
        /// <returns>
        /// Returns true if value parsed successfully
        /// </returns>
        internal bool TryGetValue(object csvValue, CsvConnectionString.ColumnType columnType, out object value)
        {
            // NullReferenceException protection
            if (csvValue == null)
            {
                // A missing value counts as valid and shows as an empty string.
                value = string.Empty;
                return true;
            }

            // The column type is mapped to a CLR type, and Convert.ChangeType throwing, as for
            // "12x" to Int32, yields the error text and false.
            var trgtType = columnType.ConvertToSystemType();

            try
            {
                value = Convert.ChangeType(csvValue, trgtType);
            }
            catch
            {
                value = DataBindingWizardResources.CsvTypeErrorText;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Saves each column's declared type by index and sets the column to String;
        /// SetColumnsTypeToCsvConnectionString must be called afterwards to put them back.
        /// </summary>
        private CsvConnectionString.ColumnType[] SetCsvConnectionStringColumnTypesToString()
        {
            if (_csvConnectionString == null)
            {
                throw new ArgumentException("_csvConnectionString");
            }

            CsvConnectionString.ColumnType[] types = new CsvConnectionString.ColumnType[_csvConnectionString.Columns.Count];
            for (int i = 0; i < _csvConnectionString.Columns.Count; i++)
            {
                types[i] = _csvConnectionString.Columns[i].Type;
                _csvConnectionString.Columns[i].Type = CsvConnectionString.ColumnType.String;
            }

            return types;
        }

        /// <summary>
        /// Writes the saved types back by index, so the array must have one entry per column, as
        /// produced from the same column list.
        /// </summary>
        private void SetColumnsTypeToCsvConnectionString(CsvConnectionString.ColumnType[] types)
        {
            if (_csvConnectionString == null
                || types == null || types.Length == 0 || _csvConnectionString.Columns.Count <= 0)
            {
                throw new ArgumentException(DataBindingWizardResources.CSVColumnInvalidParameters);
            }
            for (int i = 0; i < _csvConnectionString.Columns.Count; i++)
            {
                _csvConnectionString.Columns[i].Type = types[i];
            }
        }

        #endregion DataSet

        #region Calculation of columns based on data

        /// <summary>
        /// On failure this shows the alert, clears _hasNoError and returns an empty list; on
        /// success it sets _hasNoError back to true.
        /// </summary>
        private System.Collections.Generic.IEnumerable<CsvColumn> GetColumns()
        {
            System.Collections.Generic.IEnumerable<CsvColumn> columns = new System.Collections.Generic.List<CsvColumn>();
            try
            {
                using (var reader = new CsvDataReader(_csvConnectionString.ToString(), _csvCoreImplementation.ResourceProvider.OpenRead))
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
        /// Builds one column for each reader field, up to 500. With headers the reader's field type
        /// is kept, and without headers every column is a string. Names go through
        /// LocalizeDefaultColumnName with the preview column count (0 before a preview exists) and
        /// the current view model count, and are then repaired by UpdateInvalidColumns.
        /// </summary>
        private System.Collections.Generic.IEnumerable<CsvColumn> CalculateColumns(CsvDataReader reader)
        {
            System.Collections.Generic.List<CsvColumn> columns = new System.Collections.Generic.List<CsvColumn>();

            int rows = Math.Min(500, reader.FieldCount);
            for (int i = 0; i < rows; i++)
            {
                Type trgtType = _csvConnectionString.HasHeaders ? reader.GetFieldType(i) : typeof(string);
                CsvColumn column = new CsvColumn(_csvCoreImplementation.LocalizeDefaultColumnName(reader.GetName(i), _csvConnectionString, (PreviewTable == null ? 0 : PreviewTable.Columns.Count), _columns.Count)
                    , trgtType);

                columns.Add(column);
            }

            return UpdateInvalidColumns(columns);
        }

        /// <summary>
        /// The comparison ignores case, and the column itself is counted once, so a second match
        /// means a duplicate.
        /// </summary>
        private bool ContainsColumnDuplicates(System.Collections.Generic.IEnumerable<CsvColumn> columns, CsvColumn column)
        {
            if (column == null || columns == null || columns.Count() <= 0)
            {
                return false;
            }
            int duplicatesCount = 0;
            foreach (var col in columns)
            {
                if (col.Name.ToLower() == column.Name.ToLower())
                {
                    duplicatesCount++;
                }
                if (duplicatesCount > 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each pass renames the first column that has a blank or duplicate name to a generated
        /// name and resets its type to string, repeating until none is left; with "A" and "a",
        /// neither matching DefaultColumnNameRegex, "A" becomes Column1 and then "a" is unique.
        /// </summary>
        private System.Collections.Generic.IEnumerable<CsvColumn> UpdateInvalidColumns(System.Collections.Generic.IEnumerable<CsvColumn> columns)
        {
            if (columns == null || columns.Count() <= 0)
            {
                return columns;
            }

            CsvColumn invalidColumn = null;
            do
            {
                invalidColumn = columns.FirstOrDefault(x => string.IsNullOrWhiteSpace(x?.Name) || ContainsColumnDuplicates(columns, x));
                if (invalidColumn != null)
                {
                    invalidColumn.Name = GenerateColumnName(columns.Select(x => x.Name));
                    invalidColumn.Type = typeof(string);
                }
            }
            while (invalidColumn != null);

            return columns;
        }

        /// <summary>
        /// Returns "Column" plus one more than the largest number among names matching
        /// DefaultColumnNameRegex, or Column1 if none match; null or empty input gives an empty
        /// string. NumericStringComparer ranks Column10 above Column9, so if both match the result
        /// is Column11.
        /// </summary>
        internal string GenerateColumnName(System.Collections.Generic.IEnumerable<string> names)
        {
            if (names == null || names.Count() <= 0)
            {
                return string.Empty;
            }

            int value = 1;
            string maxName = names.Where(x => x != null && CsvCoreImplementation.DefaultColumnNameRegex.IsMatch(x))
                .OrderByDescending(x => x, new NumericStringComparer())
                .FirstOrDefault();

            if (maxName != null)
            {
                value = Convert.ToInt32(maxName.Substring("Column".Length, maxName.Length - "Column".Length)) + 1;
            }

            return "Column" + value.ToString();
        }

        #endregion Calculation of columns based on data

        /// <summary>
        /// Replaces each connection string column name with the entry at the same index from
        /// GenerateColumnNames, so that result needs at least as many entries as there are columns.
        /// </summary>
        private void UpdateCsvConnectionStringColumns(CsvConnectionString connectionString)
        {
            var csvColumnNames = connectionString.Columns.Select(x => x.Name).ToArray();
            var localizedColumnName = _csvCoreImplementation.GenerateColumnNames(CommonResources.CsvColumnDefaultName, csvColumnNames).ToArray();
            for (int i = 0; i < connectionString.Columns.Count; i++)
            {
                connectionString.Columns[i].Name = localizedColumnName[i];
            }
        }

        #region DataSet
        private void ClearColumns()
        {
            _columns?.Clear();
            _csvConnectionString?.Columns.Clear();
        }

        /// <summary>
        /// While this is null, UpdatePreviewTable skips rebuilding.
        /// </summary>
        public DataTable PreviewTable
        {
            get => _table;
            set => SetProperty(() => PreviewTable, ref _table, value);
        }

        public CsvDataType DataType
        {
            get => _dataType;
            set => SetProperty(() => DataType, ref _dataType, value);
        }

        #endregion DataSet

        /// <summary>
        /// Returns every ColumnType value.
        /// </summary>
        public Array GetAllowedTypes()
        {
            return Enum.GetValues(typeof(CsvConnectionString.ColumnType));
        }

        /// <summary>
        /// The mutable name and type let UpdateInvalidColumns repair inferred columns in place.
        /// </summary>
        private sealed class CsvColumn
        {
            public CsvColumn(string name, Type type)
            {
                Name = name;
                Type = type;
            }

            internal string Name { get; set; }

            internal Type Type { get; set; }
        }

        /// <summary>
        /// Orders names by the integer after the first "Column".Length characters and throws
        /// ArgumentException when the rest does not parse; in GenerateColumnName it only receives
        /// names already filtered by DefaultColumnNameRegex.
        /// </summary>
        private class NumericStringComparer : System.Collections.Generic.IComparer<string>
        {
            public int Compare(string x, string y)
            {
                bool isXvalid = Int32.TryParse(x.Substring("Column".Length), out int xValue);
                bool isYvalid = Int32.TryParse(y.Substring("Column".Length), out int yValue);

                if (!isXvalid)
                {
                    throw new ArgumentException(nameof(x));
                }
                if (!isYvalid)
                {
                    throw new ArgumentException(nameof(y));
                }
                return xValue.CompareTo(yValue);
            }
        }
    }
}
