/*
 * Represents one table row in the grid designer as a selectable component with its own property
 * grid entries. Initialize binds it to the table designer, the model row, its section, grouping,
 * group number and position in the grid. The designer's cell list is then scanned for cells that
 * start at that position to find the row's report items and its minimum height. Setters for
 * height, visibility and action run inside a table transaction, and AddShadowProxies shows only
 * the properties that suit the row's parent section and the report's layout.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using RowDataConverter = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ActionRootConverter;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GridRowColumn = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GridRowColumn;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;
    using Table = GrapeCity.ActiveReports.PageReportModel.Table;
    internal sealed class TableRow : GridRowColumn, IInteractiveReportItem
    {
        private Table table;
        private TableDesigner _designer;
        /// <summary>
        /// Row position in the whole grid across all sections; it is matched against each cell's
        /// FirstRow.
        /// </summary>
        private int _globalIndex;

        /// <inheritdoc />
        public override ReportItemCollection GetReportItems()
        {
            // Only cells whose first row is this row count, so a cell spanning down from a row
            // above is not included.
            ReportItemCollection items = new ReportItemCollection();
            IGridDesigner tableDesigner = this.Designer as IGridDesigner;
            if (tableDesigner == null)
                return items;

            foreach (CellRange2 cell in tableDesigner.Cells)
            {
                if (cell.FirstRow == _globalIndex && cell.Designer != null && cell.Designer.ReportItem != null)
                    items.Add(cell.Designer.ReportItem);
            }

            return items;
        }

        public Length GetMinHeight()
        {
            IGridDesigner tableDesigner = this.Designer as IGridDesigner;
            if (tableDesigner == null)
                return Length.Zero;
            // Starts from the culture's minimum grid cell height, so the result is never below it,
            // even for a row with no cells.
            Length minHeight = _designer.DesignerCultureService.GridUIMinCellSize.Height;
            foreach (CellRange2 cell in tableDesigner.Cells)
            {
                if (cell.FirstRow == _globalIndex && cell.Designer != null)
                {
                    Length height = cell.Designer.MinimalSize.Height;
                    if (height > minHeight)
                        minHeight = height;
                }
            }
            return minHeight;
        }

        public override Control Designer => _designer;

        public Grouping Grouping { get; private set; }

        private TableGroup TableGroup
        {
            get
            {
                // GroupNumber is 1-based: group 1 maps to TableGroups[0], while 0 or a number past
                // the end means no group, so the getter returns null and the setter does nothing.
                if (GroupNumber < 1 || GroupNumber - 1 >= table.TableGroups.Count)
                    return null;
                return table.TableGroups[GroupNumber - 1];
            }
            set
            {
                if (GroupNumber < 1 || GroupNumber - 1 >= table.TableGroups.Count)
                    return;
                // The replacement is passed to the table designer with the 0-based index.
                _designer.SetTableGroup(GroupNumber - 1, value);
            }
        }

        private bool RepeatOnNewPage
        {
            get
            {
                // Only a header or footer parent carries this flag; for other rows the getter
                // gives false and the setter does nothing.
                if (Row != null && Row.Parent is HeaderFooter)
                    return ((HeaderFooter)Row.Parent).RepeatOnNewPage;
                return false;
            }
            set
            {
                if (Row != null && Row.Parent is HeaderFooter)
                    ((HeaderFooter)Row.Parent).RepeatOnNewPage = value;
            }
        }

        private bool KeepTogether
        {
            get
            {
                // Only a details parent carries this flag; for other rows the getter gives false
                // and the setter does nothing.
                if (Row != null && Row.Parent is Details)
                    return ((Details)Row.Parent).KeepTogether;
                return false;
            }
            set
            {
                if (Row != null && Row.Parent is Details)
                    ((Details)Row.Parent).KeepTogether = value;
            }
        }

        private bool PrintAtBottom
        {
            get
            {
                // Only a footer parent carries this flag; for other rows the getter gives false
                // and the setter does nothing.
                if (Row != null && Row.Parent is Footer)
                    return ((Footer)Row.Parent).PrintAtBottom;
                return false;
            }
            set
            {
                if (Row != null && Row.Parent is Footer)
                    ((Footer)Row.Parent).PrintAtBottom = value;
            }
        }

        [ShadowProperty("PropertyRowHeight", "PropertyRowHeightDescription")]
        [Category("Layout")]
        public Length Height
        {
            // An unbound row reports a default Length.
            get { return Row != null ? Row.Height : new Length(); }
            set
            {
                // Nothing happens when the row is unbound or the value is unchanged, so no empty
                // transaction is opened.
                if (Row == null || Row.Height == value) return;
                var designer = this.Designer as IGridDesigner;
                if (designer == null)
                    return;
                _designer.StartTableTransaction();
                try
                {
                    // The grid changes the row by the difference, kept at or above GetMinHeight;
                    // for example, a row set from 10 to 15 passes +5.
                    designer.IncreaseRowsHeight(new[] { _globalIndex }, value - Row.Height, GetMinHeight());
                    // After the rows change, the grid is resized and the shadow ComponentSize is
                    // reset to the current width and the grid's new original height, so the
                    // table's outer size follows its rows.
                    GridController.AdjustGridSizeForRows(_designer);
                    _designer.SetShadowProperty(
                        "ComponentSize",
                        new DesignSize(_designer.ComponentWidth, designer.GridUI.OriginalHeight));
                }
                finally
                {
                    // The finally block closes the transaction even if resizing throws.
                    _designer.EndTransaction();
                }
            }
        }

        [ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
        [Category("Appearance")]
        [DisplayName("Visibility")]
        public DesignVisibility ComponentVisibility
        {
            get
            {
                // Builds a new DesignVisibility on each read; changes reach the row only when a
                // value is assigned back.
                return new DesignVisibility(Row.Visibility.Hidden, Row.Visibility.ToggleItem);
            }
            set
            {
                // Hidden and ToggleItem are written inside one transaction.
                _designer.StartTableTransaction();
                Row.Visibility.Hidden = value.Hidden;
                Row.Visibility.ToggleItem = value.ToggleItem;
                _designer.EndTransaction();
            }
        }

        [ShadowProperty("PropertyAction", "PropertyActionDescription")]
        [LocalizedCategory("Misc")]
        [TypeConverter(typeof(RowDataConverter))]
        [Editor(typeof(ReportItemChildEditor<TableRow>), typeof(UITypeEditor))]
        public GrapeCity.ActiveReports.PageReportModel.Action Action
        {
            get { return Row.Action; }
            set { _designer.StartTableTransaction(); Row.Action = value; _designer.EndTransaction(); }
        }

        /// <inheritdoc />
        protected override void AddShadowProxies()
        {
            // Grouping entries are added only for rows that have a grouping. The details grouping
            // gets the plain grouping label; any other grouping gets the grouping-and-sorting
            // label and also exposes TableGroup.
            if (this.Grouping != null)
            {
                string groupPropName, groupPropDescription;
                if (table.Details != null && this.Grouping == table.Details.Grouping)
                {
                    //detail row
                    groupPropName = "PropertyGrouping";
                    groupPropDescription = "PropertyGroupingDescription";
                }
                else
                {
                    //Free-Form row
                    groupPropName = "PropertyGroupingSorting";
                    groupPropDescription = "PropertyGroupingSortingDescription";

                    this.ShadowProperties["TableGroup"] = new ShadowProperty(
                        TypeDescriptor.CreateProperty(typeof(TableRow),
                            "TableGroup",
                            typeof(TableGroup),
                            Categories.Data,
                            new BrowsableAttribute(false),
                            new DescriptionAttribute(CommonResources.PropertyTableGroup)
                            ),
                            CommonResources.PropertyTableGroupDescription, false);
                }
                this.ShadowProperties["Grouping"] = new ShadowProperty(
                    TypeDescriptor.CreateProperty(typeof(TableRow),
                    nameof(Grouping),
                    typeof(Grouping),
                    Categories.Data,
                    new BrowsableAttribute(false),
                    new DescriptionAttribute(Ddr.Resources.ResourceManager.GetString(groupPropDescription))
                    ),
                    Ddr.Resources.ResourceManager.GetString(groupPropName), false);
            }

            // RepeatOnNewPage is offered only for rows whose parent is a header or footer.
            if (Row != null && Row.Parent is HeaderFooter)
                this.ShadowProperties["RepeatOnNewPage"] = new ShadowProperty(
                    TypeDescriptor.CreateProperty(typeof(TableRow),
                    "RepeatOnNewPage",
                    typeof(bool),
                    Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyRepeatOnNewPageDescription)),
                    CommonResources.PropertyRepeatOnNewPage, false);

            // KeepTogether is offered for details rows only when IsFplReport is false for the
            // report taken from the host's PageReport service.
            if (Row != null && Row.Parent is Details &&
                !ReportDesignHelpers.IsFplReport(((PageReport)_designer.Host.GetService(typeof(PageReport))).Report))
                this.ShadowProperties["KeepTogether"] = new ShadowProperty(
                    TypeDescriptor.CreateProperty(typeof(TableRow),
                    "KeepTogether",
                    typeof(bool),
                    Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription)),
                    CommonResources.PropertyKeepTogether, false);

            // PrintAtBottom is offered only for the footer rows of a table group, and only when
            // IsFplReport is true for the item three Parent steps up, above the group.
            if (Row != null && Row.Parent is Footer && Row.Parent.Parent is TableGroup && ReportDesignHelpers.IsFplReport(Row.Parent.Parent.Parent as ReportItem))
                this.ShadowProperties["PrintAtBottom"] = new ShadowProperty(
                    TypeDescriptor.CreateProperty(typeof(TableRow),
                    nameof(PrintAtBottom),
                    typeof(bool),
                    Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyPrintAtBottomDescription)),
                    CommonResources.PropertyPrintAtBottom, false);
        }

        public override ReportItem Parent => table;

        public override string GetComponentName()
        {
            // Names are 1-based: global index 0 gives TableRow1.
            return "TableRow" + (_globalIndex + 1);
        }

        public override string GetClassName()
        {
            return string.Empty;
        }

        public override object GetPropertyOwner(PropertyDescriptor propertyDescriptor)
        {
            // Visibility edits go straight to the model row; every other property is owned by this
            // wrapper.
            if (propertyDescriptor != null && propertyDescriptor.Name == "Visibility")
            {
                return Row;
            }
            return this;
        }

        public TableSection TableSection { get; private set; }

        public int GroupNumber { get; private set; }

        public GrapeCity.ActiveReports.PageReportModel.TableRow Row { get; private set; }

        public void Initialize(TableDesigner tableDesigner, GrapeCity.ActiveReports.PageReportModel.TableRow row, TableSection section, Grouping grouping, int groupNumber, int gridIndex)
        {
            // If the designer or row is null, nothing is bound, and the other members later see
            // null fields.
            if (tableDesigner == null || row == null)
                return;
            _designer = tableDesigner;
            table = tableDesigner.ReportItem;
            Row = row;
            TableSection = section;
            _globalIndex = gridIndex;
            Grouping = grouping;
            GroupNumber = groupNumber;
            // The row's action list is added before the base Initialize runs.
            this.ActionLists.Add(new ReportItemActionList(this));
            Initialize();
        }

        /// <summary>
        /// Writes the model height directly, with no transaction, no grid resize and no minimum
        /// check, unlike the Height setter.
        /// </summary>
        public void SetHeight(Length height)
        {
            if (Row == null)
                return;
            Row.Height = height;
        }
    }
}
