/*
 * Exposes a table definition to the renderer as data-bound components: header and footer rows,
 * group levels, detail members and columns, each built from the table's data scope, mostly as lazy
 * collections. Groups are made one level at a time from a group scope. Details come from the
 * groups when any exist, and from the table's own scope otherwise. CreateFillRows builds blank
 * filler rows: it takes the last detail row that spans every column as a template and reads the
 * RowNumber values of the last real detail row. It then returns a factory of hollow rows whose
 * RowNumber calls keep counting from those values.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;
using ITable = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITable;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;

#nullable enable
namespace GrapeCity.ActiveReports.Rendering.Components.Table
{
  internal sealed class Table :
    DataRegionBase2,
    IRenderedTable,
    ITable,
    IDataRegion,
    IOverflowItem,
    IReportItem,
    IRenderComponent,
    IServiceProvider,
    IDocumentMapItem,
    ISectionRegion,
    IPageRegion,
    IFixedSizeItem,
    IFrozen
  {
    /// <summary>
    /// Cache for columns built from the definition; filled on first use, and only when the program
    /// supplies no columns of its own.
    /// </summary>
    private IItemCollection<ITableColumn>? _columns;

    public Table(TableProgram table, IDataScopeInternal dataScope)
      : base(table, dataScope)
    {
    }

    private TableProgram MyProgram => (TableProgram) this.Program;

    public GrapeCity.ActiveReports.PageReportModel.Table Definition => (GrapeCity.ActiveReports.PageReportModel.Table) this.ReportItemDefinition;

    /// <summary>
    /// Header and Footer build new row components on every access, so callers that read them
    /// repeatedly get distinct objects each time.
    /// </summary>
    public ITableHeaderFooterRows? Header => this.CreateHeaderFooter(this.Definition.Header, this.DataScope);

    public ITableHeaderFooterRows? Footer => this.CreateHeaderFooter(this.Definition.Footer, this.DataScope);

    /// <summary>
    /// Top group level starts at index 0 on the table's own scope, cast to GroupScope.
    /// </summary>
    public IItemCollection<ITableGroup> TableGroups => this.CreateGroups((GroupScope) this.DataScope, 0);

    /// <summary>
    /// Creates one TableGroupComponent per member of the given scope, lazily, for the group level
    /// at groupIndex.
    /// </summary>
    public IItemCollection<ITableGroup> CreateGroups(GroupScope scope, int groupIndex)
    {
      // An index at or past the number of defined group levels yields an empty collection; with
      // two TableGroups, index 2 returns empty.
      if (groupIndex >= this.Definition.TableGroups.Count)
        return (IItemCollection<ITableGroup>) ItemCollectionExtensions.Empty<ITableGroup>();
      return (IItemCollection<ITableGroup>) scope.GetMembers().Select<GroupMemberScope, ITableGroup>((Func<GroupMemberScope, ITableGroup>) (member => (ITableGroup) new TableGroupComponent(this, groupIndex, member))).ToLazyItemCollection<ITableGroup>();
    }

    public IItemCollection<ITableDetail> Details
    {
      get
      {
        IItemCollection<ITableGroup> groups = this.TableGroups;
        // With no group members, details come straight from the table scope; otherwise they are
        // the concatenation of every top-level group's Details, in group order.
        return !groups.Any<ITableGroup>() ? this.CreateDetails((GroupScope) this.DataScope) : groups.SelectMany<ITableGroup, ITableDetail>((Func<ITableGroup, IEnumerable<ITableDetail>>) (group => group.Details)).ToLazyItemCollection<ITableDetail>();
      }
    }

    public IItemCollection<ITableDetail> CreateDetails(GroupScope scope)
    {
      GrapeCity.ActiveReports.PageReportModel.Details parent = this.Definition.Details;
      if (parent == null)
        return (IItemCollection<ITableDetail>) ItemCollectionExtensions.Empty<ITableDetail>();
      // A non-empty Grouping.Parent makes the details a recursive hierarchy, so members are walked
      // as a flattened tree rather than a flat list.
      if (parent.Grouping != null && !parent.Grouping.Parent.IsNullOrEmpty())
      {
        // Each member is paired with its successor, and the flag is true when there is no
        // successor or the successor is not a direct child of this member. For members A, A1, B
        // with A1 under A: A gets false, A1 gets true, B gets true. This collection is built
        // eagerly, unlike the lazy flat case.
        return scope.GetHierarchyMembers().SelectWithNext<GroupMemberScope, ITableDetail>((Func<GroupMemberScope, GroupMemberScope, ITableDetail>) ((member, next) => (ITableDetail) new TableDetailComponent(this, parent, member, next == null || !object.ReferenceEquals((object) next.ParentLevel, (object) member)))).ToItemCollection<ITableDetail>();
      }
      // Flat details never set the flag.
      return scope.GetMembers().Select<GroupMemberScope, ITableDetail>((Func<GroupMemberScope, ITableDetail>) (member => (ITableDetail) new TableDetailComponent(this, parent, member, false))).ToLazyItemCollection<ITableDetail>();
    }

    public DataElementOutput DetailDataElementOutput => this.Definition.Details == null ? DataElementOutput.NoOutput : RenderTools.ConvertRdlDataElementOutput(this.Definition.DetailDataElementOutput, this.Definition);

    /// <summary>
    /// Uses the explicit name when set; otherwise grouped details use the grouping name plus
    /// "_Collection" (grouping "G1" gives "G1_Collection"), and ungrouped ones "Detail_Collection".
    /// </summary>
    public string DetailDataCollectionName
    {
      get
      {
        string detailDataCollectionName = this.Definition.DetailDataCollectionName;
        if (!string.IsNullOrEmpty(detailDataCollectionName))
          return detailDataCollectionName;
        GrapeCity.ActiveReports.PageReportModel.Details details = this.Definition.Details;
        if (details != null && details.Grouping != null && details.Grouping.GroupExpressions.Count > 0)
          return "" + details.Grouping.Name + "_Collection";
        return "Detail_Collection";
      }
    }

    /// <summary>
    /// Same fallback order as DetailDataCollectionName, but without a suffix: explicit name, then
    /// grouping name, then "Detail".
    /// </summary>
    public string DetailDataElementName
    {
      get
      {
        string detailDataElementName = this.Definition.DetailDataElementName;
        if (!string.IsNullOrEmpty(detailDataElementName))
          return detailDataElementName;
        GrapeCity.ActiveReports.PageReportModel.Details details = this.Definition.Details;
        if (details != null && details.Grouping != null && details.Grouping.GroupExpressions.Count > 0)
          return details.Grouping.Name;
        return "Detail";
      }
    }

    public bool NewGroupingSection
    {
      get
      {
        return this.Definition.Details != null && this.Definition.Details.Grouping != null && this.Definition.Details.Grouping.NewSection;
      }
    }

    public IItemCollection<ITableColumn> Columns
    {
      get
      {
        // Program-supplied columns take precedence; otherwise definition columns are wrapped once
        // and cached in _columns.
        return (IItemCollection<ITableColumn>) this.MyProgram.Columns ?? this._columns ?? (this._columns = this.Definition.TableColumns.Cast<TableColumn>().Select<TableColumn, ITableColumn>((Func<TableColumn, ITableColumn>) (column => (ITableColumn) new TableColumnComponent(this, column, this.DataScope))).ToItemCollection<ITableColumn>());
      }
    }

    bool ITable.CanGrowHorizontally => true;

    [Obsolete("This property is obsolete. Use RepeatBlankRows instead.")]
    bool ITable.RepeatToFill => this.Definition.RepeatToFill;

    public RepeatBlankRows RepeatBlankRows => this.Definition.RepeatBlankRows;

    public bool PreventOrphanedFooter => this.Definition.PreventOrphanedFooter;

    /// <summary>
    /// Yields detail components first, then every header cell, then every footer cell, flattening
    /// the rows into their cells; header and footer rows must be TableRowComponent for the casts to
    /// succeed.
    /// </summary>
    public override IEnumerable<IRenderComponent> RenderComponents
    {
      get
      {
        foreach (ITableDetail detail in this.Details)
          yield return detail;
        foreach (IRenderComponent component in this.Header.Cast<TableRowComponent>().SelectMany<TableRowComponent, IRenderComponent, IRenderComponent>((Func<TableRowComponent, IEnumerable<IRenderComponent>>) (row => row.Cells.Cast<IRenderComponent>()), (Func<TableRowComponent, IRenderComponent, IRenderComponent>) ((_, cell) => cell)))
          yield return component;
        foreach (IRenderComponent component in this.Footer.Cast<TableRowComponent>().SelectMany<TableRowComponent, IRenderComponent, IRenderComponent>((Func<TableRowComponent, IEnumerable<IRenderComponent>>) (row => row.Cells.Cast<IRenderComponent>()), (Func<TableRowComponent, IRenderComponent, IRenderComponent>) ((_, cell) => cell)))
          yield return component;
      }
    }

    /// <summary>
    /// Pairs row definitions with render infos by position; Zip stops at the shorter sequence.
    /// </summary>
    public IEnumerable<ITableRow> CreateRows(
      TableRowCollection rowsDef,
      IEnumerable<RowRenderInfo> rowsPrograms,
      IDataScopeInternal dataScope)
    {
      return rowsDef.Zip<TableRow, RowRenderInfo, ITableRow>(rowsPrograms, (Func<TableRow, RowRenderInfo, ITableRow>) ((row, rowProgram) => (ITableRow) new TableRowComponent(this, row, rowProgram, dataScope)));
    }

    /// <summary>
    /// One RowRenderInfo per row definition, each bound to this table's definition and program.
    /// </summary>
    public IEnumerable<RowRenderInfo> CreateRowsPrograms(TableRowCollection rowsDef)
    {
      return rowsDef.Select<TableRow, RowRenderInfo>((Func<TableRow, RowRenderInfo>) (row => new RowRenderInfo(row, this.Definition, this.MyProgram)));
    }

    public ITableHeaderFooterRows CreateHeaderFooter(HeaderFooter def, IDataScopeInternal dataScope)
    {
      IEnumerable<RowRenderInfo> programs = this.CreateRowsPrograms(def.TableRows);
      return new HeaderFooterRows(def, this.CreateRows(def.TableRows, programs, dataScope));
    }

    /// <summary>
    /// Capped by the visible header rows: FrozenRows 3 with two visible header rows gives 2.
    /// </summary>
    public int FrozenRows => Math.Min(this.Definition.FrozenRows, ((IEnumerable<ITableRow>) this.Header).Count<ITableRow>((Func<ITableRow, bool>) (row => !row.Hidden)));

    /// <summary>
    /// Capped by the column count: 5 frozen columns on a 3-column table gives 3.
    /// </summary>
    public int FrozenColumns => this.Definition.FrozenColumns <= this.Definition.TableColumns.Count ? this.Definition.FrozenColumns : this.Definition.TableColumns.Count;

    /// <summary>
    /// Re-evaluated against the table scope on every read.
    /// </summary>
    public int MaxDetailsPerPage => this.MyProgram.MaxDetailsPerPage.Invoke(this.DataScope);

    public bool PreventOrphanedHeader => this.Definition.PreventOrphanedHeader;

    /// <summary>
    /// Returns a factory from a zero-based filler index to a blank row, or null when no template
    /// row exists. A group limits the search for the last real row to that group.
    /// </summary>
    public Func<int, ITableRow>? CreateFillRows(ITableGroup? group)
    {
      TableRow tableRow;
      GrapeCity.ActiveReports.PageReportModel.Details details = this.Definition.Details;
      // The template is the last detail row whose cell ColSpans add up to the column count; with 3
      // columns, spans 1 and 2 qualify, a single span-1 cell does not.
      tableRow = details == null ? (TableRow) null : ((IEnumerable<TableRow>) details.TableRows).LastOrDefault<TableRow>((Func<TableRow, bool>) (row => ((IEnumerable<TableCell>) row.TableCells).Sum<TableCell>((Func<TableCell, int>) (cell => cell.ColSpan)) == this.Columns.Count));
      TableRow tr = tableRow;
      if (tr == null)
        return (Func<int, ITableRow>) null;
      // The last real detail row is searched within the given group's subgroups and details, or
      // across the whole table when group is null.
      ITableRow tableRow1 = group == null ? this.LastDetailRow(this.TableGroups, (Func<IItemCollection<ITableDetail>>) (() => this.Details)) : this.LastDetailRow(group.SubGroups, (Func<IItemCollection<ITableDetail>>) (() => group.Details));
      // With no real row, RowNumber() without a scope argument starts from 0, so filler index 0
      // reports 1.
      IReadOnlyDictionary<string, int> scopedRowNumbers = tableRow1 == null ? (IReadOnlyDictionary<string, int>) new Dictionary<string, int>() { { "", 0 } } : Table.ExtractRowNumberValues(((TableRowComponent) tableRow1).DataScope);
      // The template cells and their programs are prepared once here; each factory call only binds
      // a new scope.
      Func<IDataScopeInternal, Table.HollowTableRow> fillRowFn = Table.HollowTableRow.Create(tr, this.RenderingContext);
      return (Func<int, ITableRow>) (rowIndex => (ITableRow) fillRowFn((IDataScopeInternal) this.CreateHollowScope(scopedRowNumbers, rowIndex)));
    }

    private Table.HollowScope CreateHollowScope(
      IReadOnlyDictionary<string, int> rowNumbers,
      int rowNumber)
    {
      // Adds 1 so filler index 0 continues one past the last real row's numbers.
      return new Table.HollowScope((IEvaluationContext) new Table.ExpressionContext(this.DataScope.EvaluationContext, rowNumbers, rowNumber + 1));
    }

    private static IReadOnlyDictionary<string, int> ExtractRowNumberValues(IDataScopeInternal dataScope)
    {
      Dictionary<string, int> rowNumbers = new Dictionary<string, int>();
      // Pairs each field expression of the scope's content with its index, which is the position
      // GetFieldValue reads.
      foreach ((ExpressionInfo info, int num) in dataScope.DataContent.Fields.Select<ExpressionInfo, (ExpressionInfo, int)>((Func<ExpressionInfo, int, (ExpressionInfo, int)>) ((field, index) => (field, index))))
      {
        // Only unqualified RowNumber calls count, matched case-insensitively.
        if (info is FunctionExpressionInfo functionExpressionInfo && functionExpressionInfo.Qualifier == (ExpressionInfo) null && string.Equals(functionExpressionInfo.MethodName, "RowNumber", StringComparison.OrdinalIgnoreCase))
        {
          int int32 = Convert.ToInt32(dataScope.GetFieldValue(num));
          // The scope key is the first argument as a constant string, or empty when there is no
          // argument or it is not a constant string.
          string scopeName = functionExpressionInfo.Arguments.Length != 0 ? functionExpressionInfo.Arguments[0].EvalConstString() ?? string.Empty : string.Empty;
          // A later RowNumber field with the same scope name overwrites an earlier one.
          rowNumbers[scopeName] = int32;
        }
      }
      return (IReadOnlyDictionary<string, int>) rowNumbers;
    }

    /// <summary>
    /// Recurses through group levels to find the last detail row spanning all columns. At each
    /// level the result comes from the last group, so it is null when that group has no such row.
    /// </summary>
    private ITableRow? LastDetailRow(
      IItemCollection<ITableGroup> tableGroups,
      Func<IItemCollection<ITableDetail>> getTableGroupDetails)
    {
      // At the leaf level, rows from all details are scanned and the last full-width one wins.
      return tableGroups.Any<ITableGroup>() ? ((IEnumerable<ITableGroup>) tableGroups).Select<ITableGroup, ITableRow>((Func<ITableGroup, ITableRow>) (group => this.LastDetailRow(group.SubGroups, (Func<IItemCollection<ITableDetail>>) (() => group.Details)))).LastOrDefault<ITableRow>() : ((IEnumerable<ITableDetail>) getTableGroupDetails()).SelectMany((Func<ITableDetail, IEnumerable<ITableRow>>) (detail => detail.Rows), (detail, row) => new { detail, row }).Where(pair => ((IEnumerable<ITableCell>) pair.row.Cells).Sum<ITableCell>((Func<ITableCell, int>) (cell => cell.ColSpan)) == this.Columns.Count).Select(pair => pair.row).LastOrDefault<ITableRow>();
    }

    /// <summary>
    /// A blank row that is never hidden and has no toggle, label or action; its height is the
    /// template row's height.
    /// </summary>
    private class HollowTableRow : ITableRow, IToggleReceiver, IDocumentMapItem, IActionableItem
    {
      public static Func<IDataScopeInternal, Table.HollowTableRow> Create(
        TableRow originalDef,
        IReportRenderingContext ctx)
      {
        // For each template cell, the first report item is taken and a program is built once with
        // empty content. The per-scope function then wraps a fresh HollowItem in a HollowCell.
        Func<IDataScopeInternal, ITableCell>[] cellsFns = ((IEnumerable<TableCell>) originalDef.TableCells).Select(rdlCell => new { rdlCell, originalCellItem = rdlCell.ReportItems.First<ReportItem>() }).Select(cell => new { cell, program = new ReportItemProgram<ReportItem>(ctx, cell.originalCellItem, Content.Empty, null, true) }).Select(compundCell => (Func<IDataScopeInternal, ITableCell>) (dataScope => (ITableCell) new Table.HollowCell(compundCell.cell.rdlCell, (IReportItem) new Table.HollowItem(compundCell.cell.originalCellItem, ctx, dataScope, (IReportItemProgram<ReportItem>) compundCell.program)))).ToArray<Func<IDataScopeInternal, ITableCell>>();
        // Cells is a deferred Select, so each enumeration of a row's Cells creates new cell and
        // item objects.
        return (Func<IDataScopeInternal, Table.HollowTableRow>) (dataScope => new Table.HollowTableRow(((IEnumerable<Func<IDataScopeInternal, ITableCell>>) cellsFns).Select<Func<IDataScopeInternal, ITableCell>, ITableCell>((Func<Func<IDataScopeInternal, ITableCell>, ITableCell>) (cellFn => cellFn(dataScope))), originalDef.Height));
      }

      public HollowTableRow(IEnumerable<ITableCell> cells, Length height)
      {
        this.Cells = cells;
        this.Height = height;
      }

      public string ToggleItem => (string) null;

      public bool Hidden => false;

      public string Label => (string) null;

      public IAction Action => (IAction) EmptyAction.Instance;

      public IEnumerable<ITableCell> Cells { get; }

      public Length Height { get; }

      public bool CanShrink => false;
    }

    /// <summary>
    /// Wraps exactly one item and copies span and merge settings from the template cell; it offers
    /// no services or child components.
    /// </summary>
    private class HollowCell : ITableCell, IRenderComponent, IServiceProvider, IReportItemContainer
    {
      private readonly TableCell _originalDef;
      private readonly IReportItem _item;

      public HollowCell(TableCell originalDef, IReportItem item)
      {
        this._originalDef = originalDef;
        this._item = item;
      }

      public object? GetService(Type service) => (object) null;

      public IEnumerable<IRenderComponent> RenderComponents
      {
        get => Enumerable.Empty<IRenderComponent>();
      }

      public IEnumerable<IReportItem> ReportItems => (IEnumerable<IReportItem>) new IReportItem[1]
      {
        this._item
      };

      public MergePolicy AutoMerge => this._originalDef.AutoMergeMode;

      public int ColSpan => this._originalDef.ColSpan;

      public int RowSpan => this._originalDef.RowSpan;
    }

    /// <summary>
    /// A text item carrying no value or position. It reuses the template item's ZIndex, style name,
    /// KeepTogether and data element name, and prefixes "#filler" to its name.
    /// </summary>
    public class HollowItem : ITextItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IReportItedalteVik
    {
      private readonly ReportItem _originalDef;
      private readonly IReportRenderingContext _ctx;
      private readonly IDataScopeInternal _dataScope;
      private IStyle? _style;

      public HollowItem(
        ReportItem originalDef,
        IReportRenderingContext ctx,
        IDataScopeInternal dataScope,
        IReportItemProgram<ReportItem> program)
      {
        this._originalDef = originalDef;
        this._ctx = ctx;
        this._dataScope = dataScope;
        // Target device is computed once from the template item.
        this.TargetDevice = RomUtils.GetTargetDevice(this._originalDef);
        this.Program = program;
      }

      public object? GetService(Type service) => (object) null;

      public IEnumerable<IRenderComponent> RenderComponents
      {
        get => Enumerable.Empty<IRenderComponent>();
      }

      public string Label => (string) null;

      public string Name => "#filler" + this._originalDef.Name;

      public string? DataElementName => this._originalDef.DataElementName;

      public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;

      public Length Top => Length.Empty;

      public Length Left => Length.Empty;

      public Length Width => Length.Empty;

      public Length Height => Length.Empty;

      public string Bookmark => (string) null;

      public string? ToolTip => (string) null;

      public int ZIndex => this._originalDef.ZIndex;

      public IStyle Style
      {
        // Style is created on first access from the program's style, evaluated in this item's
        // scope, and then cached.
        get => this._style ?? (this._style = this._ctx.CreateStyle(this.Program.Style, this._dataScope));
      }

      public bool Hidden => false;

      public IAction Action => (IAction) EmptyAction.Instance;

      public string ToggleItem => (string) null;

      /// <summary>
      /// Initialization and clicks have no effect; OnClick reports no change.
      /// </summary>
      public void Initialize(IDataScope dataScope, IPropertyBag? propertyBag)
      {
      }

      public ChangeResult OnClick(
        IReportItem component,
        int x,
        int y,
        string id,
        MouseButton button)
      {
        return ChangeResult.None;
      }

      public bool IsDynamicallyHidden => false;

      public string? StyleName => (string) this._originalDef.Style.StyleName;

      public TargetDeviceKind TargetDevice { get; }

      public bool KeepTogether => this._originalDef.KeepTogether;

      public DataElementStyle DataElementStyle { get; }

      public object? Value { get; }

      public string? ContentValue { get; }

      public IDataScopeInternal DataScope => this._dataScope;

      public IReportItemProgram<ReportItem> Program { get; }

      public ReportItem ReportItemDefinition => this._originalDef;

      public ReportItemKey ReportItemKey { get; }

      public bool RequiresRenderingServices => this.Program.RequiresRenderingServices;

      /// <summary>
      /// Produces a copy bound to another scope that shares the template and program.
      /// </summary>
      public Table.HollowItem Fork(IDataScopeInternal dataScope)
      {
        return new Table.HollowItem(this._originalDef, this._ctx, dataScope, this.Program);
      }
    }

    /// <summary>
    /// Forwards everything to the wrapped context except RowNumber, which it answers from the
    /// captured base numbers plus this row's offset.
    /// </summary>
    private class ExpressionContext : IEvaluationContext, IExpressionContext, IDynamicObject
    {
      private readonly IEvaluationContext _globalCtx;
      private readonly IReadOnlyDictionary<string, int> _rowNumbers;
      private readonly int _rowNumber;

      public ExpressionContext(
        IEvaluationContext globalCtx,
        IReadOnlyDictionary<string, int> rowNumbers,
        int rowNumber)
      {
        this._globalCtx = globalCtx;
        this._rowNumbers = rowNumbers;
        this._rowNumber = rowNumber;
      }

      public object? GetValue(string key) => this._globalCtx.GetValue(key);

      public object? Invoke(string name, object?[]? args)
      {
        if (!string.Equals(name, "RowNumber", StringComparison.OrdinalIgnoreCase))
          return this._globalCtx.Invoke(name, args);
        int num;
        // No argument, or a single null argument, looks up the empty key; otherwise the first
        // argument's text is the key. An unknown key returns null.
        if (!this._rowNumbers.TryGetValue(args.Length != 0 ? (args.Length != 1 || args[0] != null ? args[0]!.ToString() : string.Empty) : string.Empty, out num))
          return (object) null;
        // With base {"": 10} and offset 3 (filler index 2), RowNumber() returns 13.
        return (object) (num + this._rowNumber);
      }

      public System.Globalization.CultureInfo Culture => this._globalCtx.Culture;

      public IEvaluationContext Fork(RenderingContext renderingContext)
      {
        // Forking keeps the same base numbers and offset over the forked global context.
        return (IEvaluationContext) new Table.ExpressionContext(this._globalCtx.Fork(renderingContext), this._rowNumbers, this._rowNumber);
      }
    }

    /// <summary>
    /// A scope with no name, parents, data or region: every field value is null and every
    /// expression is reported valid. Values therefore come only from the evaluation context, such
    /// as RowNumber and globals.
    /// </summary>
    public class HollowScope : IDataScopeInternal, IDataScope, IExpressionEvaluatorService
    {
      public HollowScope(IEvaluationContext evaluationContext)
      {
        this.EvaluationContext = evaluationContext;
      }

      public string Name => (string) null;

      public IDataScope[] Parents => Array.Empty<IDataScope>();

      public int Id => 0;

      public bool IsValid(ExpressionInfo ei) => true;

      public DataTree<object?>.Scope? Scope => (DataTree<object>.Scope) null;

      public Content DataContent => Content.Empty;

      public object? GetFieldValue(int i) => (object) null;

      public IEvaluationContext EvaluationContext { get; }

      public IDataScopeInternal GetRegion(string? regionName) => (IDataScopeInternal) null;

      public object? Evaluate(ExpressionInfo ei)
      {
        // A null expression evaluates to null; any other is evaluated against the wrapped context.
        return ei == (ExpressionInfo) null ? (object) null : ei.Evaluate(this.EvaluationContext).ToObject();
      }
    }
  }
}
