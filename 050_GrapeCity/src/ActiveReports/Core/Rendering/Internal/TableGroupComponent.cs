/*
 * Represents one instance of a table grouping level during rendering. It is bound to a
 * GroupDataScope and to an index into the table definition's TableGroups. Nesting is resolved
 * lazily: SubGroups finds the next level's region in this group's data scope and asks the Table to
 * build those groups, while only the last level resolves a detail scope and exposes Details.
 * Header and footer rows are built through the Table, but become empty row sets when everything
 * below this group has no rows. Page breaks, the label and visibility are evaluated as expressions
 * against this group's data scope, and visibility can be inverted by interactive toggle state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class TableGroupComponent : RenderComponent, ITableGroupRegion, ITableGroup, IToggleReceiver, IDocumentMapItem, ISectionRegion, GrapeCity.ActiveReports.Extensibility.Rendering.IGroup
  {
    /// <summary>
    /// Position of this level in Table.Definition.TableGroups: 0 is the outermost level, and Count
    /// - 1 is the innermost level, which owns the details.
    /// </summary>
    private readonly int groupIndex;
    private GroupDataScope dataScope;
    private GrapeCity.ActiveReports.Rendering.Components.Table.Table table;
    /// <summary>
    /// Filled on the first read of SubGroups and reused afterwards.
    /// </summary>
    private IItemCollection<ITableGroup> subGroups;
    /// <summary>
    /// Stays null unless this is the innermost level and the table has details, so the null test in
    /// DetailScope repeats its check on each read in that case.
    /// </summary>
    private ListDataScope detailScope;
    internal TableGroupComponent(GrapeCity.ActiveReports.Rendering.Components.Table.Table table, int groupIndex, GroupDataScope dataScope)
    {
      this.Table = table;
      this.groupIndex = groupIndex;
      this.DataScope = dataScope;
    }

    public TableGroup Definition
    {
      get
      {
        return ((ItemCollection<TableGroup>) this.Table.Definition.TableGroups)[this.groupIndex];
      }
    }

    public GroupDataScope DataScope
    {
      get
      {
        return this.dataScope;
      }
      private set
      {
        this.dataScope = value;
      }
    }

    ITable ITableGroup.Table
    {
      get
      {
        return (ITable) this.Table;
      }
    }

    public GrapeCity.ActiveReports.Rendering.Components.Table.Table Table
    {
      get
      {
        return this.table;
      }
      private set
      {
        this.table = value;
      }
    }

    public IItemCollection<ITableGroup> SubGroups
    {
      get
      {
        if (this.subGroups == null)
        {
          // Example: with three table groups, the group at index 1 builds groups for index 2 from
          // the region named after group 2's grouping. The group at index 2 gets nextIndex 3,
          // which is not below 3, so it gets an empty collection.
          int nextIndex = this.groupIndex + 1;
          if (nextIndex < ((ItemCollection<TableGroup>) this.Table.Definition.TableGroups).Count)
          {
            TableGroup nextGroup = ((ItemCollection<TableGroup>) this.Table.Definition.TableGroups)[nextIndex];
            ListDataScope nextScope = (ListDataScope) (object) this.DataScope.GetRegion(nextGroup.Grouping.Name);
            this.subGroups = this.Table.CreateGroups((IDataScopeInternal) nextScope, nextIndex);
          }
          else
            this.subGroups = ItemCollectionExtensions.Empty<ITableGroup>();
        }
        return this.subGroups;
      }
    }

    private ListDataScope DetailScope
    {
      get
      {
        if (this.detailScope == null)
        {
          Details details = this.Table.Definition.Details;
          // Details without their own grouping are looked up under an empty region name.
          if (details != null && this.groupIndex == ((ItemCollection<TableGroup>) this.Table.Definition.TableGroups).Count - 1)
            this.detailScope = (ListDataScope) (object) this.DataScope.GetRegion(details.Grouping != null ? details.Grouping.Name : string.Empty);
        }
        return this.detailScope;
      }
    }

    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableHeaderFooterRows Header
    {
      get
      {
        // When nothing below has rows, the result keeps the definition's header settings but holds
        // no rows, so no header prints for an empty group.
        if (!this.HasNoRows)
          return this.Table.CreateHeaderFooter(this.Definition.Header, (IDataScopeInternal) this.DataScope);
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableHeaderFooterRows emptyRows = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableHeaderFooterRows) new TableHeaderFooterRows(this.Definition.Header, Enumerable.Empty<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableRow>());
        return emptyRows;
      }
    }

    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableHeaderFooterRows Footer
    {
      get
      {
        if (!this.HasNoRows)
          return this.Table.CreateHeaderFooter(this.Definition.Footer, (IDataScopeInternal) this.DataScope);
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableHeaderFooterRows emptyRows = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableHeaderFooterRows) new TableHeaderFooterRows(this.Definition.Footer, Enumerable.Empty<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableRow>());
        return emptyRows;
      }
    }

    private bool HasNoRows
    {
      get
      {
        // Recursive: the innermost level reports its detail scope's NoRows. An outer level is
        // empty only if it has at least one subgroup and every subgroup is empty. With neither a
        // detail scope nor subgroups, the result is false, so headers and footers still render.
        if (this.DetailScope != null)
          return this.DetailScope.NoRows;
        if (Enumerable.Any<TableGroupComponent>(Enumerable.Cast<TableGroupComponent>((IEnumerable) this.SubGroups)))
          return Enumerable.All<TableGroupComponent>(Enumerable.Cast<TableGroupComponent>((IEnumerable) this.SubGroups), (Func<TableGroupComponent, bool>) (group => group.HasNoRows));
        return false;
      }
    }

    public IItemCollection<ITableDetail> Details
    {
      get
      {
        // Uses the same innermost-level test as DetailScope, so the scope passed to CreateDetails
        // is the resolved detail region.
        if (this.Table.Definition.Details != null && this.groupIndex == ((ItemCollection<TableGroup>) this.Table.Definition.TableGroups).Count - 1)
          return this.Table.CreateDetails((IDataScopeInternal) this.DetailScope);
        return ItemCollectionExtensions.Empty<ITableDetail>();
      }
    }

    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DetailDataElementOutput
    {
      get
      {
        if (this.Table == null)
          return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput;
        return RenderTools.ConvertRdlDataElementOutput(this.Table.Definition.DetailDataElementOutput, this.Table.Definition);
      }
    }

    public string DetailDataCollectionName
    {
      get
      {
        if (this.Table == null)
          return (string) null;
        string name = this.Table.Definition.DetailDataCollectionName;
        // An explicit name wins. Otherwise, details grouped by at least one expression under the
        // name "Orders" give "Orders_Collection", and any other case gives "Detail_Collection".
        if (!string.IsNullOrEmpty(name))
          return name;
        Details details = this.Table.Definition.Details;
        if (details != null && details.Grouping != null && details.Grouping.GroupExpressions.Count > 0)
          name = details.Grouping.Name + "_Collection";
        else
          name = "Detail_Collection";
        return name;
      }
    }

    public string DetailDataElementName
    {
      get
      {
        if (this.Table == null)
          return (string) null;
        string name = this.Table.Definition.DetailDataElementName;
        // Falls back to the details grouping name when it has group expressions; otherwise it uses
        // "Detail".
        if (string.IsNullOrEmpty(name))
        {
          Details details = this.Table.Definition.Details;
          if (details != null && details.Grouping != null && details.Grouping.GroupExpressions.Count > 0)
            name = this.Table.Definition.Details.Grouping.Name;
          else
            name = "Detail";
        }
        return name;
      }
    }

    public bool KeepTogether
    {
      get
      {
        return this.Definition.KeepTogether;
      }
    }

    public string DataCollectionName
    {
      get
      {
        string name = this.Definition.Grouping.DataCollectionName;
        // Example: a grouping named "Region" with no DataCollectionName yields
        // "Region_Collection".
        if (string.IsNullOrEmpty(name))
          name = this.Definition.Grouping.Name + "_Collection";
        return name;
      }
    }

    public string DataElementName
    {
      get
      {
        string name = this.Definition.Grouping.DataElementName;
        if (string.IsNullOrEmpty(name))
          name = this.Definition.Grouping.Name;
        return name;
      }
    }

    public PageBreakLocation PageBreak
    {
      get
      {
        if (this.Definition.Grouping != null)
        {
          GrapeCity.ActiveReports.PageReportModel.PageBreak pageBreak = this.Definition.Grouping.PageBreak;
          // Disabled is an expression evaluated in this group's own scope, so the break can be
          // turned off for some group instances and not for others.
          if (!((IExpressionEvaluatorService) this.DataScope).Evaluate<bool>(pageBreak.Disabled))
            return pageBreak.BreakLocation;
          return PageBreakLocation.None;
        }
        return PageBreakLocation.None;
      }
    }

    public EndSection EndSection
    {
      get
      {
        if (this.Definition.Grouping != null)
        {
          GrapeCity.ActiveReports.PageReportModel.PageBreak pageBreak = this.Definition.Grouping.PageBreak;
          // A disabled break, or a missing grouping, yields EndSection.PageBreak rather than the
          // NewPage setting.
          if (!((IExpressionEvaluatorService) this.DataScope).Evaluate<bool>(pageBreak.Disabled))
            return pageBreak.NewPage.ToEndSection();
          return GrapeCity.ActiveReports.Layout.EndSection.PageBreak;
        }
        return GrapeCity.ActiveReports.Layout.EndSection.PageBreak;
      }
    }

    public string Label
    {
      get
      {
        if (this.Definition.Grouping == null)
          return string.Empty;
        return ((IExpressionEvaluatorService) this.DataScope).Evaluate<string>(this.Definition.Grouping.Label);
      }
    }

    public override IEnumerable<IRenderComponent> RenderComponents
    {
      get
      {
        // Yields detail components first, then every cell of the header rows, then every cell of
        // the footer rows. Header and Footer build new row sets on each read, and their rows are
        // cast to TableRowComponent.
        foreach (ITableDetail detail in this.Details)
          yield return (IRenderComponent) detail;
        foreach (IRenderComponent cell in Enumerable.SelectMany<TableRowComponent, IRenderComponent, IRenderComponent>(Enumerable.Cast<TableRowComponent>((IEnumerable) this.Header), (Func<TableRowComponent, IEnumerable<IRenderComponent>>) (row => Enumerable.Cast<IRenderComponent>((IEnumerable) row.Cells)), (Func<TableRowComponent, IRenderComponent, IRenderComponent>) ((row, rowCell) => rowCell)))
          yield return cell;
        foreach (IRenderComponent cell in Enumerable.SelectMany<TableRowComponent, IRenderComponent, IRenderComponent>(Enumerable.Cast<TableRowComponent>((IEnumerable) this.Footer), (Func<TableRowComponent, IEnumerable<IRenderComponent>>) (row => Enumerable.Cast<IRenderComponent>((IEnumerable) row.Cells)), (Func<TableRowComponent, IRenderComponent, IRenderComponent>) ((row, rowCell) => rowCell)))
          yield return cell;
      }
    }

    public bool NewSection
    {
      get
      {
        if (this.Definition.Grouping != null)
          return this.Definition.Grouping.NewSection;
        return false;
      }
    }

    public bool PreventOrphanedFooter
    {
      get
      {
        return this.Definition.PreventOrphanedFooter;
      }
    }

    /// <summary>
    /// Explicit IGroup members return fixed values, except LabelValue and Name, which come from
    /// Label and the grouping name; CustomProperties is a new empty collection on every read.
    /// </summary>
    GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.DataElementOutput
    {
      get
      {
        return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.ContentsOnly;
      }
    }

    object GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.LabelValue
    {
      get
      {
        return (object) this.Label;
      }
    }

    string GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.Custom
    {
      get
      {
        return (string) null;
      }
    }

    string GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.Name
    {
      get
      {
        return this.Definition.Grouping.Name;
      }
    }

    string GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.DataCollectionName
    {
      get
      {
        return (string) null;
      }
    }

    GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection GrapeCity.ActiveReports.Extensibility.Rendering.IGroup.CustomProperties
    {
      get
      {
        return new GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection();
      }
    }

    public bool Hidden
    {
      get
      {
        Visibility visibility = this.Definition.Visibility;
        if (visibility == null)
          return false;
        // Example: if Hidden evaluates to true and the toggle item's state has changed for the
        // matching scope, the result is false and the group is shown.
        bool hidden = ((IExpressionEvaluatorService) this.DataScope).Evaluate<bool>(visibility.Hidden);
        if (!string.IsNullOrEmpty(visibility.ToggleItem))
        {
          if (!this.IsToggled(this.DataScope, (object) this.Definition, visibility.ToggleItem))
            return hidden;
          return !hidden;
        }
        return hidden;
      }
    }

    /// <summary>
    /// ToggleMap gives how many scope levels to climb from this group to reach the scope that owns
    /// the toggle. A target missing from the map counts as not toggled.
    /// </summary>
    private bool IsToggled(IDataScopeInternal scope, object toggleTarget, string toggleItem)
    {
      IReportRenderingContext context = this.Table.RenderingContext;
      int depth;
      if (!context.ToggleMap.TryGetValue(toggleTarget, out depth))
        return false;
      while (scope != null)
      {
        // Post-decrement means a depth of 0 checks the current scope. A depth of 2 climbs to the
        // first parent, then to that parent's first parent. If the chain ends early, scope becomes
        // null and the result is false.
        if (depth-- > 0)
          scope = Enumerable.FirstOrDefault<IDataScope>((IEnumerable<IDataScope>) scope.Parents) as IDataScopeInternal;
        else
          break;
      }
      // The toggle state is keyed by the reached scope's Id, the toggle item name and the report's
      // internal name.
      return scope != null && context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(scope.Id, toggleItem, context.ReportInternalName));
    }

    public string ToggleItem
    {
      get
      {
        Visibility visibility = this.Definition.Visibility;
        return visibility == null ? (string) null : visibility.ToggleItem;
      }
    }

    public bool PreventOrphanedHeader
    {
      get
      {
        return this.Definition.PreventOrphanedHeader;
      }
    }
  }
}
