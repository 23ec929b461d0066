/*
 * Edits one Excel data set and reads or writes its query text. The source kind (sheet, named range
 * or table) is kept as an enum plus three flags of which one is on. Turning a flag on makes a
 * listener reload the source names from the schema table named after that kind and select the
 * first. Query renders the kind, the quoted source name and the four option flags as
 * space-separated tokens, and ParseInitialQuery reads the same format back. The constructor
 * subscribes first, loads the sheet list, and then parses the initial query, so parsed values
 * override the defaults.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
  using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
  using GrapeCity.Viewer.Common.Model;

  internal class ExcelDataSetViewModel : DataSetViewModel
  {
    private string _source;
    private ExcelSourceType _sourceType;
    /// <summary>
    /// Schema whose tables named Sheet, NamedRange and Table list the available sources as their
    /// column names.
    /// </summary>
    private readonly DataSchema _schema;
    /// <summary>
    /// Names offered for Source; each UpdateSources call clears and refills it.
    /// </summary>
    public BindingList<string> Sources { get; set; } = new BindingList<string>();
    private bool _tableType;
    private bool _namedRangeType;
    private bool _skipHiddenColumns = true;
    private bool _skipHiddenRows = true;
    private bool _skipEmptyRows = true;
    private bool _firstRowIsHeader = true;
    /// <summary>
    /// Starts true because _sourceType begins at Sheet, the enum's default value. The first
    /// UpdateSources(Sheet) call therefore returns early in the SourceType setter and leaves the
    /// flags as initialised here.
    /// </summary>
    private bool _sheetType = true;

    public ExcelDataSetViewModel(DataSchema schema, IValidator validator, string initialQuery = null) :
      base(validator)
    {
      _schema = schema;
      SubscribeToModelChanges();
      UpdateSources(ExcelSourceType.Sheet);
      ParseInitialQuery(initialQuery);
    }

    /// <summary>
    /// Each listener acts only when its flag becomes true. When the UI turns one flag off and
    /// another on, the sources reload once, for the kind that was turned on.
    /// </summary>
    private void SubscribeToModelChanges()
    {
      this.Listen(m => m.NamedRangeType, () =>
      {
        if (NamedRangeType)
          UpdateSources(ExcelSourceType.NamedRange);
      });
      this.Listen(m => m.TableType, () =>
      {
        if (TableType)
          UpdateSources(ExcelSourceType.Table);
      });
      this.Listen(m => m.SheetType, () =>
      {
        if (SheetType)
          UpdateSources(ExcelSourceType.Sheet);
      });
    }

    public bool SkipHiddenColumns
    {
      get => _skipHiddenColumns;
      set
      {
        if (value == _skipHiddenColumns) return;
        _skipHiddenColumns = value;
        RaisePropertyChanged(nameof(SkipHiddenColumns));
      }
    }

    public bool SkipHiddenRows
    {
      get => _skipHiddenRows;
      set
      {
        if (value == _skipHiddenRows) return;
        _skipHiddenRows = value;
        RaisePropertyChanged(nameof(SkipHiddenRows));
      }
    }

    public bool SkipEmptyRows
    {
      get => _skipEmptyRows;
      set
      {
        if (value == _skipEmptyRows) return;
        _skipEmptyRows = value;
        RaisePropertyChanged(nameof(SkipEmptyRows));
      }
    }

    public bool FirstRowIsHeader
    {
      get => _firstRowIsHeader;
      set
      {
        if (value == _firstRowIsHeader) return;
        _firstRowIsHeader = value;
        RaisePropertyChanged(nameof(FirstRowIsHeader));
      }
    }

    /// <summary>
    /// Writes the three flag backing fields directly, so selecting a kind clears the other two
    /// without raising their change notifications; only SourceType's change is raised. A value
    /// outside the three named cases falls to the default branch and counts as a sheet.
    /// </summary>
    private ExcelSourceType SourceType
    {
      get => _sourceType;
      set
      {
        if (value == _sourceType) return;
        _sourceType = value;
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

    public bool SheetType
    {
      get => _sheetType;
      set
      {
        if (value == _sheetType) return;
        _sheetType = value;
        RaisePropertyChanged(nameof(SheetType));
      }
    }

    public bool TableType
    {
      get => _tableType;
      set
      {
        if (value == _tableType) return;
        _tableType = value;
        RaisePropertyChanged(nameof(TableType));
      }
    }

    public bool NamedRangeType
    {
      get => _namedRangeType;
      set
      {
        if (value == _namedRangeType) return;
        _namedRangeType = value;
        RaisePropertyChanged(nameof(NamedRangeType));
      }
    }

    public string Source
    {
      get => _source;
      set
      {
        if (value == _source) return;
        _source = value;
        RaisePropertyChanged(nameof(Source));
      }
    }

    /// <summary>
    /// Clears the list first. A kind with no matching schema table leaves the list empty and Source
    /// unchanged. When entries exist, the first becomes Source and replaces any earlier choice.
    /// </summary>
    private void UpdateSources(ExcelSourceType excelSourceType)
    {
      Sources.Clear();
      SourceType = excelSourceType;
      var table = _schema.Tables.FirstOrDefault(t => t.Name.Name == excelSourceType.ToString());
      var sources = table?.Columns.Select(c => c.Name);
      Sources.AddRange(sources);
      if (Sources.Any())
        Source = Sources.FirstOrDefault();
    }

    /// <summary>
    /// Empty when no source is chosen. Example: source Sheet1 of kind Sheet with only
    /// FirstRowIsHeader set gives From Sheet "Sheet1" FirstRowIsHeader. Options that are off are
    /// dropped rather than written as false.
    /// </summary>
    public string Query => string.IsNullOrEmpty(Source)
      ? string.Empty
      : string.Join(" ", new[]
      {
          "From",
          SourceType.ToString(),
          "\"" + Source + "\"",
          FirstRowIsHeader ? "FirstRowIsHeader" : null,
          SkipHiddenColumns ? "SkipHiddenColumns" : null,
          SkipHiddenRows ? "SkipHiddenRows" : null,
          SkipEmptyRows ? "SkipEmptyRows" : null
      }.Where(x => x != null));

    public void ValidateViewModel() => Validate();

    /// <summary>
    /// An empty query, or one equal to the expression empty string, keeps all four options on.
    /// Otherwise all options start off and only those named in the query turn on, so a stored query
    /// without SkipEmptyRows reloads with it off. Tokens match case-insensitively, and unknown
    /// tokens are ignored.
    /// </summary>
    private void ParseInitialQuery(string initialQuery)
    {
      if (string.IsNullOrEmpty(initialQuery) || initialQuery == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
      {
        _firstRowIsHeader = true;
        _skipHiddenColumns = true;
        _skipHiddenRows = true;
        _skipEmptyRows = true;
        return;
      }
      bool isFromParsed = false;

      _firstRowIsHeader = false;
      _skipHiddenColumns = false;
      _skipHiddenRows = false;
      _skipEmptyRows = false;

      // Tokens are split on spaces outside double quotes, so a quoted source name keeps its spaces.
      var query = System.Text.RegularExpressions.Regex.Matches(initialQuery, "\"[^\"]*\"|\\S+").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();
      for (int i = 0; i < query.Length; i++)
      {
        var token = query[i];
        // Only the first From followed by a kind name is used. Enum.TryParse here ignores case and
        // also accepts numeric text, so From 2 selects Table. A From with no valid kind after it
        // is passed over like any other unknown token.
        if (!isFromParsed && token.Equals("From", StringComparison.InvariantCultureIgnoreCase) &&
          Enum.TryParse(query.ElementAtOrDefault(i + 1), true, out ExcelSourceType excelSourceType))
        {
          SourceType = excelSourceType;
          UpdateSources(SourceType);
          // The source is set after UpdateSources, so it overrides the default first entry even
          // when the name is not in the list. If From is the last or second-to-last token, the
          // name is null here and so is the source.
          Source = query.ElementAtOrDefault(i + 2)?.Trim('"');
          isFromParsed = true;
          // Skips the kind and name tokens. Example: From Table "Sales Data" SkipEmptyRows yields
          // kind Table, source Sales Data and only SkipEmptyRows on.
          i += 2;
        }
        else if (token.Equals("FirstRowIsHeader", StringComparison.InvariantCultureIgnoreCase))
          FirstRowIsHeader = true;
        else if (token.Equals("SkipHiddenColumns", StringComparison.InvariantCultureIgnoreCase))
          SkipHiddenColumns = true;
        else if (token.Equals("SkipHiddenRows", StringComparison.InvariantCultureIgnoreCase))
          SkipHiddenRows = true;
        else if (token.Equals("SkipEmptyRows", StringComparison.InvariantCultureIgnoreCase))
          SkipEmptyRows = true;
      }
    }
    private enum ExcelSourceType
    {
      Sheet,
      NamedRange,
      Table,
    }
  }
}
