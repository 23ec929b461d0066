/*
 * Represents one level of a table's grouping during rendering, bound to the data scope of a single
 * group instance. The group index picks this level's definition from the table's TableGroups list.
 * Child groups for the next index are built lazily from this scope, and only the last level
 * resolves a details scope. Header, footer and detail rows are created on demand through the
 * owning table, and the header and footer become empty row sets when no data lies beneath the
 * group. Other members map the definition to naming, paging, label and visibility values, and a
 * toggle state can flip visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using Table = GrapeCity.ActiveReports.Rendering.Components.Table.Table;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using PageBreakLocation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class TableGroupComponent : RenderComponentBase, IRenderedTableGroup, ITableGroup, IToggleReceiver, IDocumentMapItem, ISectionRegion, IGroup
  {
    /// <summary>
    /// Position of this level's definition in Table.Definition.TableGroups; index + 1 is the nested
    /// level.
    /// </summary>
    private readonly int groupIndex;
    private GroupMemberScope dataScope;
    private Table table;
    private IItemCollection<ITableGroup> subGroups;
    private GroupScope detailsScope;

    internal TableGroupComponent(Table table, int groupIndex, GroupMemberScope dataScope)
    {
      this.Table = table;
      this.groupIndex = groupIndex;
      this.DataScope = dataScope;
    }

    public TableGroup Definition => (TableGroup) this.Table.Definition.TableGroups[this.groupIndex];

    public GroupMemberScope DataScope
    {
      get => this.dataScope;
      private set => this.dataScope = value;
    }

    ITable ITableGroup.Table => (ITable) this.Table;

    public Table Table
    {
      get => this.table;
      private set => this.table = value;
    }

    public IItemCollection<ITableGroup> SubGroups
    {
      get
      {
        // Built once and cached. For example, with three TableGroups, index 0 builds groups for
        // index 1, while index 2 gets an empty collection.
        if (this.subGroups == null)
        {
          int nextIndex = this.groupIndex + 1;
          if (nextIndex < this.Table.Definition.TableGroups.Count)
          {
            TableGroup nextGroup = this.Table.Definition.TableGroups[nextIndex];
            // The child region is looked up by the next grouping's name inside this group
            // instance's own scope.
            GroupScope groupScope = (GroupScope) this.DataScope.GetRegion(nextGroup.Grouping.Name);
            this.subGroups = this.Table.CreateGroups(groupScope, nextIndex);
          }
          else
            this.subGroups = ItemCollectionExtensions.Empty<ITableGroup>();
        }
        return this.subGroups;
      }
    }

    private GroupScope DetailsScope
    {
      get
      {
        // Resolved only for the innermost level when the table defines details. If details has no
        // grouping, the region is looked up under the empty name.
        if (this.detailsScope == null)
        {
          Details details = this.Table.Definition.Details;
          if (details != null && this.groupIndex == this.Table.Definition.TableGroups.Count - 1)
            this.detailsScope = (GroupScope) this.DataScope.GetRegion(details.Grouping != null ? details.Grouping.Name : string.Empty);
        }
        return this.detailsScope;
      }
    }

    public ITableHeaderFooterRows Header
    {
      get
      {
        // When nothing lies beneath, an empty row set is returned, but it still carries the
        // definition's repeat and print-at-bottom flags.
        if (!this.HasNoRows)
          return (ITableHeaderFooterRows) this.Table.CreateHeaderFooter(this.Definition.Header, this.DataScope);
        ITableHeaderFooterRows rows = (ITableHeaderFooterRows) new HeaderFooterRows(this.Definition.Header, Enumerable.Empty<ITableRow>());
        return rows;
      }
    }

    public ITableHeaderFooterRows Footer
    {
      get
      {
        if (!this.HasNoRows)
          return (ITableHeaderFooterRows) this.Table.CreateHeaderFooter(this.Definition.Footer, this.DataScope);
        ITableHeaderFooterRows rows = (ITableHeaderFooterRows) new HeaderFooterRows(this.Definition.Footer, Enumerable.Empty<ITableRow>());
        return rows;
      }
    }

    private bool HasNoRows
    {
      get
      {
        // The innermost level uses the details scope's NoRows flag. Other levels are empty only
        // when there is at least one subgroup and every subgroup is empty, so a level with no
        // subgroup instances counts as having rows.
        return this.DetailsScope != null ? this.DetailsScope.NoRows : this.SubGroups.Cast<TableGroupComponent>().Any<TableGroupComponent>() && this.SubGroups.Cast<TableGroupComponent>().All<TableGroupComponent>(group => group.HasNoRows);
      }
    }

    public IItemCollection<ITableDetail> Details
    {
      get
      {
        // Uses the same innermost-level condition as DetailsScope, so details appear only at the
        // last grouping level.
        if (this.Table.Definition.Details != null && this.groupIndex == this.Table.Definition.TableGroups.Count - 1)
          return this.Table.CreateDetails(this.DetailsScope);
        return ItemCollectionExtensions.Empty<ITableDetail>();
      }
    }

    public DataElementOutput DetailDataElementOutput
    {
      get
      {
        return this.Table == null ? DataElementOutput.NoOutput : RenderTools.ConvertRdlDataElementOutput(this.Table.Definition.DetailDataElementOutput, (ReportItem) this.Table.Definition);
      }
    }

    public string DetailDataCollectionName
    {
      get
      {
        if (this.Table == null)
          return (string) null;
        string name = this.Table.Definition.DetailDataCollectionName;
        if (!string.IsNullOrEmpty(name))
          return name;
        Details details = this.Table.Definition.Details;
        // Default name: the details grouping name plus "_Collection" when that grouping has
        // expressions, otherwise "Detail_Collection".
        return details != null && details.Grouping != null && details.Grouping.GroupExpressions.Count > 0 ? details.Grouping.Name + "_Collection" : "Detail_Collection";
      }
    }

    public string DetailDataElementName
    {
      get
      {
        if (this.Table == null)
          return (string) null;
        string name = this.Table.Definition.DetailDataElementName;
        if (string.IsNullOrEmpty(name))
        {
          Details details = this.Table.Definition.Details;
          name = details == null || details.Grouping == null || details.Grouping.GroupExpressions.Count <= 0 ? "Detail" : this.Table.Definition.Details.Grouping.Name;
        }
        return name;
      }
    }

    public bool KeepTogether => this.Definition.KeepTogether;

    public string DataCollectionName
    {
      get
      {
        // For example, a grouping named "Region" with no explicit collection name yields
        // "Region_Collection".
        string name = this.Definition.Grouping.DataCollectionName;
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
        return this.Definition.Grouping != null ? (PageBreakLocation) this.Definition.Grouping.PageBreak.BreakLocation : PageBreakLocation.None;
      }
    }

    public EndSection EndSection
    {
      get
      {
        // Without a grouping, the section ends with a page break.
        return this.Definition.Grouping != null ? this.Definition.Grouping.PageBreak.NewPage.ToEndSection() : EndSection.PageBreak;
      }
    }

    public string Label
    {
      get
      {
        // The label expression is evaluated against this instance's scope, so each group instance
        // can get its own label.
        return this.Definition.Grouping == null ? string.Empty : this.DataScope.Evaluate<string>(this.Definition.Grouping.Label);
      }
    }

    public override IEnumerable<IRenderComponent> RenderComponents
    {
      get
      {
        // Details come first, then every cell of each header row, then every cell of each footer
        // row. The casts expect the table to produce TableRowComponent rows.
        foreach (ITableDetail detail in this.Details)
          yield return detail;
        foreach (IRenderComponent cell in this.Header.Cast<TableRowComponent>().SelectMany(row => row.Cells.Cast<IRenderComponent>()))
          yield return cell;
        foreach (IRenderComponent cell in this.Footer.Cast<TableRowComponent>().SelectMany(row => row.Cells.Cast<IRenderComponent>()))
          yield return cell;
      }
    }

    public bool NewSection
    {
      get => this.Definition.Grouping != null && this.Definition.Grouping.NewSection;
    }

    public bool PreventOrphanedFooter => this.Definition.PreventOrphanedFooter;

    /// <summary>
    /// Through IGroup this component reports fixed values: contents-only output, no custom data, no
    /// collection name, and a new empty property set on every read.
    /// </summary>
    DataElementOutput IGroup.DataElementOutput => DataElementOutput.ContentsOnly;

    object IGroup.LabelValue => (object) this.Label;

    string IGroup.Custom => (string) null;

    string IGroup.Name => this.Definition.Grouping.Name;

    string IGroup.DataCollectionName => (string) null;

    CustomPropertyCollection IGroup.CustomProperties => new CustomPropertyCollection();

    public bool Hidden
    {
      get
      {
        Visibility visibility = this.Definition.Visibility;
        if (visibility == null)
          return false;
        bool hidden = this.DataScope.Evaluate<bool>(visibility.Hidden);
        // The evaluated Hidden value is inverted only when a ToggleItem is set and its toggle
        // state has changed for the matching scope.
        return !string.IsNullOrEmpty(visibility.ToggleItem) && this.IsToggleStateChanged(this.DataScope, (object) this.Definition, visibility.ToggleItem) ? !hidden : hidden;
      }
    }

    private bool IsToggleStateChanged(IDataScopeInternal scope, object key, string toggleItem)
    {
      IReportRenderingContext context = this.Table.RenderingContext;
      int depth;
      // The toggle map gives how many parent scopes to climb. A definition that is not in the map
      // never counts as toggled.
      if (!context.ToggleMap.TryGetValue(key, out depth))
        return false;
      // Climbs through the first parent once per unit of depth; for example, depth 2 moves from
      // this group's scope to its grandparent. Running out of parents yields false.
      for (; scope != null && depth-- > 0; scope = scope.Parents.FirstOrDefault<IDataScope>() as IDataScopeInternal)
        ;
      // The toggle state is keyed by the id of that ancestor scope, the toggle item name and the
      // report's internal name.
      return scope != null && context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(scope.Id, toggleItem, context.ReportInternalName));
    }

    public string ToggleItem => this.Definition.Visibility?.ToggleItem;

    public bool PreventOrphanedHeader => this.Definition.PreventOrphanedHeader;
  }
}
