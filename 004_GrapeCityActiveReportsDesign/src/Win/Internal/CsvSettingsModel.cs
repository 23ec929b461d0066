namespace GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
/// Class CsvSettingsModel.
/// Implements the <see cref="GrapeCity.Viewer.Common.Model.ActiveModel" />
/// </summary>
/// <seealso cref="GrapeCity.Viewer.Common.Model.ActiveModel" />
internal class CsvSettingsModel : ActiveModel
{
    /// <summary>
    /// DataStartsRow is one-based, so 1 is both the default and the smallest accepted value; the
    /// builder receives it minus one.
    /// </summary>
    private const uint _startsRowDefaultValue = 1;

    private EncodingInfo[]? _encodings;
    private CultureInfo[]? _locales;
    Dictionary<string, string>? _textQualifiers;
    Dictionary<string, string>? _rowDelimiters;
    Dictionary<string, string>? _columnDelimiters;
    private bool _delimited;
    private bool _fixed;
    private bool _readFieldsFromFirstRow;
    private string? _columnDelimiter;
    private string? _rowDelimiter;
    private bool _mergeConsecutiveColumnDelimiters;
    private bool _mergeConsecutiveRowDelimiters;
    private string? _uri;
    private string? _textQualifier;
    private CultureInfo? _locale;
    private EncodingInfo? _encoding;
    private uint _dataStarts;
    /// <summary>
    /// Every change to a listened property is mirrored here, so ConnectionString always reflects
    /// the current settings.
    /// </summary>
    CsvConnectionString _builder;
    private readonly Action<Action<ParameterInfo2>, string?> _selectParameterFn;

    /// <summary>
    /// Initializes a new instance of the <see cref="CsvSettingsModel" /> class.
    /// </summary>
    public CsvSettingsModel(Action<Action<ParameterInfo2>, string?> selectParameterFn)
    {
        _selectParameterFn = selectParameterFn;
        _builder = new CsvConnectionString();
        // Listeners are registered before defaults are set so that setting the defaults also
        // pushes them into the builder.
        SubscribeToModelChanges();
        SetDefaultValue();
        // Re-applies path, column separator and header flag in case listeners did not fire for
        // values equal to the field's prior value.
        SetBuilderDefaultValue();
    }

    /// <summary>
    /// Sets the builder default value.
    /// </summary>
    private void SetBuilderDefaultValue()
    {
        if (_builder is null) return;

        _builder.Path = this.Uri;
        // Properties hold display keys; the builder gets the mapped separator value, or null when
        // no key is chosen.
        _builder.ColumnsSeparator = string.IsNullOrWhiteSpace(this.ColumnDelimiter) ? null
            : this._columnDelimiters![this.ColumnDelimiter];
        _builder.HasHeaders = this.ReadFieldsFromFirstRow;
    }

    /// <summary>
    /// Sets the default value.
    /// </summary>
    private void SetDefaultValue()
    {
        this._encodings = System.Text.Encoding.GetEncodings();
        this._locales = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
        // The three dictionaries map a display key to the actual character sequence; lookups by
        // key throw if the key is not present.
        _textQualifiers = GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvSettingsViewModel.PredefinedValues.TextQualifiers;
        _rowDelimiters = GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvSettingsViewModel.PredefinedValues.RowSeparators;
        _columnDelimiters = GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvSettingsViewModel.PredefinedValues.ColumnSeparators;
        // Assigning Delimited also fills delimiter, qualifier and merge defaults, so the lookup
        // tables must be loaded first.
        this.Delimited = true;
        // First throws if no encoding named "utf-8" is registered.
        this.Encoding = this._encodings.Where(x => x.Name == "utf-8").First();
        this.Locale = GetDefaultLocale();
        this.Uri = string.Empty;
        this.DataStartsRow = _startsRowDefaultValue;
    }

    /// <summary>
    /// Gets the default locale.
    /// </summary>
    /// <returns>CultureInfo.</returns>
    /// <exception cref="System.ArgumentNullException">_locales</exception>
    private CultureInfo GetDefaultLocale()
    {
        if (_locales is null) throw new ArgumentNullException(nameof(_locales));
        // The current culture is used only when a specific culture with the same English name
        // exists; neutral or invariant cultures fall back to en-US.
        var locale = this._locales.Where(x => x.EnglishName == CultureInfo.CurrentCulture?.EnglishName).FirstOrDefault();
        if (locale != null) return CultureInfo.CurrentCulture;
        // First throws if en-US is not among the specific cultures.
        return this._locales.Where(l => l.EnglishName == CultureInfo.GetCultureInfo("en-us").EnglishName).First();
    }

    /// <summary>
    /// Update fixed settings.
    /// </summary>
    private void UpdateValuesToFixedMode()
    {
        // Empty keys make the listeners set the builder's separators and qualifier to null.
        this.ColumnDelimiter = string.Empty;
        this.RowDelimiter = string.Empty;
        this.TextQualifier = string.Empty;
        this.MergeConsecutiveColumnDelimiters = false;
        this.MergeConsecutiveRowDelimiters = false;
        this.ReadFieldsFromFirstRow = true;
    }

    /// <summary>
    /// Update delimited settings.
    /// </summary>
    private void UpdateValuesToDelimitedMode()
    {
        // Set false then true at the end so the header listener fires even when the flag was
        // already true.
        this.ReadFieldsFromFirstRow = false;

        if (this._columnDelimiters is not null)
            this.ColumnDelimiter = this._columnDelimiters.Where(x => x.Value == ",").Select(x => x.Key).First();
        if (this._rowDelimiters is not null)
            this.RowDelimiter = this._rowDelimiters.Where(x => x.Value == "\r\n").Select(x => x.Key).First();
        if (this._textQualifiers is not null)
            this.TextQualifier = this._textQualifiers.Where(x => x.Value == "\"").Select(x => x.Key).First();

        this.MergeConsecutiveColumnDelimiters = true;
        this.MergeConsecutiveRowDelimiters = true;
        this.ReadFieldsFromFirstRow = true;
    }

    /// <summary>
    /// Selects the path parameter.
    /// </summary>
    public void SelectFilePathParameter()
    {
        // The "Path" argument and the callback are handed to the injected selector; the chosen
        // parameter's display value becomes the path.
        _selectParameterFn.Invoke((parameter) => { this.Uri = parameter.DisplayValue; }, "Path");
    }

    /// <summary>
    /// Subscribes to model changes
    /// </summary>
    private void SubscribeToModelChanges()
    {
        this.Listen(m => m.Uri, () =>
        {
            _builder.Path = this.Uri;
        });

        this.Listen(m => m.ColumnDelimiter, () =>
        {
            _builder.ColumnsSeparator = string.IsNullOrWhiteSpace(this.ColumnDelimiter) ? null
                : this._columnDelimiters![this.ColumnDelimiter];
        });

        this.Listen(m => m.ReadFieldsFromFirstRow, () =>
        {
            _builder.HasHeaders = this.ReadFieldsFromFirstRow;
        });

        this.Listen(m => m.Locale, () =>
        {
            _builder.Locale = this.Locale;
        });

        this.Listen(m => m.Encoding, () =>
        {
            // Assumes Encoding has been set to a non-null value before it changes.
            _builder.Encoding = _encoding!.GetEncoding();
        });

        this.Listen(m => m.TextQualifier, () =>
        {
            _builder.TextQualifier = string.IsNullOrWhiteSpace(this.TextQualifier) ? null
                : this._textQualifiers![this.TextQualifier];
        });

        this.Listen(m => m.MergeConsecutiveRowDelimiters, () =>
        {
            _builder.JoinRowsSeparators = this.MergeConsecutiveRowDelimiters;
        });

        this.Listen(m => m.MergeConsecutiveColumnDelimiters, () =>
        {
            _builder.JoinColumnsSeparators = this.MergeConsecutiveColumnDelimiters;
        });

        this.Listen(m => m.RowDelimiter, () =>
        {
            _builder.RowsSeparator = string.IsNullOrWhiteSpace(this.RowDelimiter) ? null
                : this._rowDelimiters![this.RowDelimiter];
        });

        this.Listen(m => m.DataStartsRow, () =>
        {
            if (IsValidStartRowValue(DataStartsRow))
            {
                // Converts the one-based row to the builder's zero-based line, e.g. row 3 becomes
                // line 2; invalid values map to line 0.
                _builder.DataStartLine = DataStartsRow - 1;
            }
            else
            {
                _builder.DataStartLine = 0;
            }
        });
    }

    public string[] GetRowDelimiters()
    {
        // ToArray never returns null, so the fallback is not reached; a null dictionary throws
        // instead.
        return _rowDelimiters!.Keys.ToArray() ?? Array.Empty<string>();
    }

    public string[] GetColumnDelimiters()
    {
        return _columnDelimiters!.Keys.ToArray() ?? Array.Empty<string>();
    }

    public string[] GetTextQualifiers()
    {
        return _textQualifiers!.Keys.ToArray() ?? Array.Empty<string>();
    }

    /// <summary>
    /// Gets the encodings.
    /// </summary>
    /// <value>The encodings.</value>
    public EncodingInfo[] Encodings => this._encodings ?? Array.Empty<EncodingInfo>();

    /// <summary>
    /// Gets the locales.
    /// </summary>
    /// <value>The locales.</value>
    public CultureInfo[] Locales => this._locales ?? Array.Empty<CultureInfo>();

    /// <summary>
    /// Gets or sets the URI.
    /// </summary>
    /// <value>The URI.</value>
    public string? Uri
    {
        get { return _uri; }
        set
        {
            // The explicit RaisePropertyChanged after SetProperty raises the notification again
            // even when the value is unchanged.
            SetProperty(() => this.Uri, ref _uri, value);
            this.RaisePropertyChanged(nameof(Uri));
        }
    }
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="CsvSettingsModel" /> is delimited.
    /// </summary>
    /// <value><c>true</c> if delimited; otherwise, <c>false</c>.</value>
    public bool Delimited
    {
        get { return _delimited; }
        set
        {
            SetProperty(() => this.Delimited, ref _delimited, value);
            this.RaisePropertyChanged(nameof(Delimited));
            // Only the mode being switched on resets its dependent values; turning a mode off
            // changes nothing else.
            if (value) UpdateValuesToDelimitedMode();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="CsvSettingsModel" /> is fixed.
    /// </summary>
    /// <value><c>true</c> if fixed; otherwise, <c>false</c>.</value>
    public bool Fixed
    {
        get { return _fixed; }
        set
        {
            SetProperty(() => this.Fixed, ref _fixed, value);
            this.RaisePropertyChanged(nameof(Fixed));
            if (value) UpdateValuesToFixedMode();
        }
    }

    /// <summary>
    /// Gets or sets the encoding.
    /// </summary>
    /// <value>The encoding.</value>
    public EncodingInfo? Encoding
    {
        get { return _encoding; }
        set
        {
            SetProperty(() => this.Encoding, ref _encoding, value);
            this.RaisePropertyChanged(nameof(Encoding));
        }
    }

    /// <summary>
    /// Gets or sets the locale.
    /// </summary>
    /// <value>The locale.</value>
    public CultureInfo? Locale
    {
        get { return _locale; }
        set
        {
            SetProperty(() => this.Locale, ref _locale, value);
            this.RaisePropertyChanged(nameof(Locale));
        }
    }

    /// <summary>
    /// Gets or sets the data starts row.
    /// </summary>
    /// <value>The data starts row.</value>
    public uint DataStartsRow
    {
        get { return _dataStarts; }
        set
        {
            SetProperty(() => this.DataStartsRow, ref _dataStarts, value);
            this.RaisePropertyChanged(nameof(DataStartsRow));
        }
    }

    /// <summary>
    /// Gets the valid start row value. Records if a value is incorrect.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>uint.</returns>
    internal (uint Value, bool IsIncorrect) GetValidStartRowValue(string value)
    {
        bool isIncorrect = false;
        uint parsedValue;
        try
        {
            // Convert.ToUInt32 returns 0 for a null string, which then fails the range check and
            // becomes the default without being flagged.
            parsedValue = Convert.ToUInt32(value);
            if (!IsValidStartRowValue(parsedValue))
            {
                // A parsed 0 is replaced by the default but not reported as incorrect.
                parsedValue = _startsRowDefaultValue;
            }
        }
        catch (System.FormatException)
        {
            parsedValue = _startsRowDefaultValue;
            isIncorrect = true;
        }
        catch (System.OverflowException)
        {
            // On overflow the current value is kept rather than the default, e.g. "5000000000"
            // leaves the row unchanged.
            parsedValue = _dataStarts;
            isIncorrect = true;
        }

        return (parsedValue, isIncorrect);
    }

    /// <summary>
    /// Determines whether [is valid start row value] [the specified value].
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns><c>true</c> if [is valid start row value] [the specified value]; otherwise, <c>false</c>.</returns>
    internal bool IsValidStartRowValue(uint value)
    {
        // Only the lower bound can fail for a uint; the upper comparison is always false.
        if (value < _startsRowDefaultValue || value > uint.MaxValue) return false;
        return true;
    }

    /// <summary>
    /// Gets or sets a value indicating whether [read fields from first row].
    /// </summary>
    /// <value><c>true</c> if [read fields from first row]; otherwise, <c>false</c>.</value>
    public bool ReadFieldsFromFirstRow
    {
        get { return this._readFieldsFromFirstRow; }
        set
        {
            SetProperty(() => this.ReadFieldsFromFirstRow, ref _readFieldsFromFirstRow, value);
            this.RaisePropertyChanged(nameof(ReadFieldsFromFirstRow));
        }
    }

    /// <summary>
    /// Gets or sets the column delimiter.
    /// </summary>
    /// <value>The column delimiter.</value>
    public string? ColumnDelimiter
    {
        get { return _columnDelimiter; }
        set
        {
            SetProperty(() => this.ColumnDelimiter, ref _columnDelimiter, value);
            this.RaisePropertyChanged(nameof(ColumnDelimiter));
        }
    }

    /// <summary>
    /// Gets or sets the row delimiter.
    /// </summary>
    /// <value>The row delimiter.</value>
    public string? RowDelimiter
    {
        get { return _rowDelimiter; }
        set
        {
            SetProperty(() => this.RowDelimiter, ref _rowDelimiter, value);
            this.RaisePropertyChanged(nameof(RowDelimiter));
        }
    }

    /// <summary>
    /// Gets or sets the text qualifier.
    /// </summary>
    /// <value>The text qualifier.</value>
    public string? TextQualifier
    {
        get { return _textQualifier; }
        set
        {
            SetProperty(() => this.TextQualifier, ref _textQualifier, value);
            this.RaisePropertyChanged(nameof(TextQualifier));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [merge consecutive row delimiters].
    /// </summary>
    /// <value><c>true</c> if [merge consecutive row delimiters]; otherwise, <c>false</c>.</value>
    public bool MergeConsecutiveRowDelimiters
    {
        get { return this._mergeConsecutiveRowDelimiters; }
        set
        {
            SetProperty(() => this.MergeConsecutiveRowDelimiters, ref _mergeConsecutiveRowDelimiters, value);
            this.RaisePropertyChanged(nameof(MergeConsecutiveRowDelimiters));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [merge consecutive column delimiters].
    /// </summary>
    /// <value><c>true</c> if [merge consecutive column delimiters]; otherwise, <c>false</c>.</value>
    public bool MergeConsecutiveColumnDelimiters
    {
        get { return this._mergeConsecutiveColumnDelimiters; }
        set
        {
            SetProperty(() => this.MergeConsecutiveColumnDelimiters, ref _mergeConsecutiveColumnDelimiters, value);
            this.RaisePropertyChanged(nameof(MergeConsecutiveColumnDelimiters));
        }
    }

    /// <summary>
    /// Gets the builder.
    /// </summary>
    public CsvConnectionString Builder => _builder;

    /// <summary>
    /// Gets the connection string.
    /// </summary>
    /// <value>The connection string.</value>
    public string? ConnectionString => _builder.ToString();
}
