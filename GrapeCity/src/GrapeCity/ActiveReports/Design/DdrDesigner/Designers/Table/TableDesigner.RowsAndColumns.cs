/*
 * Registers the table's properties for the designer and builds designer components for the model
 * table's columns, rows and cells. InitializeColumnsAndRows is the central rebuild: it destroys
 * the old column and row components, can rescale widths or heights to the component size, and then
 * recreates everything in display order. That order is table header, group headers from outer to
 * inner, details, group footers from inner to outer, then table footer. Group deletion and even
 * distribution first edit the model, then rebuild and reset gridUI. The rebuild state held in
 * tableColumns, tableRows, cells, _columnWidths and _rowHeights is replaced on each rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using Model = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Filter list shown in the property grid through FiltersUiTypeEditor; AddShadowProxies
        /// fills it with a new list copied from a freshly created Model.Table.
        /// </summary>
        public List<Filter> Filters { get; private set; }

        /// <summary>
        /// Registers the table's properties, taking each property expression from a new, detached
        /// Model.Table and its category and text from resources. Header, Footer, Details and
        /// TableGroups are registered as not browsable. FrozenRows and FrozenColumns are marked
        /// CplOnly.
        /// </summary>
        private void AddShadowProxies(IComponent component)
        {
            var table = new Model.Table();
            Filters = table.Filters.ToList();
            // Drops the RepeatWith entry from ShadowProperties so the table does not offer it.
            ShadowProperties.Remove("RepeatWith");
            AddProperty(table, x => x.DataElementName, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription), new DisplayNameAttribute(CommonResources.PropertyDataElementName));
            AddProperty(table, x => x.Header, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyHeaderDescription), new DisplayNameAttribute(CommonResources.PropertyHeader));
            AddProperty(table, x => x.Footer, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyFooterDescription), new DisplayNameAttribute(CommonResources.PropertyFooter));
            AddProperty(table, x => x.DetailDataCollectionName, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDetailDataCollectionNameDescription), new DisplayNameAttribute(CommonResources.PropertyDetailDataCollectionName));
            AddProperty(table, x => x.DetailDataElementName, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDetailDataElementNameDescription), new DisplayNameAttribute(CommonResources.PropertyDetailDataElementName));
            AddProperty(table, x => x.DetailDataElementOutput, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDetailDataElementOutputDescription), new DisplayNameAttribute(CommonResources.PropertyDetailDataElementOutput));
            AddProperty(table, x => x.DataSetName, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription), new DisplayNameAttribute(CommonResources.PropertyDataSetName));
            AddProperty(this, x => x.Filters, Categories.Data, new EditorAttribute(typeof(FiltersUiTypeEditor<Model.ReportItem>), typeof(UITypeEditor)), new DescriptionAttribute(CommonResources.PropertyFiltersDescription), new DisplayNameAttribute(CommonResources.PropertyFilters));
            AddProperty(table, x => x.NoRows, Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));
            AddProperty(table, x => x.KeepTogether, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
            // Dashboard reports get no page-break-at-start or page-break-at-end properties.
            if (!ReportDesignHelpers.IsDashboardReport(component))
            {
                AddProperty(table, x => x.PageBreakAtStart, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtTableStartDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupStart));
                AddProperty(table, x => x.PageBreakAtEnd, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtTableEndDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupEnd));
            }
            // NewPage declares StartNewPage.Next as its default value.
            AddProperty(table, x => x.NewPage, Categories.Layout, new DefaultValueAttribute(StartNewPage.Next), new DisplayNameAttribute(DdrResources.PropertyNewPage), new DescriptionAttribute(DdrResources.PropertyNewPageDescription));
            AddProperty(table, x => x.Details, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyDetailsDescription), new DisplayNameAttribute(CommonResources.PropertyDetails));
            AddProperty(table, x => x.TableGroups, Categories.Layout, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyTableGroupsDescription), new DisplayNameAttribute(CommonResources.PropertyTableGroups));
            AddProperty(table, x => x.FrozenRows, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyFrozenRowsDescription), new DisplayNameAttribute(CommonResources.PropertyFrozenRows), new CplOnlyAttribute());
            AddProperty(table, x => x.FrozenColumns, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyFrozenColumnsDescription), new DisplayNameAttribute(CommonResources.PropertyFrozenColumns), new CplOnlyAttribute());
            // PageName is registered without a category argument.
            AddProperty(table, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(CommonResources.PropertyPageName));
        }

        /// <summary>
        /// Fixed-page-only size property. Get combines FixedWidth and FixedHeight. Set runs the
        /// value through RestrictFixedSize first, so the model stores the restricted size and not
        /// the raw input.
        /// </summary>
        [ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
        [LocalizedCategory("Layout"), FplOnly]
        private DesignSize FixedSize
        {
            get
            {
                return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight);
            }
            set
            {
                value = RestrictFixedSize(value);
                ReportItem.FixedWidth = value.Width;
                ReportItem.FixedHeight = value.Height;
            }
        }


        /// <summary>
        /// Fixed-page-only property that reads and writes ReportItem.OverflowName directly.
        /// </summary>
        [ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
        [Category("Data"), FplOnly]
        private string OverflowName
        {
            get
            {
                return ReportItem.OverflowName;
            }
            set
            {
                ReportItem.OverflowName = value;
            }
        }

        /// <summary>
        /// Picks the cell that receives a new item. Returns null when there are no cells, and the
        /// selected cell when exactly one is selected. With no selection or several selected cells
        /// it returns the first cell.
        /// </summary>
        private CellRange2 GetCellForItemAdding()
        {
            if (cells == null || cells.Count == 0)
                return null;
            GridSelection selection = ((IGridDesigner)this).GetSelection();
            if ((selection.Cells != null) && (selection.Cells.Length == 1))
                return selection.Cells[0];
            return cells[0];
        }

        /// <summary>
        /// Rejects null, Line and any type derived from it, and exactly TableOfContents; every
        /// other type is accepted.
        /// </summary>
        private static bool CanAccept(Type type)
        {
            return (type != null) && !(typeof(Line).IsAssignableFrom(type) ||
                                       (type == typeof(TableOfContents)));
        }

        /// <summary>
        /// Rejects everything when no PageReport service is available. Rejects a local (non-remote)
        /// entry when the report is a server report. Otherwise it accepts anything but
        /// TableOfContents, comparing the type name as a string, and converts the result to bool
        /// through CompositionCapabilities.
        /// </summary>
        private bool CanAccept(ReportItemEntry entry)
        {
            var page = GetService(typeof(PageReport)) as PageReport;
            if (page == null)
                return (bool)new CompositionCapabilities(false);

            if (!entry.IsRemote)
            {
                if (ReportServerHelper.IsServerReport(page.Report))
                    return (bool)new CompositionCapabilities(false);
            }

            return (bool)new CompositionCapabilities(entry.Type != typeof(TableOfContents).Name);
        }

        private Model.TableRow CreateDefaultRow()
        {
            // A row with no cells and the culture-specific default height.
            return new Model.TableRow() { Height = DesignerCultureService.TableRowDefaultHeight };
        }

        /// <summary>
        /// Builds a default row with one default cell per model column, so its cell count matches
        /// the current column count.
        /// </summary>
        private Model.TableRow InitializeDefaultRow()
        {
            Model.TableRow row = CreateDefaultRow();
            for (int i = 0; i < ReportItem.TableColumns.Count; i++)
            {
                Model.TableCell cell = CreateDefaultCell(null);
                row.TableCells.Add(cell);
            }
            return row;
        }

        /// <summary>
        /// Same as the overload above, but the caller chooses the number of cells.
        /// </summary>
        private Model.TableRow InitializeDefaultRow(int cellCount)
        {
            Model.TableRow row = CreateDefaultRow();
            for (int i = 0; i < cellCount; i++)
            {
                Model.TableCell cell = CreateDefaultCell(null);
                row.TableCells.Add(cell);
            }
            return row;
        }

        /// <summary>
        /// Maps a logical column index to the cell that covers it by adding up ColSpan values.
        /// Example with spans 2, 1, 3: index 0 or 1 gives the first cell, 2 the second, 3 to 5 the
        /// third, and 6 returns null.
        /// </summary>
        private static Model.TableCell GetTableCell(TableCellCollection cells, int index)
        {
            int iter = 0;
            for (int i = 0; i < cells.Count; i++)
            {
                if (index == iter && cells[i].ColSpan == 1 || (index >= iter && index < (cells[i].ColSpan + iter)))
                    return cells[i];
                iter += cells[i].ColSpan;
            }
            return null;
        }

        /// <summary>
        /// Looks only at the leading cells whose FirstRow is 0 and stops at the first cell outside
        /// row 0, so it relies on header-row cells coming first in cells. Returns the index of the
        /// first cell starting at the same column, or -1 for null input or no match.
        /// </summary>
        private int GetHeaderCellIndex(CellRange2 cell)
        {
            if (cell == null || cells == null)
                return -1;
            for (int i = 0; i < cells.Count && cells[i].FirstRow == 0; i++)
            {
                if (cells[i].FirstColumn == cell.FirstColumn)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Starts the suffix at group count plus one and increments until the name is unused.
        /// Example: table Table1 with 2 groups tries Table1_Group3, then Table1_Group4 if Group3 is
        /// taken.
        /// </summary>
        private string GetDefaultTableGroupName()
        {
            bool valid = false;
            string name = String.Empty;
            int ind = ReportItem.TableGroups.Count + 1;
            while (!valid)
            {
                name = String.Format("{0}_Group{1}", ReportItem.Name, ind++);
                valid = ValidateGroupName(name);
            }
            return name;
        }

        /// <summary>
        /// A name is valid only if no table group's grouping and not the details grouping uses it;
        /// the comparison is ordinal and case-sensitive.
        /// </summary>
        private bool ValidateGroupName(string name)
        {
            foreach (var g in ReportItem.TableGroups)
            {
                if (g.Grouping.Name == name)
                    return false;
            }
            if (ReportItem.Details != null && ReportItem.Details.Grouping.Name == name)
                return false;
            return true;
        }

        /// <summary>
        /// Resets the grid UI with false, where the rebuild paths in this class pass true.
        /// </summary>
        public void Reset()
        {
            gridUI.Reset(false);
        }

        /// <summary>
        /// Removes the groups at the given indices. Indices outside the group range are ignored. If
        /// the table has no default collection and every group is listed, the last collected entry
        /// is dropped so one group remains. The heights of the removed groups are added up, and the
        /// cells of their header and footer rows are destroyed. The table is then rebuilt, row 0's
        /// component is selected, and the grid shrinks by the removed height.
        /// </summary>
        internal void DeleteGroups(int[] groupIndices)
        {
            // Runs before any removal because it needs the current group count.
            SelectedGroupIndex = GetSelectedGroupIndexAfterDelete(ReportItem.TableGroups.Count, SelectedGroupIndex, groupIndices);

            var groupsToDelete = new List<TableGroup>();
            foreach (int groupInd in groupIndices)
            {
                if (groupInd >= 0 && groupInd < ReportItem.TableGroups.Count)
                    groupsToDelete.Add(ReportItem.TableGroups[groupInd]);
            }
            Length oldRowsHeight = DesignerCultureService.ZeroLength;
            if (!ReportItem.HasDefaultCollection() && groupsToDelete.Count == ReportItem.TableGroups.Count)
            {
                groupsToDelete.RemoveAt(groupsToDelete.Count - 1);
            }
            foreach (TableGroup group in groupsToDelete)
            {
                oldRowsHeight += GetGroupHeight(group);
                ReportItem.TableGroups.Remove(group);

                if (group.Header != null)
                {
                    // Header rows are walked from last to first while their cells are destroyed.
                    for (int i = group.Header.TableRows.Count - 1; i >= 0; i--)
                        DestroyRowCells(group.Header.TableRows[i]);
                }
                if (group.Footer != null)
                {
                    for (int i = group.Footer.TableRows.Count - 1; i >= 0; i--)
                        DestroyRowCells(group.Footer.TableRows[i]);
                }
            }
            InitializeColumnsAndRows();

            gridUI.Reset(true);
            SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)this).GetComponentForRow(0) }, SelectionTypes.Replace);
            // Subtracting from zero gives a negative change. For example, removing groups 0.5 in
            // tall in total shrinks the grid by 0.5 in.
            gridUI.AdjustHeight(DesignerCultureService.ZeroLength - oldRowsHeight);
        }

        /// <summary>
        /// Moves the selection down once for each valid deleted index below it, then clamps it to
        /// the new last index. Example: 5 groups, selected 3, deleting {0, 4} gives 2. Deleting
        /// every group gives -1.
        /// </summary>
        internal static int GetSelectedGroupIndexAfterDelete(int currentGroupCount, int selectedGroupIndex, IEnumerable<int> deletedGroupIndices)
        {
            int newSelectedGroupIndex = selectedGroupIndex;
            int newGroupCount = currentGroupCount;
            foreach (int deletedGroupIndex in deletedGroupIndices)
            {
                if (deletedGroupIndex >= 0 && deletedGroupIndex < currentGroupCount)
                {
                    if (deletedGroupIndex < selectedGroupIndex)
                        newSelectedGroupIndex--;
                    newGroupCount--;
                }
            }
            newSelectedGroupIndex = Math.Min(newSelectedGroupIndex, newGroupCount - 1);
            return newSelectedGroupIndex;
        }

        /// <summary>
        /// Inside a transaction that the ActionDisposable ends even if an exception is thrown,
        /// every row gets the average height in twips but keeps its own unit. Example: 1 in and 2
        /// in rows (1440 and 2880 twips) both become 2160 twips, or 1.5 in. An empty collection
        /// makes Average throw, so callers must pass at least one row.
        /// </summary>
        private void DistributeRowsEvenly(ReadOnlyCollection<Model.TableRow> rows)
        {
            StartTransaction();
            using (new ActionDisposable<TableDesigner>(d => d.EndTransaction(), this))
            {
                var averageHeight = rows.Average(r => r.Height.ToTwips());
                foreach (var row in rows)
                {
                    row.Height = Length.FromTwips(averageHeight, row.Height.OriginalUnit);
                }
                InitializeColumnsAndRows();
                UpdateGridAdapter(true);
                gridUI.Reset(true);
            }
        }

        /// <summary>
        /// Same as DistributeRowsEvenly but for column widths. Example: 1 in and 3 in columns both
        /// become 2 in.
        /// </summary>
        private void DistributeColumnsEvenly(ReadOnlyCollection<Model.TableColumn> columns)
        {
            StartTransaction();
            using (new ActionDisposable<TableDesigner>(d => d.EndTransaction(), this))
            {
                var averageWidth = columns.Average(c => c.Width.ToTwips());
                foreach (var column in columns)
                {
                    column.Width = Length.FromTwips(averageWidth, column.Width.OriginalUnit);
                }
                InitializeColumnsAndRows();
                UpdateGridAdapter(true);
                gridUI.Reset(true);
            }
        }

        /// <summary>
        /// Exposes the grid controller through the IGridDesigner interface.
        /// </summary>
        GridController IGridDesigner.GridUI
        {
            get { return gridUI; }
        }

        /// <summary>
        /// Rebuilds the designer components, then raises a components-changed notification with
        /// empty arguments; if notificationService is null, the notification is skipped.
        /// </summary>
        private void InitializeGridAdapter()
        {
            InitializeColumnsAndRows();
            notificationService?.OnComponentsChanged(this, notificationService.EmptyComponentChangedEventArgs);
        }

        /// <summary>
        /// Columns are rebuilt before rows and cells.
        /// </summary>
        private void InitializeColumnsAndRows(bool resizeColumns = false, bool resizeRows = false)
        {
            InitializeColumns(resizeColumns);
            InitializeRowsAndCells(resizeRows);
        }

        /// <summary>
        /// Destroys the old column components, rescales widths if asked, and only then records the
        /// widths in _columnWidths. That order means the stored widths are the rescaled ones. One
        /// TableColumn component is created through the designer host for each model column.
        /// </summary>
        private void InitializeColumns(bool resize = false)
        {
            DestroyColumns();
            if (resize)
            {
                ResizeColumns();
            }
            tableColumns = new TableColumn[ReportItem.TableColumns.Count];
            _columnWidths = new List<Length>();
            for (int i = 0; i < ReportItem.TableColumns.Count; i++)
            {
                _columnWidths.Add(ReportItem.TableColumns[i].Width);
                tableColumns[i] = GetDesignerHost().CreateComponent(typeof(TableColumn)) as TableColumn;
                tableColumns[i].Initialize(ReportItem, ReportItem.TableColumns[i]);
            }
        }

        private void DestroyColumns()
        {
            if (tableColumns != null)
            {
                foreach (TableColumn col in tableColumns)
                    GetDesignerHost().DestroyComponent(col);
            }
        }

        /// <summary>
        /// Replaces _rowHeights and cells before destroying the old row components. The new
        /// tableRows array is sized by GetNumberOfRows. Rescaling runs before InitRowsAndCells, so
        /// the rows are built with the new heights. Sections are added in the same order as
        /// CollectRows, and each group's level is passed as its index plus one.
        /// </summary>
        private void InitializeRowsAndCells(bool resize = false)
        {
            _rowHeights = new List<Length>();
            cells = new TableDesigner.TableCells(this);
            DestroyRows();
            tableRows = new TableRow[GetNumberOfRows()];
            if (resize)
            {
                ResizeRows();
            }
            InitRowsAndCells(ReportItem.Header.TableRows, TableSection.Header);
            for (int i = 0; i < ReportItem.TableGroups.Count; i++)
            {
                InitRowsAndCells(ReportItem.TableGroups[i].Header.TableRows, TableSection.Header, ReportItem.TableGroups[i].Grouping, i + 1);
            }
            if (ReportItem.Details != null)
            {
                InitRowsAndCells(ReportItem.Details.TableRows, TableSection.Details, ReportItem.Details.Grouping);
            }
            for (int i = ReportItem.TableGroups.Count - 1; i >= 0; i--)
            {
                InitRowsAndCells(ReportItem.TableGroups[i].Footer.TableRows, TableSection.Footer, ReportItem.TableGroups[i].Grouping, i + 1);
            }
            InitRowsAndCells(ReportItem.Footer.TableRows, TableSection.Footer);
        }

        /// <summary>
        /// Scales each row so the rows share ComponentHeight in their current proportions. Example:
        /// 1000 and 3000 twips in a 2000-twip component become 500 and 1500, and each row keeps its
        /// unit.
        /// </summary>
        private void ResizeRows()
        {
            var modifiedRows = CollectRows();
            float sum = modifiedRows.Sum(r => r.Height.ToTwips());
            foreach (var row in modifiedRows)
            {
                row.Height = Length.FromTwips(row.Height.ToTwips() / sum * ComponentHeight.ToTwips(), row.Height.OriginalUnit);
            }
        }

        /// <summary>
        /// Scales each column in proportion so the columns fill ComponentWidth. Example: 1000 and
        /// 3000 twips in an 8000-twip component become 2000 and 6000.
        /// </summary>
        private void ResizeColumns()
        {
            var modifiedColumns = ReportItem.TableColumns.OfType<Model.TableColumn>().ToArray();
            float sum = modifiedColumns.Sum(c => c.Width.ToTwips());
            foreach (var column in modifiedColumns)
            {
                column.Width = Length.FromTwips(column.Width.ToTwips() / sum * ComponentWidth.ToTwips(), column.Width.OriginalUnit);
            }
        }


        /// <summary>
        /// Gathers the model rows in display order: header, group headers from index 0 upward,
        /// details if present, group footers from the last group down, then footer.
        /// </summary>
        private List<Model.TableRow> CollectRows()
        {
            var rows = new List<Model.TableRow>();
            rows.AddRange(ReportItem.Header.TableRows);
            for (int i = 0; i < ReportItem.TableGroups.Count; i++)
            {
                rows.AddRange(ReportItem.TableGroups[i].Header.TableRows);
            }
            if (ReportItem.Details != null)
            {
                rows.AddRange(ReportItem.Details.TableRows);
            }
            for (int i = ReportItem.TableGroups.Count - 1; i >= 0; i--)
            {
                rows.AddRange(ReportItem.TableGroups[i].Footer.TableRows);
            }
            rows.AddRange(ReportItem.Footer.TableRows);
            return rows;
        }

        /// <summary>
        /// Destroys each row component through the designer host; does nothing if no rows have been
        /// built yet.
        /// </summary>
        private void DestroyRows()
        {
            if (tableRows != null)
            {
                foreach (TableRow row in tableRows)
                    GetDesignerHost().DestroyComponent(row);
            }   
        }

        /// <summary>
        /// For each cell with a designer, destroys its report item and its contents recursively,
        /// passing the fixed-page designer. Does nothing when there are no cells or no designer
        /// host.
        /// </summary>
        private void DestroyCells()
        {
            if (cells != null)
            {
                var host = GetDesignerHost();
                if (host != null)
                {
                    FixedPageDesigner designer = ReportDesignHelpers.GetFplDesigner(this);
                    foreach (var cell in cells)
                    {
                        if (cell.Designer != null)
                            ReportDesignHelpers.DestroyRecursively(host, cell.Designer.Component as Model.ReportItem, designer, true);
                    }
                }
            }
        }

        /// <summary>
        /// Adds up the row counts of every section, counting Details only when present. The total
        /// must match the number of rows CollectRows returns, because tableRows is sized by it.
        /// </summary>
        private int GetNumberOfRows()
        {
            var result = ReportItem.Header.TableRows.Count;
            if (ReportItem.Details != null)
            {
                result += ReportItem.Details.TableRows.Count;
            }
            result += ReportItem.Footer.TableRows.Count;
            foreach (var g in ReportItem.TableGroups)
            {
                result += g.Header.TableRows.Count;
                result += g.Footer.TableRows.Count;
            }
            return result;
        }
    }
}
