/*
 * Backs a CSV data-set editor. On construction it reads the CSV once to infer columns, wraps each
 * one in a view model in a binding list, and builds a preview table of up to 20 rows. Edits to
 * that list are copied into the connection string's column list by the ListChanged handler, which
 * then rebuilds the preview. While a preview is read, the connection string's column types are
 * switched to String so the reader returns text; each cell is then converted to its saved type,
 * failures are recorded per row and column, and the types are restored. A failed read clears an
 * error flag, after which previews come back empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ColumnType = CsvConnectionString.ColumnType;

    internal class CsvDataSourceModel : DataSetViewModel
    {
        /// <summary>
        /// Width given to fixed-width columns that have none or zero, both when loading and when a
        /// row is added.
        /// </summary>
        public const int MinColumnWidth = 1;

        private CsvConnectionString _csvConnectionString;
        private ICsvCore _csvCoreImplementation;
        private CsvDataType _dataType;
        private BindingList<CsvColumnViewModel> _columns = new BindingList<CsvColumnViewModel>();
        /// <summary>
        /// Maps a preview row index to the indexes of the columns whose value failed conversion in
        /// that row; it is rebuilt on every preview and read by GetInvalidColumnNames.
        /// </summary>
        private Dictionary<int, HashSet<int>> _invalidIndexes = new Dictionary<int, HashSet<int>>();
        /// <summary>
        /// Called with (dialog title, error title, message); see ShowError.
        /// </summary>
        private Action<string, string, string> _showErrorAction;
        private DataTable _table;
        /// <summary>
        /// Cleared when reading the CSV throws; while false, CreateDataTable returns an empty table
        /// without opening the file.
        /// </summary>
        private bool _hasNoError;

        public CsvDataSourceModel(IServiceProvider serviceProvider, CsvConnectionString connectionStirng,
            CsvDataType dataType, Action<string, string, string> showErrorAction, ParentViewModel viewSource)
            : base(viewSource)
        {
            _showErrorAction = showErrorAction ?? throw new ArgumentNullException("showErrorAction");
            if (serviceProvider == null)
                throw new ArgumentNullException(nameof(serviceProvider));

            _csvConnectionString = connectionStirng ?? throw new ArgumentNullException(nameof(connectionStirng));
            // If the provider has no ResourceLocator, the as cast yields null and that is what the
            // core implementation receives.
            _csvCoreImplementation = new CsvCoreImplementation(serviceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator);
            _dataType = dataType;
            _hasNoError = true;
            // Handlers are attached before InitializeDataSet fills _columns, because added items
            // reach the connection string's column list only through OnColumnsListChanged.
            SubscribeOnModelChanges();
            InitializeDataSet();
        }

        /// <summary>
        /// Unions the invalid column indexes of every flagged row, stopping early once all columns
        /// are flagged, then maps them to names. For example, {0:{1}, 3:{1,2}} gives indexes {1,2}
        /// and the names of columns 1 and 2; with nothing flagged, the result is an empty set.
        /// </summary>
        public IEnumerable<string> GetInvalidColumnNames()
        {
            if (_invalidIndexes == null || _invalidIndexes.Count <= 0 || _csvConnectionString == null ||
                _csvConnectionString.Columns.Count <= 0)
                return new HashSet<string>();

            HashSet<int> setInvalidColumnsIndexes = new HashSet<int>();
            foreach (var indexes in _invalidIndexes.Keys)
            {
                setInvalidColumnsIndexes.AddRange(_invalidIndexes[indexes]);
                if (setInvalidColumnsIndexes.Count == _csvConnectionString.Columns.Count)
                    break;
            }

            HashSet<string> unresolvedColumns = new HashSet<string>();
            foreach (int columnIndex in setInvalidColumnsIndexes)
                unresolvedColumns.Add(_csvConnectionString.Columns[columnIndex].Name);

            return unresolvedColumns;
        }

        private void InitializeDataSet()
        {
            // If the file is missing, no columns are loaded and PreviewTable stays null, which
            // also makes UpdatePreviewTable do nothing.
            if (!_csvCoreImplementation.ResourceProvider.IsExists(_csvConnectionString.Path))
            {
                return;
            }

            // Clearing _columns raises Reset, so the connection string's columns are emptied as
            // well.
            ClearColumns();
            var columns = GetColumns();
            // The preview's DataColumns are built from the inferred names only, while each view
            // model below also receives the inferred type.
            var datatableColumns = columns.Select(columnInfo => ColumnTypeConverter.ConvertToDataColumn(columnInfo.Name)).ToArray();

            _columns.AddRange(columns.Select(columnInfo => new CsvColumnViewModel(ColumnTypeConverter.ConvertToCsvColumn(columnInfo.Name, columnInfo.Type, _csvCoreImplementation))));

            if (_dataType == CsvDataType.Fixed)
            {
                // Fixed-width columns need a positive width; missing or zero widths become 1.
                _columns.Where(a => !a.Width.HasValue || a.Width == 0).ForEach(a => a.Width = MinColumnWidth);
            }

            // After this, PreviewTable is non-null, so later list changes rebuild it through
            // UpdatePreviewTable.
            PreviewTable = CreateDataTable(datatableColumns);
        }

        internal bool HasNoError()
        {
            return _hasNoError;
        }

        internal Dictionary<int, HashSet<int>> InvalidIndexes { get => _invalidIndexes; }

        public CsvConnectionString Builder
        {
            get
            {
                return _csvConnectionString;
            }
        }

        private void SubscribeOnModelChanges()
        {
            _columns.ListChanged += OnColumnsListChanged;
            _columns.AddingNew += OnColumnsAddingNew;
        }

        /// <summary>
        /// Supplies the object that BindingList.AddNew inserts: it gets the next ColumnN name, and
        /// in fixed mode a width of 1. For example, existing Column1 and Column4 give Column5.
        /// </summary>
        private void OnColumnsAddingNew(object sender, AddingNewEventArgs e)
        {
            var column = new CsvColumnViewModel
            {
                Name = GenerateColumnName(_columns.Select(cb => cb?.Name)),
            };

            if (_dataType == CsvDataType.Fixed)
                column.Width = MinColumnWidth;

            e.NewObject = column;
        }

        /// <summary>
        /// Keeps the connection string's columns in step with _columns by position, then rebuilds
        /// the preview for every change type.
        /// </summary>
        private void OnColumnsListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    _csvConnectionString.Columns.Add(_columns[e.NewIndex].Column);
                    break;
                case ListChangedType.ItemDeleted:
                    // Deletions use the same index in both lists, so the two lists must stay in
                    // the same order.
                    _csvConnectionString.Columns.RemoveAt(e.NewIndex);
                    break;
                case ListChangedType.Reset:
                    _csvConnectionString.Columns.Clear();
                    break;
                case ListChangedType.ItemChanged:
                    // A blank name is not kept. In fixed mode the column is dropped, and in
                    // delimited mode it gets a generated ColumnN name.
                    if (string.IsNullOrWhiteSpace(_columns[e.NewIndex].Column.Name))
                    {
                        if (_dataType == CsvDataType.Fixed)
                        {
                            // RemoveAt raises ItemDeleted, which re-enters this handler, removes
                            // the matching connection string column and refreshes the preview.
                            _columns.RemoveAt(e.NewIndex);
                            break;
                        }
                        else
                        {
                            _columns[e.NewIndex].Column.Name = GenerateColumnName(_columns.Select(by => by?.Name));
                        }
                    }
                    break;
            }
            UpdatePreviewTable();
        }

        public BindingList<CsvColumnViewModel> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Does nothing until a preview exists. Otherwise it normalizes the connection string's
        /// column names, then rebuilds the preview from the current view-model columns.
        /// </summary>
        private void UpdatePreviewTable()
        {
            if (_table == null || _csvConnectionString == null)
                return;

            UpdateCsvConnectionStringColumns(_csvConnectionString);
            var datatableColumns = _columns.Select(a => ColumnTypeConverter.ConvertToDataColumn(a.Column)).ToArray();
            PreviewTable = CreateDataTable(datatableColumns);
        }

        /// <summary>
        /// Reads at most 20 rows, filling each cell with its converted value or an error text, and
        /// records every failed cell in _invalidIndexes.
        /// </summary>
        private DataTable CreateDataTable(DataColumn[] dataTableColumns)
        {
            DataTable dataTable = new DataTable();
            if (!_hasNoError)
                return dataTable;

            ColumnType[] csvColumnsTypes = null;

            try
            {
                // Types are switched to String before the reader is created from the connection
                // string, so the reader returns text and the conversion to each saved type happens
                // per cell in TryGetValue.
                csvColumnsTypes = SetCsvConnectionStringColumnTypesToString();
                using (var reader = new CsvDataReader((_csvConnectionString.ToString()), _csvCoreImplementation.ResourceProvider.OpenRead))
                {
                    dataTable.Columns.AddRange(dataTableColumns);
                    int currentRowIndex = 0;
                    // The map is emptied for each preview so that flags from an earlier read don't
                    // remain.
                    _invalidIndexes?.Clear();
                    while (dataTable.Rows.Count < 20 && reader.Read())
                    {
                        DataRow dataRow = dataTable.NewRow();
                        HashSet<int> rowInvalidColumnsIndexes = new HashSet<int>();
                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            // Preview column i is paired with the type saved for connection string
                            // column i, so both lists must be in the same order.
                            if (!TryGetValue(reader.GetValue(i), csvColumnsTypes[i], out object value))
                                rowInvalidColumnsIndexes.Add(i);

                            // A cell that failed still gets a value, namely the type-error text
                            // set by TryGetValue.
                            dataRow[i] = value;
                        }
                        dataTable.Rows.Add(dataRow);
                        if (rowInvalidColumnsIndexes.Count > 0)
                            SetInvalidIndexes(currentRowIndex, rowInvalidColumnsIndexes);
                        currentRowIndex++;
                    }
                }
            }
            catch
            {
                // On any failure the error is shown, the error flag blocks later previews and an
                // empty table is returned; the finally block still restores the types.
                ShowError(DataBindingWizardResources.CSVDataSetError, DataBindingWizardResources.CSVInvalidDataSetParameters);
                _hasNoError = false;
                return new DataTable();
            }
            finally
            {
                // Restoring runs after both success and failure, whenever types were saved for at
                // least one column.
                if (csvColumnsTypes != null && csvColumnsTypes.Count() > 0)
                    SetColumnsTypeToCsvConnectionString(csvColumnsTypes);
            }

            return dataTable;
        }

        /// <summary>
        /// The dialog title is always CSVDataSetErrorTitle; the call is skipped when the title or
        /// message is blank.
        /// </summary>
        internal void ShowError(string title, string message)
        {
            if (string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(message) || _showErrorAction == null)
                return;

            _showErrorAction(DataBindingWizardResources.CSVDataSetErrorTitle, title, message);
        }

        /// <summary>
        /// Merges into an existing row entry; a new row stores the passed set itself.
        /// </summary>
        internal void SetInvalidIndexes(int rowIndex, HashSet<int> columnIndexes)
        {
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
        /// A null value counts as valid and becomes an empty string. Otherwise Convert.ChangeType
        /// converts it to the column's system type, and any exception gives the error text and
        /// false. For example, "abc" for an integer column fails.
        /// </summary>
        internal bool TryGetValue(object value, ColumnType columnType, out object result)
        {
            if (value == null)
            {
                result = string.Empty;
                return true;
            }

            try
            {
                result = Convert.ChangeType(value, ColumnTypeConverter.ConvertToSystemType(columnType));
            }
            catch
            {
                result = DataBindingWizardResources.CsvTypeErrorText;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the original types in column order and leaves every column typed String. It must
        /// be followed by SetColumnsTypeToCsvConnectionString.
        /// </summary>
        private ColumnType[] SetCsvConnectionStringColumnTypesToString()
        {
            if (_csvConnectionString == null)
                throw new ArgumentException(nameof(_csvConnectionString));

            var csvColumnsTypes = new ColumnType[_csvConnectionString.Columns.Count];

            for (int i = 0; i < _csvConnectionString.Columns.Count; i++)
            {
                csvColumnsTypes[i] = _csvConnectionString.Columns[i].Type;
                _csvConnectionString.Columns[i].Type = ColumnType.String;
            }

            return csvColumnsTypes;
        }

        /// <summary>
        /// Writes the saved types back by index and throws when there are no columns or no saved
        /// types.
        /// </summary>
        private void SetColumnsTypeToCsvConnectionString(ColumnType[] csvCoulumnsTypes)
        {
            if (_csvConnectionString == null || csvCoulumnsTypes == null || csvCoulumnsTypes.Length == 0 || _csvConnectionString.Columns.Count <= 0)
                throw new ArgumentException(DataBindingWizardResources.CSVColumnInvalidParameters);

            for (int i = 0; i < _csvConnectionString.Columns.Count; i++)
                _csvConnectionString.Columns[i].Type = csvCoulumnsTypes[i];
        }

        /// <summary>
        /// On failure it shows the error, clears the error flag and returns an empty list; on
        /// success it sets the flag again.
        /// </summary>
        private IEnumerable<CsvColumnInfo> GetColumns()
        {
            IEnumerable<CsvColumnInfo> columns = new List<CsvColumnInfo>();
            try
            {
                using (var reader = new CsvDataReader(_csvConnectionString.ToString(), _csvCoreImplementation.ResourceProvider.OpenRead))
                    columns = CalculateColumns(reader);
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
        /// The reader's field type is used only when the file has headers. Names come from
        /// LocalizeDefaultColumnName, given the current preview and view-model column counts, and
        /// are then repaired by UpdateInvalidColumns.
        /// </summary>
        private IEnumerable<CsvColumnInfo> CalculateColumns(CsvDataReader reader)
        {
            var columns = new List<CsvColumnInfo>();
            var columnCount = Math.Min(500, reader.FieldCount); // now the maximum column count is 500 in Csv Data

            for (var i = 0; i < columnCount; i++)
            {
                // If there are no headers then we need to set up the column type as string
                var columnType = _csvConnectionString.HasHeaders ? reader.GetFieldType(i) : typeof(string);
                var newColumn = new CsvColumnInfo(_csvCoreImplementation.LocalizeDefaultColumnName(reader.GetName(i), _csvConnectionString, PreviewTable == null ? 0 : PreviewTable.Columns.Count, _columns.Count),
                    columnType);
                columns.Add(newColumn);
            }

            return UpdateInvalidColumns(columns);
        }

        /// <summary>
        /// Names are compared case-insensitively, and the given column counts itself. So the result
        /// is true only when its name occurs at least twice, as with "Name" and "name".
        /// </summary>
        private bool ContainsColumnDuplicates(IEnumerable<CsvColumnInfo> columns, CsvColumnInfo column)
        {
            if (column == null || columns == null || columns.Count() <= 0)
                return false;

            int duplicateNamesCount = 0;
            foreach(var c in columns)
            {
                if(c.Name.ToLower() == column.Name.ToLower())
                    duplicateNamesCount++;
                if(duplicateNamesCount > 1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Each pass renames the first column whose name is blank or duplicated to the next ColumnN
        /// and types it as string, until none is left. For example, "A","a" becomes "Column1","a".
        /// </summary>
        private IEnumerable<CsvColumnInfo> UpdateInvalidColumns(IEnumerable<CsvColumnInfo> columns)
        {
            if (columns == null || columns.Count() <= 0)
                return columns;

            CsvColumnInfo invalidColumn = null;
            do
            {
                invalidColumn = columns.FirstOrDefault(cm => string.IsNullOrWhiteSpace(cm?.Name) || ContainsColumnDuplicates(columns, cm));
                if (invalidColumn != null)
                {
                    invalidColumn.Name = GenerateColumnName(columns.Select(cc => cc.Name));
                    invalidColumn.Type = typeof(string);
                }
            }
            while (invalidColumn != null);

            return columns;
        }

        /// <summary>
        /// Takes the highest name accepted by DefaultColumnNameRegex, ordered by number, and
        /// returns Column plus that number plus one, or Column1 if none match. Column2 and Column10
        /// give Column11. An empty sequence returns an empty string.
        /// </summary>
        internal string GenerateColumnName(IEnumerable<string> columnNames)
        {
            if (columnNames == null || columnNames.Count() <= 0)
            {
                return string.Empty;
            }

            int count = 1;
            var last = columnNames
                .Where(cc => cc != null && CsvCoreImplementation.DefaultColumnNameRegex.IsMatch(cc))
                .OrderByDescending(cd => cd, new ColumnNameComparer()).FirstOrDefault();

            if (last != null)
            {
                count = Convert.ToInt32(last.Substring("Column".Length, last.Length - "Column".Length)) + 1;
            }

            return "Column" + count.ToString();
        }

        /// <summary>
        /// Renames each connection string column, by position, to the name GenerateColumnNames
        /// gives for the default name and the current names.
        /// </summary>
        private void UpdateCsvConnectionStringColumns(CsvConnectionString csvConnectionString)
        {
            var columnsNames = csvConnectionString.Columns.Select(cd => cd.Name).ToArray();
            var newColumns = _csvCoreImplementation.GenerateColumnNames(CommonResources.CsvColumnDefaultName, columnsNames).ToArray();

            for (int i = 0; i < csvConnectionString.Columns.Count; i++)
                csvConnectionString.Columns[i].Name = newColumns[i];
        }

        private void ClearColumns()
        {
            if (_columns != null)
                _columns.Clear();

            if (_csvConnectionString != null)
                _csvConnectionString.Columns.Clear();
        }

        public DataTable PreviewTable
        {
            get { return _table; }
            set
            {
                SetProperty(() => PreviewTable, ref _table, value);
            }
        }

        public CsvDataType DataType
        {
            get { return _dataType; }
            set
            {
                SetProperty(() => DataType, ref _dataType, value);
            }
        }

        /// <summary>
        /// Every ColumnType value, offered as the choices for a column's type.
        /// </summary>
        public Array GetAllowedTypes()
        {
            return Enum.GetValues(typeof(ColumnType));
        }

        /// <summary>
        /// Name and Type are settable so UpdateInvalidColumns can repair entries in place.
        /// </summary>
        private sealed class CsvColumnInfo
        {
            public CsvColumnInfo(string name, Type type)
            {
                Name = name;
                Type = type;
            }

            internal string Name { get; set; }
            internal Type Type { get; set; }
        }

        /// <summary>
        /// Orders by the integer after "Column" and throws when either suffix is not an integer, so
        /// inputs must be filtered first, as GenerateColumnName does with the regex.
        /// </summary>
        private class ColumnNameComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                int valueX;
                bool parsedX = int.TryParse(x.Substring("Column".Length), out valueX);
                int valueY;
                bool parsedY = int.TryParse(y.Substring("Column".Length), out valueY);
                if (!parsedX)
                {
                    throw new ArgumentException(nameof(x));
                }

                if (!parsedY)
                {
                    throw new ArgumentException(nameof(y));
                }

                return valueX.CompareTo(valueY);
            }
        }
    }
}
