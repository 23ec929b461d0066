/*
 * Builds the design-time view of a table report item and keeps it in step with the Table model.
 * Shadow properties are registered from a fresh sample Table, so the property grid shows the
 * model's properties with designer attributes. Edits to the model (group deletion, even
 * distribution, proportional resizing) always end by calling InitializeColumnsAndRows, which
 * rebuilds the shared tableColumns, tableRows, cells and width lists before the grid UI is reset.
 * Rows are always walked in visual order: table header, group headers from outer to inner,
 * details, group footers from inner to outer, then table footer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    using LibraryItemInfo = GrapeCity.ActiveReports.Design.Win.Internal.ReportItemEntry;
    using FplOnlyAttribute = GrapeCity.ActiveReports.PageReportModel.FplOnlyAttribute;
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        /// <summary>
        /// Passes straight through to the model's OverflowName and is shown under the Data category
        /// with the FplOnly marker.
        /// </summary>
        [ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
        [Category("Data")]
        [FplOnly]
        private string OverflowName
        {
            get => ReportItem.OverflowName;
            set => ReportItem.OverflowName = value;
        }

        /// <summary>
        /// The sample Table is only a source for the property expressions handed to AddProperty.
        /// Filters start as a new list copied from the sample's filters. Dashboard reports get
        /// neither KeepTogether nor the page break properties, and the paging and repetition shadow
        /// properties are removed at the end.
        /// </summary>
        private void AddShadowProxies(System.ComponentModel.IComponent serverComponent)
        {
            var sample = new GrapeCity.ActiveReports.PageReportModel.Table();
            this.Filters = sample.Filters.ToList();
            this.ShadowProperties.Remove("RepeatWith");
            this.AddProperty(sample, s => s.DataElementName, Categories.Data, new DescriptionAttribute(Resources.CommonResources.PropertyDataElementNameDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyDataElementName));
            this.AddProperty(sample, s => s.Header, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(Resources.CommonResources.PropertyHeaderDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyHeader));
            this.AddProperty(sample, s => s.Footer, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(Resources.CommonResources.PropertyFooterDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyFooter));
            this.AddProperty(sample, s => s.DetailDataCollectionName, Categories.Data, new DescriptionAttribute(Resources.CommonResources.PropertyDetailDataCollectionNameDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyDetailDataCollectionName));
            this.AddProperty(sample, s => s.DetailDataElementName, Categories.Data, new DescriptionAttribute(Resources.CommonResources.PropertyDetailDataElementNameDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyDetailDataElementName));
            this.AddProperty(sample, s => s.DetailDataElementOutput, Categories.Data, new DescriptionAttribute(Resources.CommonResources.PropertyDetailDataElementOutputDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyDetailDataElementOutput));
            this.AddProperty(sample, s => s.DataSetName, Categories.Data, new DescriptionAttribute(Resources.CommonResources.PropertyDataSetNameDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyDataSetName));
            // Registered against this designer rather than the sample, so filter edits in the grid
            // land in the designer's own Filters list through the filters type editor.
            this.AddProperty(this, s => s.Filters, Categories.Data, new EditorAttribute(typeof(FiltersUiTypeEditor<PageReportModel.ReportItem>), typeof(System.Drawing.Design.UITypeEditor)), new DescriptionAttribute(Resources.CommonResources.PropertyFiltersDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyFilters));
            this.AddProperty(sample, s => s.NoRows, Categories.Data, new DescriptionAttribute(Resources.CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyNoRows));
            if (!DesignerHelpers.IsDashboardReport(serverComponent))
            {
                this.AddProperty(sample, s => s.KeepTogether, Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyKeepTogether));
                this.AddProperty(sample, s => s.PageBreakAtStart, Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyPageBreakAtTableStartDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyPageBreakAtGroupStart));
                this.AddProperty(sample, s => s.PageBreakAtEnd, Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyPageBreakAtTableEndDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyPageBreakAtGroupEnd));
            }
            // The default value of Next lets the grid treat Next as the unchanged value of
            // NewPage.
            this.AddProperty(sample, s => s.NewPage, Categories.Layout, new DefaultValueAttribute(StartNewPage.Next), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage), new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription));
            this.AddProperty(sample, s => s.Details, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(Resources.CommonResources.PropertyDetailsDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyDetails));
            this.AddProperty(sample, s => s.TableGroups, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(Resources.CommonResources.PropertyTableGroupsDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyTableGroups));
            // FrozenRows and FrozenColumns carry the CplOnly marker, unlike the other layout
            // properties.
            this.AddProperty(sample, s => s.FrozenRows, Categories.Appearance, new DescriptionAttribute(Resources.CommonResources.PropertyFrozenRowsDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyFrozenRows), new CplOnlyAttribute());
            this.AddProperty(sample, s => s.FrozenColumns, Categories.Appearance, new DescriptionAttribute(Resources.CommonResources.PropertyFrozenColumnsDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyFrozenColumns), new CplOnlyAttribute());
            this.AddProperty(sample, s => s.PageName, new DescriptionAttribute(Resources.CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(Resources.CommonResources.PropertyPageName));

            // The null check here guards only this removal pass, which hides page break, new page,
            // orphan and repeat properties for dashboard reports.
            if (serverComponent != null && DesignerHelpers.IsDashboardReport(serverComponent))
            {
                this.ShadowProperties.Remove("PageBreakAtStart");
                this.ShadowProperties.Remove("PageBreakAtEnd");
                this.ShadowProperties.Remove("NewPage");
                this.ShadowProperties.Remove("PreventOrphanedFooter");
                this.ShadowProperties.Remove("PreventOrphanedHeader");
                this.ShadowProperties.Remove("NewSection");
                this.ShadowProperties.Remove("RepeatFooterOnNewPage");
                this.ShadowProperties.Remove("RepeatHeaderOnNewPage");
            }
        }

        /// <summary>
        /// Holds the filters edited through the Filters shadow property; only this class can
        /// replace the list.
        /// </summary>
        public List<Filter> Filters { get; private set; }

        /// <summary>
        /// Returns null when the grid has no cells. A selection of exactly one cell wins; no
        /// selection or a multi-cell selection falls back to the first cell in the collection.
        /// </summary>
        private CellRegion GetCellForItemAdding()
        {
            if (cells == null || cells.Count == 0)
                return null;

            var selection = ((IGridDesigner)this).GetSelection();
            if (selection.Cells != null && selection.Cells.Length == 1)
                return selection.Cells[0];

            return cells[0];
        }

        /// <summary>
        /// Rejects null, Line and any type derived from Line, but rejects only the exact
        /// TableOfContents type, because that check uses equality rather than IsAssignableFrom.
        /// </summary>
        private static bool CanAccept(Type type) =>
            type != null && !typeof(GrapeCity.ActiveReports.PageReportModel.Line).IsAssignableFrom(type) && type != typeof(GrapeCity.ActiveReports.PageReportModel.TableOfContents);

        /// <summary>
        /// Answers false when no PageReport service is available. Non-remote library items are also
        /// refused in server reports. Otherwise the item is refused only when its Type string
        /// equals the short TableOfContents type name. The result goes through
        /// CompositionCapabilities and its explicit bool conversion.
        /// </summary>
        private bool CanAccept(LibraryItemInfo toolboxItem)
        {
            if (!(GetService(typeof(PageReport)) is PageReport pageReport))
                return (bool)new CompositionCapabilities(false);
            if (!toolboxItem.IsRemote)
            {
                if (ServerReportChecker.IsServerReport(pageReport.Report))
                {
                    return (bool)new CompositionCapabilities(false);
                }
            }
            return (bool)new CompositionCapabilities(toolboxItem.Type != typeof(GrapeCity.ActiveReports.PageReportModel.TableOfContents).Name);
        }

        #region TableRow creation

        /// <summary>
        /// Creates a row with the culture's default height and no cells, so callers must add the
        /// cells themselves.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.TableRow CreateDefaultRow()
        {
            var result = new GrapeCity.ActiveReports.PageReportModel.TableRow();
            result.Height = DesignerCultureService.TableRowDefaultHeight;

            return result;
        }

        /// <summary>
        /// Adds one default cell per model column, so the new row spans the full table width with
        /// no merged cells.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.TableRow InitializeDefaultRow()
        {
            var result = CreateDefaultRow();

            for (int cellIndex = 0; cellIndex < ReportItem.TableColumns.Count; cellIndex++)
            {
                var newCell = CreateDefaultCell(null);
                result.TableCells.Add(newCell);
            }

            return result;
        }

        /// <summary>
        /// Same as the overload above, but the cell count comes from the caller; a count of zero
        /// returns an empty row.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.TableRow InitializeDefaultRow(int cellsCount)
        {
            var result = CreateDefaultRow();

            for (int cellIndex = 0; cellIndex < cellsCount; cellIndex++)
            {
                var newCell = CreateDefaultCell(null);
                result.TableCells.Add(newCell);
            }

            return result;
        }
        #endregion

        #region Cells-related 

        /// <summary>
        /// Finds the cell that covers a logical column by adding up ColSpan values. Example: spans
        /// [1, 2, 1] and columnIndex 2. Cell 0 covers column 0, then the running column becomes 1.
        /// Cell 1 covers columns 1 and 2, so it is returned. An index past the total span returns
        /// null.
        /// </summary>
        private static GrapeCity.ActiveReports.PageReportModel.TableCell GetTableCell(GrapeCity.ActiveReports.PageReportModel.TableCellCollection collection, int columnIndex)
        {
            int currentColumnIndex = 0;
            for (int cellIndex = 0; cellIndex < collection.Count; cellIndex++)
            {
                if ((columnIndex == currentColumnIndex && collection[cellIndex].ColSpan == 1) || (columnIndex >= currentColumnIndex && columnIndex < collection[cellIndex].ColSpan + currentColumnIndex))
                    return collection[cellIndex];

                currentColumnIndex += collection[cellIndex].ColSpan;
            }

            return null;
        }

        /// <summary>
        /// Only the leading run of cells whose FirstRow is 0 is checked, because the loop stops at
        /// the first cell from another row. The result is the index of the top-row cell that starts
        /// in the same column as the given cell, or -1.
        /// </summary>
        private int GetHeaderCellIndex(CellRegion cell)
        {
            if (cell == null || cells == null)
                return -1;

            for (int cellIndex = 0; cellIndex < cells.Count; cellIndex++)
            {
                if (cells[cellIndex].FirstRow != 0)
                    break;

                if (cells[cellIndex].FirstColumn == cell.FirstColumn)
                    return cellIndex;
            }

            return -1;
        }
        #endregion

        #region Groups utility

        /// <summary>
        /// Tries names of the form "&lt;table name&gt;_Group&lt;n&gt;" with n starting at the group
        /// count plus one, and moves up until no group and no details grouping has that name.
        /// Example: Table1 with 2 groups tries Table1_Group3, then Table1_Group4 if Group3 is
        /// taken.
        /// </summary>
        private string GetDefaultTableGroupName()
        {
            bool NameIsValid = false;
            string retName = string.Empty;

            int index = ReportItem.TableGroups.Count + 1;
            while (!NameIsValid)
            {
                retName = string.Format("{0}_Group{1}", ReportItem.Name, index);
                index++;
                NameIsValid = ValidateGroupName(retName);
            }

            return retName;
        }

        /// <summary>
        /// Uses an exact, case-sensitive string comparison against every table group and the
        /// details grouping.
        /// </summary>
        private bool ValidateGroupName(string name)
        {
            foreach (var tableGroup in ReportItem.TableGroups)
            {
                if (tableGroup.Grouping.Name == name)
                    return false;
            }

            if (ReportItem.Details != null)
            {
                if (ReportItem.Details.Grouping.Name == name)
                    return false;
            }
            return true;
        }

        #endregion

        #region Main stuff

        /// <summary>
        /// Soft reset of the grid UI; the hard reset used after structural changes passes true.
        /// </summary>
        public void Reset()
        {
            gridUI.Reset(hardReset: false);
        }

        /// <summary>
        /// Removes the selected table groups and destroys the cells in their header and footer
        /// rows. It then rebuilds the designer components, selects row 0 and shrinks the grid by
        /// the removed groups' height.
        /// </summary>
        internal void DeleteGroups(int[] selectedGroupIndices)
        {
            // Worked out before anything is removed, because the calculation needs the original
            // group count.
            SelectedGroupIndex = GetSelectedGroupIndexAfterDelete(ReportItem.TableGroups.Count, SelectedGroupIndex, selectedGroupIndices);
            //gather groups to delete
            var groupsToDelete = new List<GrapeCity.ActiveReports.PageReportModel.TableGroup>();
            // Groups are gathered as objects first, so removing one does not shift the indices of
            // the rest; out-of-range indices are skipped.
            foreach (int groupIndex in selectedGroupIndices)
            {
                if (groupIndex >= 0 && groupIndex < ReportItem.TableGroups.Count)
                {
                    groupsToDelete.Add(ReportItem.TableGroups[groupIndex]);
                }
            }
            var deltaHeight = DesignerCultureService.ZeroLength;
            // When the table has no default collection and every group was selected, one group
            // must stay. The one kept is whichever was listed last in selectedGroupIndices.
            if (!TableExtension.HasDefaultCollection(ReportItem) && groupsToDelete.Count == ReportItem.TableGroups.Count)
            {
                // leave last table group
                groupsToDelete.RemoveAt(groupsToDelete.Count - 1);
            }
            foreach (var group in groupsToDelete)
            {
                deltaHeight += GetGroupHeight(group);
                ReportItem.TableGroups.Remove(group);
                if (group.Header != null)
                {
                    // Row cells are destroyed from the last row back to the first.
                    for (int i = group.Header.TableRows.Count - 1; i >= 0; i--)
                    {
                        DestroyRowCells(group.Header.TableRows[i]);
                    }
                }

                if (group.Footer != null)
                {
                    for (int i = group.Footer.TableRows.Count - 1; i >= 0; i--)
                    {
                        DestroyRowCells(group.Footer.TableRows[i]);
                    }
                }
            }

            // The designer components mirror the model, so they must be rebuilt after the groups
            // leave the model and before the grid is hard-reset.
            InitializeColumnsAndRows();
            gridUI.Reset(true);

            SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)this).GetComponentForRow(0) }, SelectionTypes.Replace);
            // Subtracting from zero gives a negative delta, so the grid height shrinks by the
            // summed height of the deleted groups.
            gridUI.AdjustHeight(DesignerCultureService.ZeroLength - deltaHeight);
        }

        /// <summary>
        /// Moves the selection down once for each deleted group that was before it, then clamps it
        /// to the last remaining group. Example: 5 groups, selected 3, deleting {0, 4} gives index
        /// 2 and count 3, so the result is 2. Deleting the selected group 3 alone gives 3, which is
        /// the group that moved into that slot. Deleting all groups gives -1.
        /// </summary>
        internal static int GetSelectedGroupIndexAfterDelete(int groupsCount, int selectedGroupIndex, IEnumerable<int> indices)
        {
            var index = selectedGroupIndex;
            var count = groupsCount;
            foreach (var deletedGroupIndex in indices)
            {
                if (deletedGroupIndex < 0 || deletedGroupIndex >= groupsCount)
                    continue;
                if (deletedGroupIndex < selectedGroupIndex)
                    index--;
                count--;
            }
            index = Math.Min(index, count - 1);
            return index;
        }

        /// <summary>
        /// Gives every given row the mean height in twips while each row keeps its own unit.
        /// Example: 0.5in (720 twips) and 1in (1440 twips) both become 1080 twips, shown as 0.75in.
        /// </summary>
        private void DistributeRowsEvenly(System.Collections.ObjectModel.ReadOnlyCollection<PageReportModel.TableRow> rowIndices)
        {
            // EndTransaction runs in the disposable's callback, so the transaction is closed even
            // if a step below throws.
            StartTransaction();
            // Using ensures transaction ends regardless.
            using (var endTransactionHelper = new ActionDisposable<TableDesigner>((designer) =>
            {
                designer.EndTransaction();
            }, this))
            {
                var averageHeight = rowIndices.Average(g => g.Height.ToTwips());

                foreach (var row in rowIndices)
                {
                    row.Height = PageReportModel.Length.FromTwips(averageHeight, row.Height.OriginalUnit);
                }
                // When distributing rows evenly the columns widths retain their original pre-resize
                // unit settings, even for Centimeters, Inches, and Points.
                InitializeColumnsAndRows();
                // The model heights change first; the designer components, grid adapter and grid
                // UI are then refreshed from them in that order.
                UpdateGridAdapter(true);
                gridUI.Reset(true);
            }
        }

        /// <summary>
        /// Column counterpart of DistributeRowsEvenly: each column gets the mean width in twips in
        /// its own unit, inside a transaction that always ends.
        /// </summary>
        private void DistributeColumnsEvenly(System.Collections.ObjectModel.ReadOnlyCollection<PageReportModel.TableColumn> colIndices)
        {
            StartTransaction();
            // Using ensures transaction ends regardless.
            using (var endTransactionHelper = new ActionDisposable<TableDesigner>((designer) =>
            {
                designer.EndTransaction();
            }, this))
            {
                var averageSize = colIndices.Average(g => g.Width.ToTwips());

                foreach (var colIndex in colIndices)
                {
                    colIndex.Width = PageReportModel.Length.FromTwips(averageSize, colIndex.Width.OriginalUnit);
                }
                // When distributing columns evenly the row height retain their original pre-resize
                // unit setting.
                InitializeColumnsAndRows();

                UpdateGridAdapter(true);
                gridUI.Reset(true);
            }
        }
        #endregion

        /// <summary>
        /// Gives IGridDesigner callers access to this designer's grid controller.
        /// </summary>
        GridController IGridDesigner.GridUI => gridUI;

        #region New stuff

        /// <summary>
        /// Rebuilds the components and then, if a notification service is present, raises a
        /// components-changed notice with empty event args.
        /// </summary>
        private void InitializeGridAdapter()
        {
            InitializeColumnsAndRows();

            if (notificationService != null)
            {
                notificationService.OnComponentsChanged(this, notificationService.EmptyComponentChangedEventArgs);
            }
        }

        /// <summary>
        /// Columns are built before rows and cells; both can first be rescaled to the component's
        /// size.
        /// </summary>
        private void InitializeColumnsAndRows(bool resizeColumns = false, bool resizeRows = false)
        {
            InitializeColumns(resizeColumns);
            InitializeRowsAndCells(resizeRows);
        }

        /// <summary>
        /// The old column components are destroyed first. When a resize is requested, the model
        /// widths are rescaled before _columnWidths captures them, so the cached widths match the
        /// resized model. One TableColumn component per model column is created through the
        /// designer host.
        /// </summary>
        private void InitializeColumns(bool requireResize = false)
        {
            DestroyColumns();

            if (requireResize)
            {
                ResizeColumns();
            }

            this.tableColumns = new TableColumn[ReportItem.TableColumns.Count];
            this._columnWidths = new List<Length>();

            for (int columnIndex = 0; columnIndex < ReportItem.TableColumns.Count; columnIndex++)
            {
                this._columnWidths.Add(ReportItem.TableColumns[columnIndex].Width);
                this.tableColumns[columnIndex] = GetDesignerHost().CreateComponent(typeof(TableColumn)) as TableColumn;
                this.tableColumns[columnIndex].Initialize(ReportItem, ReportItem.TableColumns[columnIndex]);
            }
        }

        private void DestroyColumns()
        {
            if (tableColumns != null)
            {
                foreach (var tableColumn in tableColumns)
                {
                    GetDesignerHost().DestroyComponent(tableColumn);
                }
            }
        }

        /// <summary>
        /// A new cells container and height list replace the old ones. The row array is sized from
        /// GetNumberOfRows, so its length matches the rows visited below. The last InitRowsAndCells
        /// argument is 0 for the table header, details and table footer, and the group index plus
        /// one for group rows.
        /// </summary>
        private void InitializeRowsAndCells(bool requireResize = false)
        {
            this._rowHeights = new List<Length>();
            this.cells = new TableCells(this);

            DestroyRows();
            this.tableRows = new TableRow[GetNumberOfRows()];

            if (requireResize)
            {
                ResizeRows();
            }

            InitRowsAndCells(ReportItem.Header.TableRows, TableSection.Header, null, 0);
            // Group headers run from the outermost group to the innermost; a group with no header
            // passes null rows.
            for (int groupIndex = 0; groupIndex < ReportItem.TableGroups.Count; groupIndex++)
                InitRowsAndCells(ReportItem.TableGroups[groupIndex].Header?.TableRows, TableSection.Header, ReportItem.TableGroups[groupIndex].Grouping, groupIndex + 1);

            if (ReportItem.Details != null)
                InitRowsAndCells(ReportItem.Details.TableRows, TableSection.Details, ReportItem.Details.Grouping, 0);

            // Footers run in reverse, from the innermost group out, so each group's footer closes
            // the matching header.
            for (int groupIndex = ReportItem.TableGroups.Count - 1; groupIndex >= 0; groupIndex--)
                InitRowsAndCells(ReportItem.TableGroups[groupIndex].Footer?.TableRows, TableSection.Footer, ReportItem.TableGroups[groupIndex].Grouping, groupIndex + 1);

            InitRowsAndCells(ReportItem.Footer.TableRows, TableSection.Footer, null, 0);
        }

        /// <summary>
        /// Scales each row in proportion so the heights add up to the component height. Example:
        /// rows of 720 and 1440 twips in a 4320-twip component become 1440 and 2880 twips. Each row
        /// keeps its original unit.
        /// </summary>
        private void ResizeRows()
        {
            var rows = CollectRows();
            var totalHeight = rows.Sum(a => a.Height.ToTwips());
            foreach (var row in rows)
                row.Height = PageReportModel.Length.FromTwips(row.Height.ToTwips() / totalHeight * this.ComponentHeight.ToTwips(), row.Height.OriginalUnit);
        }

        /// <summary>
        /// Column counterpart of ResizeRows: widths are scaled so their sum equals the component
        /// width.
        /// </summary>
        private void ResizeColumns()
        {
            var columns = ReportItem.TableColumns.OfType<GrapeCity.ActiveReports.PageReportModel.TableColumn>().ToArray();
            var totalWidth = columns.Sum(a => a.Width.ToTwips());
            foreach (var col in columns)
                col.Width = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(col.Width.ToTwips() / totalWidth * this.ComponentWidth.ToTwips(), col.Width.OriginalUnit);
        }

        /// <summary>
        /// Returns the model rows in the same visual order InitializeRowsAndCells uses, skipping
        /// groups that have no header or footer.
        /// </summary>
        private List<PageReportModel.TableRow> CollectRows()
        {
            var result = new List<PageReportModel.TableRow>();
            result.AddRange(ReportItem.Header.TableRows);
            for (int i = 0; i < ReportItem.TableGroups.Count; i++)
                if (ReportItem.TableGroups[i].Header != null)
                    result.AddRange(ReportItem.TableGroups[i].Header.TableRows);
            if (ReportItem.Details != null)
                result.AddRange(ReportItem.Details.TableRows);
            for (int i = ReportItem.TableGroups.Count - 1; i >= 0; i--)
                if (ReportItem.TableGroups[i].Footer != null)
                    result.AddRange(ReportItem.TableGroups[i].Footer.TableRows);
            result.AddRange(ReportItem.Footer.TableRows);
            return result;
        }

        /// <summary>
        /// Destroys the row components from the previous build through the designer host; it does
        /// nothing before the first build.
        /// </summary>
        private void DestroyRows()
        {
            if (tableRows != null)
            {
                foreach (var tableRow in tableRows)
                {
                    GetDesignerHost().DestroyComponent(tableRow);
                }
            }
        }

        /// <summary>
        /// Destroys each cell's report item and its nested items through the designer host. Cells
        /// without a designer are skipped, and nothing happens when no host is available. The last
        /// flag is the inverse of LockResources.
        /// </summary>
        private void DestroyCells()
        {
            if (cells != null)
            {
                var host = GetDesignerHost();
                if (host != null)
                {
                    var fplDesigner = DesignerHelpers.GetFplDesigner(this);
                    foreach (var cell in cells)
                    {
                        if (cell.Designer != null)
                        {
                            DesignerHelpers.DestroyRecursively(host, cell.Designer.Component as PageReportModel.ReportItem, fplDesigner, !LockResources);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the rows of every section, treating missing group headers and footers as zero
        /// rows, so the total equals the length of the list CollectRows returns.
        /// </summary>
        private int GetNumberOfRows()
        {
            var result = ReportItem.Header.TableRows.Count;
            if (ReportItem.Details != null)
                result += ReportItem.Details.TableRows.Count;

            result += ReportItem.Footer.TableRows.Count;
            foreach (var tableGroup in ReportItem.TableGroups)
            {
                result += tableGroup.Header != null ? tableGroup.Header.TableRows.Count : 0;
                result += tableGroup.Footer != null ? tableGroup.Footer.TableRows.Count : 0;
            }
            return result;
        }
        #endregion
    }
}
