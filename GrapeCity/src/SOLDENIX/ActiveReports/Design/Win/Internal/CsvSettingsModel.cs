using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// The model of CSV settings.
    /// </summary>
    internal class CsvSettingsModel : ActiveModel
    {
		private const uint _startsRowDefaultValue = 1;

        private EncodingInfo[] _encodings;
        private CultureInfo[] _locales;
        private Dictionary<string, string> _textQualifiers;
        private Dictionary<string, string> _rowDelimiters;
        private Dictionary<string, string> _columnDelimiters;

        private bool _delimited;
        private bool _fixed;
        private bool _readFieldsFromFirstRow;
        private string _columnDelimiter;
        private string _rowDelimiter;
        private bool _mergeConsecutiveColumnDelimiters;
        private bool _mergeConsecutiveRowDelimiters;
        private string _uri;
        private string _textQualifier;
        private CultureInfo _locale;
        private EncodingInfo _encoding;
        private uint _dataStarts;

        private CsvConnectionString _builder;

        private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;

        /// <summary>
        /// The callback receives a setter for the chosen parameter and a parameter label;
        /// SelectFilePathParameter passes "Path".
        /// </summary>
        public CsvSettingsModel(Action<Action<ParameterInfo2>, string> selectParameterFn)
        {
            _selectParameterFn = selectParameterFn;
            _builder = new CsvConnectionString();
            // Listeners must be attached before defaults are set, so the default values set below
            // are pushed into the builder.
            SubscribeToModelChanges();
            SetDefaultValue();
            // Re-applies path, column separator and headers explicitly, covering values whose
            // change notifications may not reach the listeners.
            SetBuilderDefaultValue();
        }

        /// <summary>
        /// Set builder default value.
        /// </summary>
        private void SetBuilderDefaultValue()
        {
            if (_builder == null)
            {
                return;
            }

            _builder.Path = Uri;
            // Delimiter properties hold display keys; the builder gets the mapped separator value,
            // or null when the key is blank.
            _builder.ColumnsSeparator = string.IsNullOrWhiteSpace(ColumnDelimiter) ? null : _columnDelimiters[ColumnDelimiter];
            _builder.HasHeaders = ReadFieldsFromFirstRow;
        }

        /// <summary>
        /// Set model default value.
        /// </summary>
        private void SetDefaultValue()
        {
            // The lookup tables must be filled before Delimited is set, because delimited mode
            // looks up default keys in them.
            _encodings = Encoding.GetEncodings();
            _locales = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            _textQualifiers = CsvSettingsViewModel.PredefinedValues.TextQualifiers;
            _rowDelimiters = CsvSettingsViewModel.PredefinedValues.RowSeparators;
            _columnDelimiters = CsvSettingsViewModel.PredefinedValues.ColumnSeparators;
            // Setting Delimited runs UpdateValuesToDelimitedMode, which picks the comma, CRLF and
            // double-quote keys and turns headers on.
            Delimited = true;
            // Throws if no encoding is named "utf-8".
            Encoding = _encodings.Where(a => a.Name == "utf-8").First();
            Locale = GetDefaultLocale();
            Uri = string.Empty;
            // Row numbers shown to the user start at 1; the builder later receives DataStartsRow -
            // 1, so 1 becomes line 0.
            DataStartsRow = _startsRowDefaultValue;
        }

        /// <summary>
        /// Gets locale default value.
        /// </summary>
        /// <returns>System locale or en-US.</returns>
        /// <exception cref="ArgumentNullException">Locales is null.</exception>
        private CultureInfo GetDefaultLocale()
        {
            if (_locales == null)
            {
                throw new ArgumentNullException(nameof(_locales));
            }

            // Matches by English name, so the current culture is used only when it appears among
            // the specific cultures.
            if (_locales.Where(a => a.EnglishName == CultureInfo.CurrentCulture?.EnglishName).FirstOrDefault() != null)
            {
                return CultureInfo.CurrentCulture;
            }

            // Falls back to en-US; First throws if it is missing from the list.
            return _locales.Where(a => a.EnglishName == CultureInfo.GetCultureInfo("en-us").EnglishName).First();
        }

        #region Presets

        /// <summary>
        /// Update delimiter setting in fixed mode.
        /// </summary>
        private void UpdateValuesToFixedMode()
        {
            // Empty keys map to null separators and qualifier in the builder.
            ColumnDelimiter = string.Empty;
            RowDelimiter = string.Empty;
            TextQualifier = string.Empty;
            MergeConsecutiveColumnDelimiters = false;
            MergeConsecutiveRowDelimiters = false;
            ReadFieldsFromFirstRow = true;
        }

        /// <summary>
        /// Update delimiter setting in delimited mode.
        /// </summary>
        private void UpdateValuesToDelimitedMode()
        {
            // Headers are cleared first and set again at the end, so a listener sees a change even
            // when the value was already true.
            ReadFieldsFromFirstRow = false;
            if (_columnDelimiters != null)
            {
                // First throws if the predefined tables lack a comma, CRLF or double-quote entry.
                ColumnDelimiter = _columnDelimiters.Where(a => a.Value == ",").Select(a => a.Key).First();
            }

            if (_rowDelimiters != null)
            {
                RowDelimiter = _rowDelimiters.Where(a => a.Value == "\r\n").Select(a => a.Key).First();
            }

            if (_textQualifiers != null)
            {
                TextQualifier = _textQualifiers.Where(a => a.Value == "\"").Select(a => a.Key).First();
            }

            MergeConsecutiveColumnDelimiters = true;
            MergeConsecutiveRowDelimiters = true;
            ReadFieldsFromFirstRow = true;
        }
        #endregion

        /// <summary>
        /// Select the file path parameter and update URI with its value.
        /// </summary>
        public void SelectFilePathParameter()
            => _selectParameterFn(a => Uri = a.DisplayValue, "Path");

        /// <summary>
        /// Subscribe to model changes.
        /// </summary>
        private void SubscribeToModelChanges()
        {
            // Each listener mirrors one model property into the builder, keeping ConnectionString
            // current.
            _ = this.Listen(m => m.Uri, () => _builder.Path = Uri);
            _ = this.Listen(m => m.ColumnDelimiter, () => _builder.ColumnsSeparator = string.IsNullOrWhiteSpace(ColumnDelimiter) ? null : _columnDelimiters[ColumnDelimiter]);
            _ = this.Listen(m => m.ReadFieldsFromFirstRow, () => _builder.HasHeaders = ReadFieldsFromFirstRow);
            _ = this.Listen(m => m.Locale, () => _builder.Locale = Locale);
            // Throws if Encoding is set to null.
            _ = this.Listen(m => m.Encoding, () => _builder.Encoding = _encoding.GetEncoding());
            _ = this.Listen(m => m.TextQualifier, () => _builder.TextQualifier = string.IsNullOrWhiteSpace(TextQualifier) ? null : _textQualifiers[TextQualifier]);
            _ = this.Listen(m => m.MergeConsecutiveRowDelimiters, () => _builder.JoinRowsSeparators = MergeConsecutiveRowDelimiters);
            _ = this.Listen(m => m.MergeConsecutiveColumnDelimiters, () => _builder.JoinColumnsSeparators = MergeConsecutiveColumnDelimiters);
            _ = this.Listen(m => m.RowDelimiter, () => _builder.RowsSeparator = string.IsNullOrWhiteSpace(RowDelimiter) ? null : _rowDelimiters[RowDelimiter]);
            // Invalid values, which here means 0, fall back to data line 0.
            _ = this.Listen(m => m.DataStartsRow, () => _builder.DataStartLine = IsValidStartRowValue(DataStartsRow) ? DataStartsRow - 1 : 0);
        }

        /// <summary>
        /// Gets a list of row delimiters.
        /// </summary>
        public string[] GetRowDelimiters()
            => _rowDelimiters.Keys.ToArray() ?? new string[0];

        /// <summary>
        /// Gets a list of column delimiters.
        /// </summary>
        public string[] GetColumnDelimiters()
            => _columnDelimiters.Keys.ToArray() ?? new string[0];

        /// <summary>
        /// Gets a list of text qualifiers.
        /// </summary>
        public string[] GetTextQualifiers()
            => _textQualifiers.Keys.ToArray() ?? new string[0];

        #region Properties

        /// <summary>
        /// Never null, so the view can bind to it directly.
        /// </summary>
        public EncodingInfo[] Encodings { get => _encodings ?? new EncodingInfo[0]; }

        public CultureInfo[] Locales { get => _locales ?? new CultureInfo[0]; }

        /// <summary>
        /// Gets or sets location of data (file path or URI).
        /// </summary>
        public string Uri { get => _uri; set { SetProperty(() => Uri, ref _uri, value); RaisePropertyChanged(nameof(Uri)); } }

        /// <summary>
        /// Gets or sets a value indicating whether separate row and column delimiters.
        /// </summary>
        public bool Delimited
        {
            get => _delimited;
            set
            {
                SetProperty(() => Delimited, ref _delimited, value);
                RaisePropertyChanged(nameof(Delimited));
                // Only switching on applies a preset; clearing Delimited or Fixed leaves the
                // current values unchanged.
                if (value == true)
                {
                    UpdateValuesToDelimitedMode();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether fixed mode is used.
        /// </summary>
        public bool Fixed
        {
            get => _fixed;
            set
            {
                SetProperty(() => Fixed, ref _fixed, value);
                RaisePropertyChanged(nameof(Fixed));
                if (value == true)
                {
                    UpdateValuesToFixedMode();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text encoding of file.
        /// </summary>
        public EncodingInfo Encoding { get => _encoding; set { SetProperty(() => Encoding, ref _encoding, value); RaisePropertyChanged(nameof(Encoding)); } }

        /// <summary>
        /// Gets or sets the language and regional setting of the locale.
        /// </summary>
        public CultureInfo Locale { get => _locale; set { SetProperty(() => Locale, ref _locale, value); RaisePropertyChanged(nameof(Locale)); } }

        /// <summary>
        /// Gets or sets line number of data begins with.
        /// </summary>
        public uint DataStartsRow { get => _dataStarts; set { SetProperty(() => DataStartsRow, ref _dataStarts, value); RaisePropertyChanged(nameof(DataStartsRow)); } }

        /// <summary>
        /// Gets valid value and bool launcher about input correctness status.
        /// </summary>
        /// <param name="value">Input string value.</param>
        /// <returns>Valid value and flag input correctness status.</returns>
        internal (uint start, bool inputHasError) GetValidStartRowValue(string value)
        {
            uint start;
            bool inputHasError = false;
            try
            {
                // A null string converts to 0, which is then replaced by the default of 1 without
                // flagging an error.
                var convertedStart = Convert.ToUInt32(value);
                if (!IsValidStartRowValue(convertedStart))
                {
                    convertedStart = _startsRowDefaultValue;
                }
                start = convertedStart;
            }
            catch (FormatException)
            {
                start = _startsRowDefaultValue;
                inputHasError = true;
            }
            catch (OverflowException)
            {
                start = _dataStarts;
                inputHasError = true;
            }
            return (start, inputHasError);
        }

        /// <summary>
        /// Check value for valid.
        /// </summary>
        /// <param name="value">Input value.</param>
        /// <returns>True if value is valid. False if value is invalid.</returns>
        internal bool IsValidStartRowValue(uint value)
        {
            // Only 0 fails; no uint exceeds uint.MaxValue.
            if (value is < _startsRowDefaultValue or > uint.MaxValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether short columnames are read from a data file.
        /// </summary>
        public bool ReadFieldsFromFirstRow { get => _readFieldsFromFirstRow; set { SetProperty(() => ReadFieldsFromFirstRow, ref _readFieldsFromFirstRow, value); RaisePropertyChanged(nameof(ReadFieldsFromFirstRow)); } }

        /// <summary>
        /// Gets or sets character used to separate columns.
        /// </summary>
        public string ColumnDelimiter { get => _columnDelimiter; set { SetProperty(() => ColumnDelimiter, ref _columnDelimiter, value); RaisePropertyChanged(nameof(ColumnDelimiter)); } }

        /// <summary>
        /// Gets or sets the character used to separate rows.
        /// </summary>
        public string RowDelimiter { get => _rowDelimiter; set { SetProperty(() => RowDelimiter, ref _rowDelimiter, value); RaisePropertyChanged(nameof(RowDelimiter)); } }

        /// <summary>
        /// Gets or sets the character used to enclose a field to indicate that all data in the field will be treated as a character string.
        /// </summary>
        public string TextQualifier { get => _textQualifier; set { SetProperty(() => TextQualifier, ref _textQualifier, value); RaisePropertyChanged(nameof(TextQualifier)); } }

        /// <summary>
        /// Gets or sets a value indicating whether merges consecutive row delimiters.
        /// </summary>
        public bool MergeConsecutiveRowDelimiters { get => _mergeConsecutiveRowDelimiters; set { SetProperty(() => MergeConsecutiveRowDelimiters, ref _mergeConsecutiveRowDelimiters, value); RaisePropertyChanged(nameof(MergeConsecutiveRowDelimiters)); } }

        /// <summary>
        /// Gets or sets a value indicating whether merges consecutive column delimiters.
        /// </summary>
        public bool MergeConsecutiveColumnDelimiters { get => _mergeConsecutiveColumnDelimiters; set { SetProperty(() => MergeConsecutiveColumnDelimiters, ref _mergeConsecutiveColumnDelimiters, value); RaisePropertyChanged(nameof(MergeConsecutiveColumnDelimiters)); } }

        /// <summary>
        /// Gets csv connection string.
        /// </summary>
        public CsvConnectionString Builder => _builder;

        /// <summary>
        /// Gets connection string.
        /// </summary>
        public string ConnectionString => _builder.ToString();
        #endregion
    }
}
