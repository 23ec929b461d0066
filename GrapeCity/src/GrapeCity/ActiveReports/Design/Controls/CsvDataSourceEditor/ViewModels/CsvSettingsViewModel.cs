/*
 * Backs the CSV data source editor. Each bindable property reads or writes the wrapped
 * CsvConnectionString, and every PropertyChanged except the one for PreviewTable reruns
 * UpdatePreview, which reads a capped sample of the file into PreviewTable and so sets OkEnabled.
 * Separators and the text qualifier are shown as keys of PredefinedValues but stored as the raw
 * characters those keys map to. The Columns binding list mirrors the connection string's column
 * list through its ListChanged handler, and GetFromPreview copies names and types from the preview
 * back into it. Switching DataType resets either the delimited settings or the column list, with
 * previews suppressed while several properties change at once.
 */
namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using BI.Data.DataProviders.Csv;
    using Core;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    internal class CsvSettingsViewModel : GrapeCity.ActiveReports.Design.Win.Internal.ViewModelBase
    {
        /// <summary>
        /// Maps display text from the resources to the raw characters stored in the connection
        /// string; the UI-facing properties hold the keys.
        /// </summary>
        public static class PredefinedValues
        {
            public static Dictionary<string, string> ColumnSeparators = new Dictionary<string, string> {
                { CommonResources.CsvColumnSeparators_Comma, "," },
                { CommonResources.CsvColumnSeparators_Semicolon, ";" },
                { CommonResources.CsvColumnSeparators_Tab, "\t" },
                { CommonResources.CsvColumnSeparators_Space, " " }
            };

            public static Dictionary<string, string> RowSeparators = new Dictionary<string, string> {
                { CommonResources.CsvRowSeparator_CRLF, "\r\n" },
                { CommonResources.CsvRowSeparator_CR, "\r" },
                { CommonResources.CsvRowSeparator_LF, "\n" }
            };

            public static Dictionary<string, string> TextQualifiers = new Dictionary<string, string> {
                { CommonResources.CsvTextQualifiers_Quotes, "\"" },
                { CommonResources.CsvTextQualifiers_SingleQuotes, "'" }
            };
        }

        /// <summary>
        /// Width given to columns in fixed-width mode; GetFromPreview also uses it for columns it
        /// creates outside delimited mode.
        /// </summary>
        public const int MinColumnWidth = 1;

        private ICsvCore _csvCoreImplementation;
        /// <summary>
        /// While _supressPreview is true, UpdatePreview returns at once; it is set around batches
        /// of property changes so that only the final state is previewed.
        /// </summary>
        private bool _supressPreview;
        private bool _getFromPreviewEnabled;
        private bool _okEnabled;

        private readonly CsvConnectionString _csvConnectionString;
        private const uint _startsRowDefaultValue = 1;
        public CsvSettingsViewModel(CsvConnectionString csvConnectionString, ResourceLocator resourceLocator = null)
        {
            if (csvConnectionString == null)
                throw new ArgumentNullException(nameof(csvConnectionString));

            _csvCoreImplementation = new CsvCoreImplementation(resourceLocator);

            _csvConnectionString = csvConnectionString;

            // Stored raw values become display keys: a value with no key, such as a custom
            // separator, is kept as is, and null becomes empty.
            _columnSeparator = GetPredefinedKey(csvConnectionString.ColumnsSeparator, PredefinedValues.ColumnSeparators);
            _rowSeparator = GetPredefinedKey(csvConnectionString.RowsSeparator, PredefinedValues.RowSeparators);
            _textQualifier = GetPredefinedKey(csvConnectionString.TextQualifier, PredefinedValues.TextQualifiers);


            // No columns, or only zero-width ones, means delimited data. Delimited goes through
            // the setter, which fills in default separators when _dataType doesn't already hold
            // Delimited. Fixed is written to the field directly, so existing column widths are not
            // reset to 1.
            if (_csvConnectionString.Columns.Count == 0 || _csvConnectionString.Columns.All(c => c.Width == 0)) {
                DataType = CsvDataType.Delimited;
            }
            else {
                _dataType = CsvDataType.Fixed;
            }

            // InitializeCsvColumns wraps the existing columns before attaching its ListChanged
            // handler, so they are not appended to the connection string a second time.
            InitializeCsvColumns();
            UpdatePreview();
            // Any property change except PreviewTable refreshes the preview. PreviewTable is
            // excluded because UpdatePreview sets it, and reacting to it would recurse.
            PropertyChanged += (sender, e) => {
                if (e.PropertyName != nameof(PreviewTable)) {
                    UpdatePreview();
                }
            };

            // Assigned after the handler is attached, so switching it on also reruns the preview.
            GetFromPreviewEnabled = !string.IsNullOrEmpty(_csvConnectionString.Path)
                                    && ResourceProvider.IsExists(_csvConnectionString.Path);
        }


        private readonly BindingList<CsvColumnViewModel> _columns = new BindingList<CsvColumnViewModel>();
        private const int MinColumWidth = 1;

        private string _columnSeparator;
        private string _rowSeparator;
        private string _textQualifier;
        private CsvDataType _dataType;
        /// <summary>
        /// Cleared by GetFromPreview while it rebuilds the column list, so the list handler doesn't
        /// preview after every added column.
        /// </summary>
        private bool _updatePreviewNeeded = true;

        /// <summary>
        /// Replacing the provider changes where both existence checks and preview reads go.
        /// </summary>
        public ICsvResourceProvider ResourceProvider {
            get { return _csvCoreImplementation.ResourceProvider; }
            set { _csvCoreImplementation.ResourceProvider = value; }
        }

        public CsvConnectionString CsvConnectionString {
            get { return _csvConnectionString; }
        }

        public bool GetFromPreviewEnabled {
            get { return _getFromPreviewEnabled; }
            private set {
                if (_getFromPreviewEnabled != value) {
                    _getFromPreviewEnabled = value;
                    OnPropertyChanged(nameof(GetFromPreviewEnabled));
                }
            }
        }

        public bool OkEnabled {
            get { return _okEnabled; }
            private set {
                if (_okEnabled != value) {
                    _okEnabled = value;
                    OnPropertyChanged(nameof(OkEnabled));
                }
            }
        }

        public string Path {
            get {
                return _csvConnectionString.Path;
            }
            set {
                if (_csvConnectionString.Path != value) {
                    _csvConnectionString.Path = value;
                    // Clearing raises a Reset, which empties the connection string's column list
                    // as well, so columns from the old file are dropped.
                    _columns.Clear();
                    OnPropertyChanged(nameof(Path));

                    GetFromPreviewEnabled = !string.IsNullOrEmpty(_csvConnectionString.Path)
                                            && ResourceProvider.IsExists(_csvConnectionString.Path);
                }
            }
        }

        public Encoding Encoding {
            get {
                return _csvConnectionString.Encoding;
            }
            set {
                Encoding oldVal = _csvConnectionString.Encoding;
                // A change is counted when going from null to a value, or when the old value
                // differs from the new one (including a new null); null to null is not a change.
                if ((oldVal == null && value != null) || (oldVal != null && !oldVal.Equals(value))) {
                    _csvConnectionString.Encoding = value;
                    OnPropertyChanged(nameof(Encoding));
                }
            }
        }

        /// <summary>
        /// Shown 1-based while the connection string stores it 0-based: a stored 4 reads as 5.
        /// Setting 0 is raised to 1, which stores 0.
        /// </summary>
        public uint DataStartLine {
            get {
                return _csvConnectionString.DataStartLine + 1;
            }
            set {
                if (value < 1) {
                    value = 1;
                }
                uint dataStartLine = value - 1;

                if (_csvConnectionString.DataStartLine != dataStartLine) {
                    _csvConnectionString.DataStartLine = dataStartLine;
                    OnPropertyChanged(nameof(DataStartLine));
                }
            }
        }

        public BindingList<CsvColumnViewModel> Columns {
            get { return _columns; }
        }

        private void InitializeCsvColumns()
        {
            foreach (var csvColumn in _csvConnectionString.Columns) {
                _columns.Add(new CsvColumnViewModel(csvColumn));
            }

            // Keeps _csvConnectionString.Columns in step with _columns, relying on both holding
            // the same columns in the same order. Additions are appended, deletions use the same
            // index, and a Reset clears everything. Every list change, including those not handled
            // here, refreshes the preview unless GetFromPreview has turned that off.
            _columns.ListChanged += (sender, e) => {

                switch (e.ListChangedType) {
                    case ListChangedType.ItemAdded:
                        // The width is written to the wrapped column directly, bypassing
                        // CsvColumnViewModel.Width, so no PropertyChanged is raised for it.
                        if (DataType == CsvDataType.Fixed) {
                            // Fixed columns get the minimum width of 1.
                            _columns[e.NewIndex].Column.Width = MinColumWidth;
                        }
                        _csvConnectionString.Columns.Add(_columns[e.NewIndex].Column);
                        break;
                    case ListChangedType.ItemDeleted:
                        _csvConnectionString.Columns.RemoveAt(e.NewIndex);
                        break;
                    case ListChangedType.Reset:
                        _csvConnectionString.Columns.Clear();
                        break;
                    default:
                        break;
                }

                if (_updatePreviewNeeded) {
                    UpdatePreview();
                }
            };
        }


        public string ColumnsSeparator {
            get {
                return _columnSeparator;
            }
            set {
                if (_columnSeparator == value)
                    return;

                _columnSeparator = value;
                // The property holds the display key. The connection string gets the mapped
                // character, null for an empty key, or the text itself when it isn't a key; for
                // example, the tab key stores a tab character.
                _csvConnectionString.ColumnsSeparator = GetPredefinedValue(value, PredefinedValues.ColumnSeparators);
                OnPropertyChanged(nameof(ColumnsSeparator));
            }
        }

        public string RowSeparator {
            get {
                return _rowSeparator;
            }
            set {
                if (_rowSeparator == value)
                    return;

                _rowSeparator = value;
                // Same key-to-value mapping as ColumnsSeparator.
                _csvConnectionString.RowsSeparator = GetPredefinedValue(value, PredefinedValues.RowSeparators);
                OnPropertyChanged(nameof(RowSeparator));
            }
        }

        public CultureInfo Locale {
            get {
                // When no locale is set, the getter writes the current culture into the connection
                // string, so reading this property can change the stored settings.
                return _csvConnectionString.Locale ?? (_csvConnectionString.Locale = CultureInfo.CurrentCulture);
            }
            set {
                CultureInfo oldVal = _csvConnectionString.Locale;
                // Same null-aware change test as Encoding.
                if ((oldVal == null && value != null) || (oldVal != null && !oldVal.Equals(value))) {
                    _csvConnectionString.Locale = value;
                    OnPropertyChanged(nameof(Locale));
                }
            }
        }

        public bool JoinRowsSeparators {
            get {
                return _csvConnectionString.JoinRowsSeparators;
            }
            set {
                if (_csvConnectionString.JoinRowsSeparators != value) {
                    _csvConnectionString.JoinRowsSeparators = value;
                    OnPropertyChanged(nameof(JoinRowsSeparators));
                }
            }
        }
        public bool JoinColumnsSeparators {
            get {
                return _csvConnectionString.JoinColumnsSeparators;
            }
            set {
                if (_csvConnectionString.JoinColumnsSeparators != value) {
                    _csvConnectionString.JoinColumnsSeparators = value;
                    OnPropertyChanged(nameof(JoinColumnsSeparators));
                }
            }
        }

        public string TextQualifier {
            get {
                return _textQualifier;
            }
            set {
                if (_textQualifier == value)
                    return;

                _textQualifier = value;
                // Same key-to-value mapping as ColumnsSeparator.
                _csvConnectionString.TextQualifier = GetPredefinedValue(value, PredefinedValues.TextQualifiers);
                OnPropertyChanged(nameof(TextQualifier));
            }
        }

        public bool HasHeaders {
            get {
                return _csvConnectionString.HasHeaders;
            }
            set {
                if (_csvConnectionString.HasHeaders != value) {
                    _csvConnectionString.HasHeaders = value;
                    OnPropertyChanged(nameof(HasHeaders));
                }
            }
        }

        public CsvDataType DataType {
            get {
                return _dataType;
            }
            set {
                if (value == _dataType)
                    return;

                _dataType = value;

                // Fixed clears all delimiter settings and gives every column the minimum width.
                // Delimited drops all columns, which empties the connection string's list through
                // a Reset, and then fills in default separators.
                switch (value) {
                    case CsvDataType.Fixed:
                        ClearDelimitedValues();
                        _columns.ForEach(c => c.Width = MinColumWidth);
                        break;
                    case CsvDataType.Delimited:
                        _columns.Clear();
                        SetDefaultsToDelimited();
                        break;
                    default:
                        break;
                }
                // Raised after the settings are final, so these notifications preview the new mode
                // with its complete settings; AllowAddRemoveColumns depends on the mode and is
                // announced with it.
                OnPropertyChanged(nameof(DataType));
                OnPropertyChanged(nameof(AllowAddRemoveColumns));
            }
        }

        public bool AllowAddRemoveColumns {
            get {
                return _dataType == CsvDataType.Fixed;
            }
        }

        private DataTable _table;
        public DataTable PreviewTable {
            get { return _table; }
            set {
                _table = value;
                // OK is allowed only when a preview with at least one column exists; a null or
                // column-less table disables it.
                OkEnabled = (value != null && value.Columns.Count > 0);
                OnPropertyChanged(nameof(PreviewTable));
            }
        }

        internal void UpdatePreview()
        {
            // Nothing happens while previews are suppressed or when the file can't be found, so
            // PreviewTable keeps its last value.
            if (_supressPreview || !ResourceProvider.IsExists(Path))
                return;

            DataTable dt;
            // Works on a copy parsed from the connection string's text, so the generated names
            // below never reach the edited settings.
            var previewConnectionString = new CsvConnectionString(_csvConnectionString.ToString());
            var rawColumnNames = previewConnectionString.Columns.Select(a => a.Name).ToArray();
            // Empty column names are filled with generated ones based on the localized default
            // name before reading.
            var columnNames = _csvCoreImplementation.GenerateColumnNames(CommonResources.CsvColumnDefaultName, rawColumnNames).ToArray();
            for (int i = 0; i < previewConnectionString.Columns.Count; i++) {
                previewConnectionString.Columns[i].Name = columnNames[i];
            }

            // First attempt uses the user's settings, capped at MaxPreviewColCount columns and
            // MaxPreviewRowCount rows; any exception gives null.
            try {
                dt = GetPreviewData(previewConnectionString.ToString(),
                                    CsvCoreImplementation.MaxPreviewColCount,
                                    CsvCoreImplementation.MaxPreviewRowCount);
            }
            catch {
                dt = null;
            }

            // If that failed or returned no rows, a second attempt reads the same source with
            // headers off and a newline as both column and row separator. If that also fails, an
            // empty table is shown, which leaves OK disabled.
            if (dt == null || dt.Rows.Count == 0) {
                try {
                    var quickPreviewConnectionString = new CsvConnectionString(previewConnectionString.ToString()) {
                        HasHeaders = false,
                        ColumnsSeparator = "\n",
                        RowsSeparator = "\n"
                    };
                    dt = GetPreviewData(quickPreviewConnectionString.ToString(),
                                        CsvCoreImplementation.MaxPreviewColCount,
                                        CsvCoreImplementation.MaxPreviewRowCount);
                }
                catch {
                    dt = new DataTable();
                }
            }

            PreviewTable = dt;
        }

        private DataTable GetPreviewData(string connectionString, int columnsCount = int.MaxValue, int rowsCount = int.MaxValue)
        {
            DataTable retVal = new DataTable();

            // The reader gets its stream through ResourceProvider.OpenRead, and the using block
            // disposes the reader once the sample is read.
            using (CsvDataReader csvDataSource = new CsvDataReader(connectionString, ResourceProvider.OpenRead)) {
                // Takes at most columnsCount of the reader's fields. Each name passes through
                // LocalizeDefaultColumnName, with the previous preview's column count and the
                // current column count as its bounds. The DataColumn name has commas removed while
                // Caption keeps the full text, so a,b gives name ab and caption a,b. Names that
                // then collide make AddRange throw, and UpdatePreview catches that.
                DataColumn[] columns =
                    Enumerable.Range(0, Math.Min(columnsCount, csvDataSource.FieldCount))
                              .Select(i => _csvCoreImplementation.LocalizeDefaultColumnName(csvDataSource.GetName(i), _csvConnectionString, PreviewTable == null ? 0 : PreviewTable.Columns.Count, _columns.Count))
                              .Select(r => new DataColumn(r.Replace(",", string.Empty)) { Caption = r })
                              .ToArray();

                retVal.Columns.AddRange(columns);

                // Stops at rowsCount rows or at the end of the data; only values for the kept
                // columns are copied.
                while (retVal.Rows.Count < rowsCount) {
                    if (!csvDataSource.Read()) {
                        break;
                    }

                    var row = retVal.NewRow();

                    for (int i = 0; i < retVal.Columns.Count; i++) {
                        row[i] = csvDataSource.GetValue(i);
                    }

                    retVal.Rows.Add(row);
                }
            }

            return retVal;
        }

        private void ClearDelimitedValues()
        {
            // Each setter below raises PropertyChanged, which would otherwise preview after every
            // step; empty keys clear the stored values to null.
            _supressPreview = true;

            ColumnsSeparator = string.Empty;
            RowSeparator = string.Empty;
            TextQualifier = string.Empty;
            JoinColumnsSeparators = false;
            JoinRowsSeparators = false;

            _supressPreview = false;
        }

        private void SetDefaultsToDelimited()
        {
            _supressPreview = true;
            // When both separators are empty, as after leaving fixed mode, headers are turned on
            // as well.
            if (string.IsNullOrEmpty(ColumnsSeparator) && string.IsNullOrEmpty(RowSeparator)) {
                HasHeaders = true;
            }

            // Each empty setting gets the first key of its predefined table.
            if (string.IsNullOrEmpty(ColumnsSeparator)) {
                ColumnsSeparator = PredefinedValues.ColumnSeparators.Keys.First();
            }
            if (string.IsNullOrEmpty(RowSeparator)) {
                RowSeparator = PredefinedValues.RowSeparators.Keys.First();
            }
            if (string.IsNullOrEmpty(TextQualifier)) {
                TextQualifier = PredefinedValues.TextQualifiers.Keys.First();
            }

            _supressPreview = false;
        }

        /// <summary>
        /// Turns a stored raw value into its display key: null gives empty, a known value gives its
        /// key, and any other value, such as a custom separator, is returned unchanged.
        /// </summary>
        private string GetPredefinedKey(string val, Dictionary<string, string> dict)
        {
            if (val == null) {
                return string.Empty;
            }

            if (dict.ContainsValue(val)) {
                return dict.First(v => (v.Value == val)).Key;
            }

            return val;
        }

        /// <summary>
        /// Inverse of GetPredefinedKey: an empty key stores null, a known key gives its character,
        /// and other text is stored as typed.
        /// </summary>
        private string GetPredefinedValue(string val, Dictionary<string, string> dict)
        {
            if (val == string.Empty) {
                return null;
            }

            if (dict.ContainsKey(val)) {
                return dict[val];
            }


            return val;
        }

        /// <summary>
        /// Copies columns from the preview into the column list. With headers on and matching
        /// counts, only names are copied, taken from Caption so commas are kept. Otherwise, in
        /// delimited mode or when the preview has a single column, the list is rebuilt from each
        /// preview column's caption and a type converted from its DataType. In any other case the
        /// list is left unchanged.
        /// </summary>
        public void GetFromPreview()
        {
            // Stops the list handler from previewing on each Clear and Add while the list is
            // rebuilt.
            _updatePreviewNeeded = false;

            if (PreviewTable == null) {
                return;
            }

            if (HasHeaders && Columns.Count == PreviewTable.Columns.Count) {

                for (int i = 0; i < Columns.Count; i++) {
                    Columns[i].Name = PreviewTable.Columns[i].Caption;
                }
            }
            else if (DataType == CsvDataType.Delimited || PreviewTable.Columns.Count == 1) {
                var columns = PreviewTable.Columns.OfType<DataColumn>().ToArray();
                Columns.Clear();

                foreach (var column in columns) {
                    var columnVM = new CsvColumnViewModel(new CsvConnectionString.Column {
                        Name = column.Caption,
                        Type = _csvCoreImplementation.ConvertType(column.DataType),
                    })
                    {
                        // In delimited mode the width is null, which becomes 0 in the column.
                        Width = (DataType == CsvDataType.Delimited) ? null : new int?(MinColumnWidth)
                    };
                    Columns.Add(columnVM);
                }
            }

            // Re-enables list-driven previews; no preview is run here for the changes just made.
            _updatePreviewNeeded = true;
        }

    }
}
