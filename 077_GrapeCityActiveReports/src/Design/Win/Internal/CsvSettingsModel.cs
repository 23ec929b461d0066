/*
 * Collects CSV reading options and mirrors them into a CsvConnectionString, whose ToString gives
 * the connection string. Each public property stores its value through SetProperty, and listeners
 * attached in the constructor write it into the builder, turning delimiter and qualifier display
 * keys into the real separator text through predefined lookup tables. Turning Delimited or Fixed
 * on resets the dependent delimiter options to a preset. Construction order matters: listeners
 * first, then lookup tables and defaults, then a few builder fields written directly. A host
 * callback can supply the file path from a report parameter.
 */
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
	internal class CsvSettingsModel : ActiveModel
	{
		private const uint _startsRowDefaultValue = 1;

		private EncodingInfo[] _encodings;

		private CultureInfo[] _locales;

		/// <summary>
		/// Display key to real text; the two delimiter tables below use the same scheme, and the
		/// properties store keys, not the raw characters.
		/// </summary>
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

		/// <summary>
		/// One-based row where data begins; the builder receives it as a zero-based line.
		/// </summary>
		private uint _dataStarts;

		private CsvConnectionString _builder;

		/// <summary>
		/// Host callback that receives a continuation to run with the chosen parameter and the name
		/// of the setting being bound.
		/// </summary>
		private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;

		public CsvSettingsModel(Action<Action<ParameterInfo>, string> selectParameterFn)
		{
			_selectParameterFn = selectParameterFn;
			_builder = new CsvConnectionString();
			// Listeners are attached before defaults are assigned so the default values set in
			// SetDefaultValue can pass through them into _builder.
			SubscribeToModelChanges();
			SetDefaultValue();
			// Writes path, column separator and header flag straight into the builder once
			// defaults are in place.
			SetBuilderDefaultValue();
		}

		private void SetBuilderDefaultValue()
		{
			if (_builder == null)
			{
				return;
			}
			_builder.Path = Uri;
			_builder.ColumnsSeparator = ((!string.IsNullOrWhiteSpace(ColumnDelimiter)) ? _columnDelimiters[ColumnDelimiter] : null);
			_builder.HasHeaders = ReadFieldsFromFirstRow;
		}

		private void SetDefaultValue()
		{
			// The lookup tables must be loaded before Delimited is set, because its preset
			// resolves comma, CRLF and single quote through them, and _locales must exist before
			// GetDefaultLocale runs or it throws.
			_encodings = Encoding.GetEncodings();
			_locales = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
			_textQualifiers = CsvSettingsViewModel.PredefinedValues.TextQualifiers;
			_rowDelimiters = CsvSettingsViewModel.PredefinedValues.RowSeparators;
			_columnDelimiters = CsvSettingsViewModel.PredefinedValues.ColumnSeparators;
			Delimited = true;
			// First throws InvalidOperationException if the platform lists no utf-8 encoding.
			Encoding = _encodings.Where((EncodingInfo encoding) => encoding.Name == "utf-8").First();
			Locale = GetDefaultLocale();
			Uri = string.Empty;
			DataStartsRow = 1u;
		}

		private CultureInfo GetDefaultLocale()
		{
			if (_locales == null)
			{
				throw new ArgumentNullException("_locales");
			}
			// Keeps the current culture only when a specific culture with the same English name is
			// listed; the invariant culture has no match and falls through to en-US.
			if (_locales.Where((CultureInfo culture) => culture.EnglishName == CultureInfo.CurrentCulture?.EnglishName).FirstOrDefault() != null)
			{
				return CultureInfo.CurrentCulture;
			}
			// Returns the listed culture whose English name equals en-US's; First throws if none
			// matches.
			return (from culture in _locales
				where culture.EnglishName == CultureInfo.GetCultureInfo("en-us").EnglishName
				select culture).First();
		}

		/// <summary>
		/// Fixed-width reading uses no delimiters or qualifier, so the keys are cleared, which the
		/// listeners turn into null builder settings.
		/// </summary>
		private void UpdateValuesToFixedMode()
		{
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
			if (_columnDelimiters != null)
			{
				// Finds the display key whose value is a comma; First throws if no entry has that
				// value. The row and qualifier lookups below work the same way with CRLF and a
				// single quote.
				ColumnDelimiter = _columnDelimiters.Where((KeyValuePair<string, string> pair) => pair.Value == ",").Select((KeyValuePair<string, string> pair) => pair.Key).First();
			}
			if (_rowDelimiters != null)
			{
				RowDelimiter = _rowDelimiters.Where((KeyValuePair<string, string> pair) => pair.Value == "\r\n").Select((KeyValuePair<string, string> pair) => pair.Key).First();
			}
			if (_textQualifiers != null)
			{
				TextQualifier = _textQualifiers.Where((KeyValuePair<string, string> pair) => pair.Value == "'").Select((KeyValuePair<string, string> pair) => pair.Key).First();
			}
			MergeConsecutiveColumnDelimiters = true;
			MergeConsecutiveRowDelimiters = true;
			ReadFieldsFromFirstRow = true;
		}

		public void SelectFilePathParameter()
		{
			// The callback sets Uri to the chosen parameter's display value, which the Uri
			// listener forwards to the builder path.
			_selectParameterFn(delegate(ParameterInfo parameter)
			{
				Uri = parameter.DisplayValue;
			}, "Path");
		}

		private void SubscribeToModelChanges()
		{
			this.Listen((CsvSettingsModel m) => m.Uri, delegate
			{
				_builder.Path = Uri;
			}
			);
			this.Listen((CsvSettingsModel m) => m.ColumnDelimiter, delegate
			{
				// A blank key gives a null separator; a non-blank key missing from the table
				// throws KeyNotFoundException. The qualifier and row listeners follow the same
				// rule.
				_builder.ColumnsSeparator = (string.IsNullOrWhiteSpace(ColumnDelimiter) ? null : _columnDelimiters[ColumnDelimiter]);
			}
			);
			this.Listen((CsvSettingsModel m) => m.ReadFieldsFromFirstRow, delegate
			{
				_builder.HasHeaders = ReadFieldsFromFirstRow;
			}
			);
			this.Listen((CsvSettingsModel m) => m.Locale, delegate
			{
				_builder.Locale = Locale;
			}
			);
			this.Listen((CsvSettingsModel m) => m.Encoding, delegate
			{
				// Reads the field, not the property; GetEncoding turns the EncodingInfo into an
				// Encoding instance.
				_builder.Encoding = _encoding.GetEncoding();
			}
			);
			this.Listen((CsvSettingsModel m) => m.TextQualifier, delegate
			{
				_builder.TextQualifier = (string.IsNullOrWhiteSpace(TextQualifier) ? null : _textQualifiers[TextQualifier]);
			}
			);
			this.Listen((CsvSettingsModel m) => m.MergeConsecutiveRowDelimiters, delegate
			{
				_builder.JoinRowsSeparators = MergeConsecutiveRowDelimiters;
			}
			);
			this.Listen((CsvSettingsModel m) => m.MergeConsecutiveColumnDelimiters, delegate
			{
				_builder.JoinColumnsSeparators = MergeConsecutiveColumnDelimiters;
			}
			);
			this.Listen((CsvSettingsModel m) => m.RowDelimiter, delegate
			{
				_builder.RowsSeparator = (string.IsNullOrWhiteSpace(RowDelimiter) ? null : _rowDelimiters[RowDelimiter]);
			}
			);
			this.Listen((CsvSettingsModel m) => m.DataStartsRow, delegate
			{
				if (!IsValidStartRowValue(DataStartsRow))
				{
					_builder.DataStartLine = 0u;
				}
				else
				{
					_builder.DataStartLine = DataStartsRow - 1;
				}
			}
			);
		}

		public string[] GetRowDelimiters()
		{
			return _rowDelimiters.Keys.ToArray() ?? new string[0];
		}

		public string[] GetColumnDelimiters()
		{
			return _columnDelimiters.Keys.ToArray() ?? new string[0];
		}

		public string[] GetTextQualifiers()
		{
			return _textQualifiers.Keys.ToArray() ?? new string[0];
		}

		public EncodingInfo[] Encodings => _encodings ?? new EncodingInfo[0];

		public CultureInfo[] Locales => _locales ?? new CultureInfo[0];

		public string Uri
		{
			get
			{
				return _uri;
			}
			set
			{
				SetProperty(() => Uri, ref _uri, value);
				RaisePropertyChanged("Uri");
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
				RaisePropertyChanged("Delimited");
				// Only switching the mode on applies a preset; setting false changes nothing else,
				// and this class keeps Delimited and Fixed independent.
				if (value)
				{
					UpdateValuesToDelimitedMode();
				}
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
				RaisePropertyChanged("Fixed");
				if (value)
				{
					UpdateValuesToFixedMode();
				}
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
				RaisePropertyChanged("Encoding");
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
				RaisePropertyChanged("Locale");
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
				RaisePropertyChanged("DataStartsRow");
			}
		}

		/// <summary>
		/// Parses typed start-row text into the row to use plus an error flag: "5" gives (5,
		/// false), "0" gives (1, false), null gives (1, false) since Convert returns 0, "abc" gives
		/// (1, true), and "-1" or a value above uint.MaxValue raises OverflowException and keeps
		/// the current row with true.
		/// </summary>
		internal (uint, bool) GetValidStartRowValue(string value)
		{
			bool hasError = false;
			uint row;
			try
			{
				row = Convert.ToUInt32(value);
				if (!IsValidStartRowValue(row))
				{
					row = 1u;
				}
			}
			catch (FormatException)
			{
				row = 1u;
				hasError = true;
			}
			catch (OverflowException)
			{
				row = _dataStarts;
				hasError = true;
			}
			return (row, hasError);
		}

		/// <summary>
		/// Returns false only for 0, since every other uint is in range.
		/// </summary>
		internal bool IsValidStartRowValue(uint value)
		{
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
				RaisePropertyChanged("ReadFieldsFromFirstRow");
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
				SetProperty(() => ColumnDelimiter, ref _columnDelimiter, value);
				RaisePropertyChanged("ColumnDelimiter");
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
				RaisePropertyChanged("RowDelimiter");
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
				RaisePropertyChanged("TextQualifier");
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
				RaisePropertyChanged("MergeConsecutiveRowDelimiters");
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
				RaisePropertyChanged("MergeConsecutiveColumnDelimiters");
			}
		}

		/// <summary>
		/// Exposes the live builder, so settings changed directly on it are not reflected in the
		/// model properties.
		/// </summary>
		public CsvConnectionString Builder => _builder;

		/// <summary>
		/// Rebuilt from the builder on every read.
		/// </summary>
		public string ConnectionString => _builder.ToString();
	}
}
