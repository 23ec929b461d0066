/*
 * Supplies the table designer's property-grid entries and its rules for adding content.
 * AddShadowProxies registers shadow properties whose values are read through selectors on a newly
 * built Table, each with category, description and display attributes. Filters is the one entry
 * bound to this designer's own list instead of the model table. The other members pick the grid
 * cell that receives a new item, decide whether a dragged type or dropped component is accepted,
 * and build a default row holding one cell per existing table column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    [ToolboxItem(false)]
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Registers the shadow properties. The rootComponent argument only decides whether the
        /// page-break properties are added.
        /// </summary>
        private void AddShadowProxies(
      IComponent rootComponent)
        {
            GrapeCity.ActiveReports.PageReportModel.Table dataRegion = new GrapeCity.ActiveReports.PageReportModel.Table();
            // Seeds the designer's Filters list with a copy of the new table's filter collection,
            // taken before the Filters property is registered further down.
            this.Filters = Enumerable.ToList<Filter>(((DataRegion)dataRegion).Filters);
            // Drops the inherited RepeatWith shadow entry so a table designer does not offer it.
            this.ShadowProperties.Remove("RepeatWith");
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, string>(dataRegion, x => x.DataElementName, (Attribute)Categories.Data, (Attribute)new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyDataElementName));
            // Header, Footer, Details and TableGroups are registered with BrowsableAttribute.No,
            // so the grid hides them even though they stay registered as shadow properties.
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, GrapeCity.ActiveReports.PageReportModel.Header>(dataRegion, x => x.Header, (Attribute)Categories.Layout, (Attribute)BrowsableAttribute.No, (Attribute)new DescriptionAttribute(CommonResources.PropertyHeaderDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyHeader));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, GrapeCity.ActiveReports.PageReportModel.Footer>(dataRegion, x => x.Footer, (Attribute)Categories.Layout, (Attribute)BrowsableAttribute.No, (Attribute)new DescriptionAttribute(CommonResources.PropertyFooterDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyFooter));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, string>(dataRegion, x => x.DetailDataCollectionName, (Attribute)Categories.Data, (Attribute)new DescriptionAttribute(CommonResources.PropertyDetailDataCollectionNameDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyDetailDataCollectionName));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, string>(dataRegion, x => x.DetailDataElementName, (Attribute)Categories.Data, (Attribute)new DescriptionAttribute(CommonResources.PropertyDetailDataElementNameDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyDetailDataElementName));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, GrapeCity.ActiveReports.PageReportModel.DataElementOutput>(dataRegion, x => x.DetailDataElementOutput, (Attribute)Categories.Data, (Attribute)new DescriptionAttribute(CommonResources.PropertyDetailDataElementOutputDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyDetailDataElementOutput));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, string>(dataRegion, x => x.DataSetName, (Attribute)Categories.Data, (Attribute)new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyDataSetName));
            // The selector here targets this designer rather than dataRegion, so edits made
            // through FiltersUiTypeEditor land in the Filters list above.
            this.AddProperty<TableDesigner, List<Filter>>(this, x => x.Filters, (Attribute)Categories.Data, (Attribute)new EditorAttribute(typeof(FiltersUiTypeEditor<ReportItem>), typeof(UITypeEditor)), (Attribute)new DescriptionAttribute(CommonResources.PropertyFiltersDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyFilters));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, ExpressionInfo>(dataRegion, x => x.NoRows, (Attribute)Categories.Data, (Attribute)new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyNoRows));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, bool>(dataRegion, x => x.KeepTogether, (Attribute)Categories.Layout, (Attribute)new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
            // PageBreakAtStart and PageBreakAtEnd are added only when the root component is not a
            // dashboard report, so dashboard tables never show these two entries.
            if (!DesignerUtilities.IsDashboardReport(rootComponent))
            {
                this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, bool>(dataRegion, x => x.PageBreakAtStart, (Attribute)Categories.Layout, (Attribute)new DescriptionAttribute(CommonResources.PropertyPageBreakAtTableStartDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupStart));
                this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, bool>(dataRegion, x => x.PageBreakAtEnd, (Attribute)Categories.Layout, (Attribute)new DescriptionAttribute(CommonResources.PropertyPageBreakAtTableEndDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupEnd));
            }
            // The DefaultValueAttribute of StartNewPage.None gives the property grid its baseline
            // for reset and for marking changed values.
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, StartNewPage>(dataRegion, x => x.NewPage, (Attribute)Categories.Layout, (Attribute)new DefaultValueAttribute((object)StartNewPage.None), (Attribute)new DisplayNameAttribute(DdrResources.PropertyNewPage), (Attribute)new DescriptionAttribute(DdrResources.PropertyNewPageDescription));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, GrapeCity.ActiveReports.PageReportModel.Details>(dataRegion, x => x.Details, (Attribute)Categories.Layout, (Attribute)BrowsableAttribute.No, (Attribute)new DescriptionAttribute(CommonResources.PropertyDetailsDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyDetails));
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, TableGroupCollection>(dataRegion, x => x.TableGroups, (Attribute)Categories.Layout, (Attribute)BrowsableAttribute.No, (Attribute)new DescriptionAttribute(CommonResources.PropertyTableGroupsDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyTableGroups));
            // FrozenRows and FrozenColumns carry an extra CplOnlyAttribute beyond the usual
            // category, description and display name.
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, int>(dataRegion, x => x.FrozenRows, (Attribute)Categories.Appearance, (Attribute)new DescriptionAttribute(CommonResources.PropertyFrozenRowsDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyFrozenRows), (Attribute)new CplOnlyAttribute());
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, int>(dataRegion, x => x.FrozenColumns, (Attribute)Categories.Appearance, (Attribute)new DescriptionAttribute(CommonResources.PropertyFrozenColumnsDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyFrozenColumns), (Attribute)new CplOnlyAttribute());
            // PageName gets no category attribute, unlike the entries above.
            this.AddProperty<GrapeCity.ActiveReports.PageReportModel.Table, ExpressionInfo>(dataRegion, x => x.PageName, (Attribute)new DescriptionAttribute(CommonResources.PropertyPageNameDescription), (Attribute)new DisplayNameAttribute(CommonResources.PropertyPageName));
        }

        /// <summary>Gets a shadow properties list for Filters property.</summary>
        public List<Filter> Filters { get; private set; }

        /// <summary>
        /// Picks the target cell for a new item. It returns null when the designer has no cells,
        /// the selected cell when exactly one is selected, and otherwise the first cell. For
        /// example, with two cells selected the result is cells[0].
        /// </summary>
        private GridCell GetCellForItemAdding()
        {
            if (this.cells == null || this.cells.Count == 0)
                return (GridCell)null;
            GridSelection selection = ((IGridAdapter)this).GetSelection();
            if (selection.Cells != null && selection.Cells.Length == 1)
                return selection.Cells[0];
            return this.cells[0];
        }

        /// <summary>
        /// Accepts a non-null type unless it is Line, a subclass of Line, or exactly
        /// TableOfContents. A type derived from Line is rejected by the IsAssignableFrom check
        /// before the TableOfContents comparison runs.
        /// </summary>
        private static bool CanAccept(Type item)
        {
            if (!(item != (Type)null))
                return false;
            if (!typeof(Line).IsAssignableFrom(item))
                return item != typeof(TableOfContents);
            return false;
        }

        /// <summary>
        /// Answers a drop with CompositionCapabilities converted to bool. It rejects the drop when
        /// no PageReport service is available, or when a non-remote drop targets a server report.
        /// Otherwise it accepts any type except one whose name equals TableOfContents' simple type
        /// name.
        /// </summary>
        private bool CanAccept(ComponentDropInfo data)
        {
            PageReport component = this.GetService(typeof(PageReport)) as PageReport;
            if (component == null)
                return (bool)new CompositionCapabilities(false);
            // IsRemote is tested first, so remote drops skip the server-report check entirely.
            if (!data.IsRemote && ServerReportChecker.IsServerReport(component.Report))
                return (bool)new CompositionCapabilities(false);
            // The comparison is on the short type Name string, because the drop info carries a
            // type name rather than a Type.
            return (bool)new CompositionCapabilities(data.Type != typeof(TableOfContents).Name);
        }

        /// <summary>
        /// Creates an empty row whose height comes from
        /// DesignerCultureService.TableRowDefaultHeight. No cells are added here.
        /// </summary>
        private TableRow CreateDefaultRow()
        {
            return new TableRow()
            {
                Height = DesignerCultureService.TableRowDefaultHeight
            };
        }

        /// <summary>
        /// Builds a default row whose cell count matches the current column count. With three
        /// TableColumns the row gets three default cells, and with zero columns it stays empty.
        /// </summary>
        private TableRow InitializeDefaultRow()
        {
            TableRow tableRow = this.CreateDefaultRow();
            for (int index = 0; index < ((Collection<TableColumn>)this.ReportItem.TableColumns).Count; ++index)
            {
                // Each cell is created with a null GridCell, so no existing cell is passed in as a
                // template.
                TableCell tableCell = this.CreateDefaultCell((GridCell)null);
                ((ItemCollection<TableCell>)tableRow.TableCells).Add(tableCell);
            }
            return tableRow;
        }
    }
}
