/*
 * Models one Excel data set: the kind of source (sheet, named range or table), which named source
 * to read, and four reading flags, and turns these into a text query. The three kind flags act as
 * radio buttons; when one turns true, a listener reloads Sources from the schema table named after
 * that kind and selects its first entry. An initial query is parsed back into the same state at
 * construction, and Query rebuilds the string from that state on each read.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;

internal class ExcelSourceModel : DataSetItem
{
    private string? _source;
    private ExcelSourceType _sourceType;
    private readonly DataSchema _schema;
    private bool _tableType;
    private bool _namedRangeType;
    private bool _skipHiddenColumns = true;
    private bool _skipHiddenRows = true;
    private bool _skipEmptyRows = true;
    private bool _firstRowIsHeader = true;
    private bool _sheetType = true;
    public BindingList<string> Sources { get; set; } = new BindingList<string>();

    public ExcelSourceModel(DataSchema schema, IValidator validator, string? initialQuery = null)
        : base(validator)
    {
        _schema = schema;
        // The sheet sources load before parsing, so a query without a valid From clause still
        // leaves the first sheet selected; parsing then overrides the kind and source.
        SubscribeToModelChanges();
        UpdateSources(ExcelSourceType.Sheet);
        ParseInitialQuery(initialQuery);
    }

    private void SubscribeToModelChanges()
    {
        // Each handler acts only when its flag becomes true, so clearing a flag never reloads the
        // list.
        this.Listen(m => m.NamedRangeType, () => { if (this.NamedRangeType) { UpdateSources(ExcelSourceType.NamedRange); } });
        this.Listen(m => m.TableType, () => { if (this.TableType) { UpdateSources(ExcelSourceType.Table); } });
        this.Listen(m => m.SheetType, () => { if (this.SheetType) { UpdateSources(ExcelSourceType.Sheet); } });
    }

    public bool SkipHiddenColumns
    {
        get => _skipHiddenColumns;
        set
        {
            if (value == _skipHiddenColumns)
            {
                return;
            }

            _skipHiddenColumns = value;
            RaisePropertyChanged(nameof(SkipHiddenColumns));
        }
    }

    public bool SkipHiddenRows
    {
        get => _skipHiddenRows;
        set
        {
            if (value == _skipHiddenRows)
            {
                return;
            }

            _skipHiddenRows = value;
            RaisePropertyChanged(nameof(SkipHiddenRows));
        }
    }

    public bool SkipEmptyRows
    {
        get => _skipEmptyRows;
        set
        {
            if (value == _skipEmptyRows)
            {
                return;
            }

            _skipEmptyRows = value;
            RaisePropertyChanged(nameof(SkipEmptyRows));
        }
    }

    public bool FirstRowIsHeader
    {
        get => _firstRowIsHeader;
        set
        {
            if (value == _firstRowIsHeader)
            {
                return;
            }

            _firstRowIsHeader = value;
            RaisePropertyChanged(nameof(FirstRowIsHeader));
        }
    }

    private ExcelSourceType SourceType
    {
        get => _sourceType;
        set
        {
            if (value == _sourceType)
            {
                return;
            }

            _sourceType = value;
            // Clearing all three kind flags and then setting one keeps exactly one of them true,
            // and an out-of-range value falls to Sheet. These field writes raise no change
            // notification for the three flag properties, only for SourceType.
            _namedRangeType = false;
            _tableType = false;
            _sheetType = false;
            switch (value)
            {
                case ExcelSourceType.NamedRange:
                    _namedRangeType = true;
                    break;
                case ExcelSourceType.Table:
                    _tableType = true;
                    break;
                case ExcelSourceType.Sheet:
                default:
                    _sheetType = true;
                    break;
            }

            RaisePropertyChanged(nameof(SourceType));
        }
    }

    /// <summary>
    /// Unlike SourceType, this setter changes only its own flag; the other two are cleared when the
    /// listener calls UpdateSources, which sets SourceType.
    /// </summary>
    public bool SheetType
    {
        get => _sheetType;
        set
        {
            if (value == _sheetType)
            {
                return;
            }

            _sheetType = value;

            RaisePropertyChanged(nameof(SheetType));
        }
    }

    public bool TableType
    {
        get => _tableType;
        set
        {
            if (value == _tableType)
            {
                return;
            }

            _tableType = value;

            RaisePropertyChanged(nameof(TableType));
        }
    }

    public bool NamedRangeType
    {
        get => _namedRangeType;
        set
        {
            if (value == _namedRangeType)
            {
                return;
            }

            _namedRangeType = value;

            RaisePropertyChanged(nameof(NamedRangeType));
        }
    }

    public string? Source
    {
        get => _source;
        set
        {
            if (value == _source)
            {
                return;
            }

            _source = value;

            RaisePropertyChanged(nameof(Source));
        }
    }

    /// <summary>
    /// The schema is expected to hold one table per kind, named exactly like the enum member (for
    /// example Table), with one column per available source name.
    /// </summary>
    private void UpdateSources(ExcelSourceType excelSourceType)
    {
        Sources.Clear();
        SourceType = excelSourceType;
        var table = _schema.Tables.FirstOrDefault(t => t.Name.Name == excelSourceType.ToString());
        var collection = table?.Columns.Select(c => c.Name);
        Sources.AddRange(collection);
        // When the kind has no sources, Source keeps its previous value instead of being cleared.
        if (Sources.Any())
        {
            Source = Sources.FirstOrDefault();
        }
    }

    /// <summary>
    /// For example, source Sales on a sheet with only FirstRowIsHeader and SkipEmptyRows on gives
    /// From Sheet "Sales" FirstRowIsHeader SkipEmptyRows. Flags that are off yield null entries,
    /// which are filtered out before joining. An empty or null Source yields an empty query.
    /// </summary>
    public string Query => string.IsNullOrEmpty(Source) ? string.Empty : string.Join(" ", new[]
    {
        "From",
        SourceType.ToString(),
        $"\"{Source}\"",
        FirstRowIsHeader ? "FirstRowIsHeader" : null,
        SkipHiddenColumns ? "SkipHiddenColumns" : null,
        SkipHiddenRows ? "SkipHiddenRows" : null,
        SkipEmptyRows ? "SkipEmptyRows" : null,
    }.Where(x => x != null));

    public void ValidateViewModel() => Validate();

    /// <summary>
    /// Restores state from a query in the format Query produces; tokens are matched
    /// case-insensitively and unknown tokens are ignored.
    /// </summary>
    private void ParseInitialQuery(string? initialQuery)
    {
        // No query means defaults: all flags are true, written straight to the fields so no
        // notifications are raised.
        if (string.IsNullOrEmpty(initialQuery) || (ExpressionInfo)initialQuery == ExpressionInfo.EmptyString)
        {
            _firstRowIsHeader = true;
            _skipHiddenColumns = true;
            _skipHiddenRows = true;
            _skipEmptyRows = true;
            return;
        }

        var validFrom = false;
        _firstRowIsHeader = false;
        _skipHiddenColumns = false;
        _skipHiddenRows = false;
        _skipEmptyRows = false;
        // Tokens are split on spaces outside double quotes, so a quoted source name keeps its spaces.
        var parameters = System.Text.RegularExpressions.Regex.Matches(initialQuery, "\"[^\"]*\"|\\S+").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();
        for (var index = 0; index < parameters.Length; index++)
        {
            var query = parameters[index];
            // Only the first From followed by a valid kind name is honored; a later From falls
            // through to the flag checks and is skipped.
            if (!validFrom && query.Equals("From", System.StringComparison.InvariantCultureIgnoreCase) &&
                System.Enum.TryParse<ExcelSourceType>(parameters.ElementAtOrDefault(index + 1), true, out var excelSourceType))
            {
                SourceType = excelSourceType;
                // UpdateSources selects the kind's first source; the next line then overwrites it
                // with the name from the query, quotes removed.
                UpdateSources(SourceType);
                // A From clause with no third token leaves a null there, which becomes the source.
                Source = parameters.ElementAtOrDefault(index + 2)?.Trim('"');

                validFrom = true;
                // Skips the kind and source tokens. For From Table "My T" SkipEmptyRows, index
                // moves from 0 to 2, the loop step makes it 3, and SkipEmptyRows is read next.
                index += 2;
            }
            else if (query.Equals(nameof(FirstRowIsHeader), System.StringComparison.InvariantCultureIgnoreCase))
            {
                FirstRowIsHeader = true;
            }
            else if (query.Equals(nameof(SkipHiddenColumns), System.StringComparison.InvariantCultureIgnoreCase))
            {
                SkipHiddenColumns = true;
            }
            else if (query.Equals(nameof(SkipHiddenRows), System.StringComparison.InvariantCultureIgnoreCase))
            {
                SkipHiddenRows = true;
            }
            else if (query.Equals(nameof(SkipEmptyRows), System.StringComparison.InvariantCultureIgnoreCase))
            {
                SkipEmptyRows = true;
            }
        }
    }

    /// <summary>
    /// Member names appear verbatim in query text and are also the schema table names that
    /// UpdateSources looks up.
    /// </summary>
    private enum ExcelSourceType
    {
        Sheet,
        NamedRange,
        Table
    }
}
