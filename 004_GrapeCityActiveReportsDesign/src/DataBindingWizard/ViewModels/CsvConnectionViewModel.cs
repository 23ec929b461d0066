/*
 * Holds the CSV source settings the wizard edits and copies each change into a CsvConnectionString
 * builder, whose text is exposed as ConnectionString. The constructor's order matters: the builder
 * must exist before the listeners that write to it, and the listeners are attached before the
 * defaults are assigned. Delimiters and qualifiers are stored as display keys and turned into real
 * characters through predefined dictionaries. Turning on Delimited or Fixed applies a preset group
 * of values. DataStartsRow counts from 1, while the builder's DataStartLine counts from 0.
 */
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using static System.Linq.Enumerable;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class CsvConnectionViewModel : ActiveModel
    {
        /// <summary>
        /// Must equal the Name of an entry returned by Encoding.GetEncodings(), or the First() call
        /// in SetDefaultValue throws.
        /// </summary>
        private const string DefaultEncodingName = "utf-8";

        /// <summary>
        /// Row numbers start at 1, so this means data starts on the first line.
        /// </summary>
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
        /// <summary>
        /// Receives a continuation that is handed the chosen parameter, plus a name string.
        /// SelectFilePathParameter passes "Path".
        /// </summary>
        private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
        private CsvConnectionString _builder;
        public CsvConnectionViewModel(Action<Action<ParameterInfo>, string> selectParameterFn)
        {
            _selectParameterFn = selectParameterFn;
            // Created before SubscribeToModelChanges, because each listener writes into this
            // builder.
            _builder = new CsvConnectionString();
            SubscribeToModelChanges();
            SetDefaultValue();
            SetBuilderDefaultValue();
        }

        private void SetBuilderDefaultValue()
        {
            if (_builder == null)
                return;
            _builder.Path = Uri;
            // ColumnDelimiter holds a dictionary key, not the separator itself. A blank key gives
            // a null separator, and an unknown key throws KeyNotFoundException.
            _builder.ColumnsSeparator = string.IsNullOrWhiteSpace(ColumnDelimiter) ? null : _columnDelimiters[ColumnDelimiter];
            _builder.HasHeaders = ReadFieldsFromFirstRow;
        }

        private void SetDefaultValue()
        {
            // The lookup tables are filled before Delimited is set, because
            // UpdateValuesToDelimitedMode skips any preset whose dictionary is still null.
            _encodings = System.Text.Encoding.GetEncodings();
            _locales = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            _textQualifiers = CsvSettingsViewModel.PredefinedValues.TextQualifiers;
            _rowDelimiters = CsvSettingsViewModel.PredefinedValues.RowSeparators;
            _columnDelimiters = CsvSettingsViewModel.PredefinedValues.ColumnSeparators;
            // Setting this runs UpdateValuesToDelimitedMode, which fills in comma, CRLF and
            // double-quote defaults. Fixed stays false, because the two flags are separate fields.
            Delimited = true;
            Encoding = _encodings.Where(x => x.Name == DefaultEncodingName).First();
            Locale = GetDefaultLocale();
            Uri = string.Empty;
            DataStartsRow = _startsRowDefaultValue;
        }

        private CultureInfo GetDefaultLocale()
        {
            if (_locales == null)
                throw new ArgumentNullException(nameof(_locales));

            // The current culture is used only if a specific culture with the same English name
            // exists. Otherwise the code falls back to en-US.
            if(_locales.Where(x => x.EnglishName == CultureInfo.CurrentCulture?.EnglishName).FirstOrDefault() != null)
                return CultureInfo.CurrentCulture;

            return _locales.Where(l => l.EnglishName == CultureInfo.GetCultureInfo("en-us").EnglishName).First();
        }

        private void UpdateValuesToFixedMode()
        { 
            // Empty keys make the listeners send null separators and a null qualifier to the
            // builder.
            ColumnDelimiter = string.Empty;
            RowDelimiter = string.Empty;
            TextQualifier = string.Empty;
            MergeConsecutiveColumnDelimiters = false;
            MergeConsecutiveRowDelimiters = false;
            ReadFieldsFromFirstRow = true;
        }

        private void UpdateValuesToDelimitedMode()
        {
            ReadFieldsFromFirstRow = false;
            if(_columnDelimiters != null)
                ColumnDelimiter = _columnDelimiters.Where(x => x.Value == ",").Select(x => x.Key).First();
            if(_rowDelimiters != null)
                RowDelimiter = _rowDelimiters.Where(x => x.Value == "\r\n").Select(x => x.Key).First();
            if(_textQualifiers != null)
                TextQualifier = _textQualifiers.Where(x => x.Value == "\"").Select(x => x.Key).First();
            MergeConsecutiveColumnDelimiters = true;
            MergeConsecutiveRowDelimiters = true;
            ReadFieldsFromFirstRow = true;
        }

        public void SelectFilePathParameter()
        {
            // The chosen parameter's DisplayValue becomes Uri, and the Uri listener then copies it
            // into the builder's Path.
            _selectParameterFn.Invoke(parameter => Uri = parameter.DisplayValue, "Path");
        }

        //Subscribe model changes, setting builder properties with the respective model changes
        private void SubscribeToModelChanges()
        {
            this.Listen(m => m.Uri, () => _builder.Path = Uri);
            this.Listen(m => m.ColumnDelimiter, () => _builder.ColumnsSeparator = string.IsNullOrWhiteSpace(ColumnDelimiter) ? null : _columnDelimiters[ColumnDelimiter]);
            this.Listen(m => m.ReadFieldsFromFirstRow, () => _builder.HasHeaders = ReadFieldsFromFirstRow);
            this.Listen(m => m.Locale, () => _builder.Locale = Locale);
            this.Listen(m => m.Encoding, () => _builder.Encoding = _encoding.GetEncoding());
            this.Listen(m => m.TextQualifier, () => _builder.TextQualifier = string.IsNullOrWhiteSpace(TextQualifier) ? null : _textQualifiers[TextQualifier]);
            this.Listen(m => m.MergeConsecutiveRowDelimiters, () => _builder.JoinRowsSeparators = MergeConsecutiveRowDelimiters);
            this.Listen(m => m.MergeConsecutiveColumnDelimiters, () => _builder.JoinColumnsSeparators = MergeConsecutiveColumnDelimiters);
            this.Listen(m => m.RowDelimiter, () => _builder.RowsSeparator = string.IsNullOrWhiteSpace(RowDelimiter) ? null : _rowDelimiters[RowDelimiter]);
            // Turns the 1-based UI row into the builder's 0-based line. For example, 3 becomes
            // DataStartLine 2, and 0 fails validation and gives 0.
            this.Listen(m => m.DataStartsRow, () =>
            {
                if (!IsValidStartRowValue(DataStartsRow))
                {
                    _builder.DataStartLine = 0;
                    return;
                }
                _builder.DataStartLine = DataStartsRow - 1;
            });
        }

        public string[] GetRowDelimiters()
        { 
            // Returns the display keys that ColumnDelimiter, RowDelimiter and TextQualifier
            // accept. It needs the dictionaries loaded in SetDefaultValue.
            return _rowDelimiters.Keys.ToArray() ?? new string[] {};
        }

        public string[] GetColumnDelimiters()
        {
            return _columnDelimiters.Keys.ToArray() ?? new string[] {};
        }

        public string[] GetTextQualifiers()
        {
            return _textQualifiers.Keys.ToArray() ?? new string[] {};
        }

        public EncodingInfo[] Encodings
        {
            get
            {
                // Returns empty arrays instead of null, so bound lists always have a source.
                return _encodings ?? new EncodingInfo[] { };
            }
        }
        public CultureInfo[] Locales
        {
            get
            {
                return _locales ?? new CultureInfo[] { };
            }
        }
        public string Uri
        {
            get
            {
                return _uri;
            }
            set
            {
                SetProperty(() => Uri, ref _uri, value);
                RaisePropertyChanged(nameof(Uri));
            }
        }
        public bool Delimited
        {
            get
            {
                return _delimited;
            }
            set
            {
                SetProperty(() => Delimited, ref _delimited, value);
                RaisePropertyChanged(nameof(Delimited));

                // Only true applies a preset. Setting false leaves the current values in place and
                // does not switch the other mode on.
                if(value)
                    UpdateValuesToDelimitedMode();
            }
        }
        public bool Fixed
        {
            get
            {
                return _fixed;
            }
            set
            {
                SetProperty(() => Fixed, ref _fixed, value);
                RaisePropertyChanged(nameof(Fixed));

                if(value)
                    UpdateValuesToFixedMode();
            }
        }
        public EncodingInfo Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                SetProperty(() => Encoding, ref _encoding, value);
                RaisePropertyChanged(nameof(Encoding));
            }
        }
        public CultureInfo Locale
        {
            get
            {
                return _locale;
            }
            set
            {
                SetProperty(() => Locale, ref _locale, value);
                RaisePropertyChanged(nameof(Locale));
            }
        }
        public uint DataStartsRow
        {
            get
            {
                return _dataStarts;
            }
            set
            {
                SetProperty(() => DataStartsRow, ref _dataStarts, value);
                RaisePropertyChanged(nameof(DataStartsRow));
            }
        }
        /// <summary>
        /// Parses typed text into a start row and reports whether the text was unusable. For
        /// example, "abc" gives (1, true), "0" gives (1, false), and "-1" or "99999999999" overflow
        /// and keep the current row with true. Null converts to 0, which gives (1, false).
        /// </summary>
        internal (uint, bool) GetValidStartRowValue(string value)
        {
            uint defaultValue;
            bool hasError = false;
            try
            {
                defaultValue = Convert.ToUInt32(value);
                if(!IsValidStartRowValue(defaultValue))
                {
                    defaultValue = _startsRowDefaultValue;
                }
            }
            catch (FormatException)
            {
                defaultValue = _startsRowDefaultValue;
                hasError = true;
            }
            catch (OverflowException)
            {
                defaultValue = _dataStarts;
                hasError = true;
            }
            return (defaultValue, hasError);
        }
        internal bool IsValidStartRowValue(uint value)
        {
            // For a uint, only 0 fails this check.
            if (value < 1 || value > uint.MaxValue)
            {
                return false;
            }
            return true;
        }
        public bool ReadFieldsFromFirstRow
        {
            get
            {
                return _readFieldsFromFirstRow;
            }
            set
            {
                SetProperty(() => ReadFieldsFromFirstRow, ref _readFieldsFromFirstRow, value);
                RaisePropertyChanged(nameof(ReadFieldsFromFirstRow));
            }
        }
        public string ColumnDelimiter
        {
            get
            {
                return _columnDelimiter;
            }
            set
            {
                // The value must be a key of the column delimiter dictionary or blank. The
                // listener looks it up as soon as it changes.
                SetProperty(() => ColumnDelimiter, ref _columnDelimiter, value);
                RaisePropertyChanged(nameof(ColumnDelimiter));
            }
        }
        public string RowDelimiter
        {
            get
            {
                return _rowDelimiter;
            }
            set
            {
                SetProperty(() => RowDelimiter, ref _rowDelimiter, value);
                RaisePropertyChanged(nameof(RowDelimiter));
            }
        }
        public string TextQualifier
        {
            get
            {
                return _textQualifier;
            }
            set
            {
                SetProperty(() => TextQualifier, ref _textQualifier, value);
                RaisePropertyChanged(nameof(TextQualifier));
            }
        }
        public bool MergeConsecutiveRowDelimiters
        {
            get
            {
                return _mergeConsecutiveRowDelimiters;
            }
            set
            {
                SetProperty(() => MergeConsecutiveRowDelimiters, ref _mergeConsecutiveRowDelimiters, value);
                RaisePropertyChanged(nameof(MergeConsecutiveRowDelimiters));
            }
        }
        public bool MergeConsecutiveColumnDelimiters
        {
            get
            {
                return _mergeConsecutiveColumnDelimiters;
            }
            set
            {
                SetProperty(() => MergeConsecutiveColumnDelimiters, ref _mergeConsecutiveColumnDelimiters, value);
                RaisePropertyChanged(nameof(MergeConsecutiveColumnDelimiters));
            }
        }

        /// <summary>
        /// The listeners keep this builder up to date.
        /// </summary>
        public CsvConnectionString Builder => _builder;

        /// <summary>
        /// The connection string is rebuilt from the builder on every read.
        /// </summary>
        public string ConnectionString => _builder.ToString();
    }
}
