/*
 * Backs the Matrix designer's smart panel and editing commands. It builds the panel's action items
 * from the designer's shadow properties, its general actions and inferred commands. Its handlers
 * add, insert, edit, subtotal and delete row and column groups, add static rows and columns, open
 * the panel on a chosen page, rebuild the grid, and delete, copy, cut and paste cells. Most
 * handlers first read the selected grid cell and its kind through GetSelectedCellType, then act
 * through the MatrixDesigner, which holds SmartPanelTarget and SelectedGroupIndex. Model edits sit
 * between StartTransaction/EndTransaction or StartComponentUpdate/EndComponentUpdate, and a
 * finally block closes each one.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    using PageReportModel;
    using System;
    using System.ComponentModel;
    using System.Collections;
    using Actions;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using SelectionTypes = System.ComponentModel.Design.SelectionTypes;

    internal sealed partial class MatrixDesigner
    {
        /// <summary>
        /// Matrix designer DesignerActionList.
        /// </summary>
        internal sealed partial class MatrixActionList : ComponentActionList2
        {
            /// <summary>
            /// Resolves the DataObjectHost service on first read and caches it in
            /// dataObjectService. If GetService returns null or another type, the cache stays null
            /// and the lookup runs again on the next read.
            /// </summary>
            private DataObjectHost DataObjectService
            {
                get
                {
                    return dataObjectService ?? (dataObjectService = GetService(typeof(DataObjectHost)) as DataObjectHost);
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MatrixActionList"/> class.
            /// </summary>
            /// <param name="designer">Designer for Matrix object.</param>
            public MatrixActionList(MatrixDesigner designer)
                : base(designer.Component)
            {
                // Every handler below works through this designer, so it is kept for the lifetime
                // of the list.
                this.designer = designer;
                this.matrix = designer.ReportItem;
                // A designer without a Matrix report item is rejected here. The check covers only
                // construction time, and handlers read designer.ReportItem again when they run.
                if (this.matrix == null)
                {
                    throw new ArgumentException("designer");
                }
            }

            /// <inheritdoc/>
            override public DesignerActionItemCollection GetSortedActionItems()
            {
                // Items are added in a fixed order: the Appearance and Data headers, then one
                // property item per qualifying shadow property, then the designer's general
                // actions, then whatever InferCommandItems adds for this list.
                DesignerActionItemCollection actions = new DesignerActionItemCollection();

                actions.Add(new ActionHeaderItem("Appearance"));
                actions.Add(new ActionHeaderItem("Data"));

                PropertyDescriptorCollection matrixShadowPropCollection = designer.ShadowProperties.PropertyDescriptors;
                foreach (PropertyDescriptor propDesc in matrixShadowPropCollection)
                {
                    // Only shadow properties that IsDesignerProperty accepts for the Matrix type
                    // become panel items. All other descriptors in the collection are skipped.
                    if (IsDesignerProperty(propDesc, typeof(Matrix)))
                    {
                        // A property declared on MatrixDesigner itself is bound to the designer.
                        // Any other property is bound to the Matrix report item, so each item
                        // edits the object that owns the property.
                        actions.Add(
                            new PropertyActionItem(propDesc,
                                (propDesc.ComponentType == typeof(MatrixDesigner))
                                ? designer
                                : (IComponent)designer.ReportItem));
                    }
                }

                foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
                {
                    actions.Add(item);
                }

                InferCommandItems(this, actions);
                return actions;
            }

            /// <summary>
            /// Appends a column group after the last one. Null or empty parameters mean interactive
            /// use: the insert runs inside a component update and the panel opens on the column
            /// grouping page with the new group selected. With parameters present,
            /// InsertColumnGroup receives true and the method returns right after the insert.
            /// Example: with 2 column groupings, the new group goes to index 2, which also becomes
            /// SelectedGroupIndex.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 299, "UpdateOnEditStatus")]
            private CommandStatus OnAddColumnGroup(ICollection parameters, out ICollection resultToken)
            {
                bool isEditTemplateMode = parameters == null || parameters.Count == 0;
                if (isEditTemplateMode)
                {
                    // Only the interactive path opens a component update. The finally block closes
                    // it under the same condition, so an early return or exception cannot leave it
                    // open.
                    designer.StartComponentUpdate();
                }

                try
                {
                    resultToken = null;
                    int lastColumnGroup = designer.ReportItem.ColumnGroupings.Count;
                    designer.InsertColumnGroup(lastColumnGroup, !isEditTemplateMode);

                    // Parameterized callers get no panel, so the selection and panel state stay as
                    // they were.
                    if (!isEditTemplateMode)
                    {
                        return CommandStatus.NoError;
                    }

                    // Target page and group index must be set before ShowUI, because the panel
                    // reads them while it opens.
                    designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
                    designer.SelectedGroupIndex = lastColumnGroup;

                    DesignerActionUIService actionUIService = null;
                    if (Component != null && Component.Site != null)
                    {
                        actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                    }
                    if (actionUIService != null)
                    {
                        actionUIService.ShowUI(Component);
                    }

                    // Resets the target once the panel is shown, so later openings that don't set
                    // a page start on the home page.
                    designer.SmartPanelTarget = SmartPanelPage.HomePage;
                }
                finally
                {
                    if (isEditTemplateMode)
                    {
                        designer.EndComponentUpdate();
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Mirrors OnAddColumnGroup for rows: it counts RowGroupings, inserts at that count and
            /// opens the row grouping page. Example: with 1 row grouping, the new group gets index
            /// 1.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 300, "UpdateOnEditStatus")]
            private CommandStatus OnAddRowGroup(ICollection parameters, out ICollection resultToken)
            {
                bool isEditTemplateMode = parameters == null || parameters.Count == 0;
                if (isEditTemplateMode)
                {
                    designer.StartComponentUpdate();
                }

                try
                {
                    resultToken = null;
                    int lastRowGroup = designer.ReportItem.RowGroupings.Count;
                    designer.InsertRowGroup(lastRowGroup, !isEditTemplateMode);

                    if (!isEditTemplateMode)
                    {
                        return CommandStatus.NoError;
                    }

                    designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
                    designer.SelectedGroupIndex = lastRowGroup;

                    DesignerActionUIService actionUIService = null;
                    if (Component != null && Component.Site != null)
                    {
                        actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                    }
                    if (actionUIService != null)
                    {
                        actionUIService.ShowUI(Component);
                    }

                    designer.SmartPanelTarget = SmartPanelPage.HomePage;
                }
                finally
                {
                    if (isEditTemplateMode)
                    {
                        designer.EndComponentUpdate();
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Valid only while a row-group header cell, dynamic or static, is selected; any other
            /// selection returns an execution error. The new group's index is the selected cell's
            /// FirstColumn. Example: a header whose first column is 1 inserts a group at index 1
            /// and selects it. This path opens no component update and leaves SmartPanelTarget on
            /// RowGrouping after showing the panel.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 302, "UpdateInsertRowGroupStatus")]
            internal CommandStatus OnInsertRowGroup(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                MatrixCellType type = designer.GetSelectedCellType(out GridCell cell);
                if (type != MatrixCellType.DynamicRowGroup && type != MatrixCellType.StaticRowGroup)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                int index = cell.FirstColumn;
                designer.InsertRowGroup(index);
                designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
                designer.SelectedGroupIndex = index;

                DesignerActionUIService actionUIService = null;
                if (Component != null && Component.Site != null)
                {
                    actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                if (actionUIService != null)
                {
                    actionUIService.ShowUI(Component);
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Column counterpart of OnInsertRowGroup. Here the index comes from the selected
            /// header cell's FirstRow, and the command accepts only column-group header cells.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 301, "UpdateInsertColumnGroupStatus")]
            internal CommandStatus OnInsertColumnGroup(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                MatrixCellType type = designer.GetSelectedCellType(out GridCell cell);
                if (type != MatrixCellType.DynamicColumnGroup && type != MatrixCellType.StaticColumnGroup)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                int index = cell.FirstRow;
                designer.InsertColumnGroup(index);
                designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
                designer.SelectedGroupIndex = index;

                DesignerActionUIService actionUIService = null;
                if (Component != null && Component.Site != null)
                {
                    actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                if (actionUIService != null)
                {
                    actionUIService.ShowUI(Component);
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Adds a subtotal for the selected dynamic group header. Row headers go to
            /// OnSubtotalRow and column headers to OnSubtotalColumn. Static headers and an empty
            /// selection return an execution error before any transaction starts.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 303, "UpdateOnSubtotalStatus")]
            private CommandStatus OnSubtotal(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                MatrixCellType st = designer.GetSelectedCellType(out GridCell cell);
                if ((st != MatrixCellType.DynamicRowGroup && st != MatrixCellType.DynamicColumnGroup)
                    || cell == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                // Opening the transaction only after validation means the error path needs no
                // cleanup. The finally block ends it even when the subtotal throws.
                designer.StartTransaction();
                try
                {
                    if (st == MatrixCellType.DynamicRowGroup)
                    {
                        this.OnSubtotalRow(cell);
                    }
                    else
                    {
                        this.OnSubtotalColumn(cell);
                    }
                }
                finally
                {
                    designer.EndTransaction();
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Opens the smart panel on the grouping page of the selected dynamic group. As in the
            /// insert handlers, the group index is FirstRow for column groups and FirstColumn for
            /// row groups. Static group headers are rejected, unlike in OnInsertRowGroup and
            /// OnInsertColumnGroup, and SmartPanelTarget is not reset afterwards.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 291, "UpdateOnEditStatus")]
            private CommandStatus OnEditGroup(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                MatrixCellType st = designer.GetSelectedCellType(out GridCell cell);
                if ((st != MatrixCellType.DynamicRowGroup && st != MatrixCellType.DynamicColumnGroup)
                    || cell == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                if (st == MatrixCellType.DynamicColumnGroup)
                {
                    designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
                    designer.SelectedGroupIndex = cell.FirstRow;
                    DesignerActionUIService actionUIService = null;
                    if (Component != null && Component.Site != null)
                    {
                        actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                    }
                    if (actionUIService != null)
                    {
                        actionUIService.ShowUI(Component);
                    }
                }
                else if (st == MatrixCellType.DynamicRowGroup)
                {
                    designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
                    designer.SelectedGroupIndex = cell.FirstColumn;
                    DesignerActionUIService actionUIService = null;
                    if (Component != null && Component.Site != null)
                    {
                        actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                    }
                    if (actionUIService != null)
                    {
                        actionUIService.ShowUI(Component);
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Adds a static column through InsertStaticColumn, passing -1 for both numeric
            /// arguments and empty values for both expressions and the string. It returns an
            /// execution error when no designer host is available. OnAddRow makes no such check.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 305, "UpdateAddColumnStatus")]
            private CommandStatus OnAddColumn(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                if (designer.GetDesignerHost() == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }
                else
                {
                    designer.InsertStaticColumn(-1, ExpressionInfo.FromString(string.Empty), -1, ExpressionInfo.FromString(string.Empty), string.Empty);
                }

                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 304, "UpdateAddRowStatus")]
            private CommandStatus OnAddRow(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                designer.InsertStaticRow(-1, ExpressionInfo.FromString(string.Empty), -1, ExpressionInfo.FromString(string.Empty), string.Empty);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// One handler serves two command IDs and reads the invoking CommandID from the
            /// execution context to tell them apart. ID 397 opens the smart panel on its home page
            /// and 61463 opens it on the Filters page. Without a designer or report item, it does
            /// nothing and still reports success.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463)]
            private CommandStatus OnPropSheetOrProperties(ICollection parameters, out ICollection resultToken)
            {
                var cmd = PeekExecutionContext() as System.ComponentModel.Design.CommandID;
                resultToken = null;
                if (designer == null || designer.ReportItem == null)
                {
                    return CommandStatus.NoError;
                }

                if (cmd.ID == 397)
                {
                    designer.SmartPanelTarget = SmartPanelPage.HomePage;
                }

                if (cmd.ID == 61463)
                {
                    designer.SmartPanelTarget = SmartPanelPage.Filters;
                }

                // Once the panel is shown, the target returns to HomePage so the chosen page
                // applies only to this opening.
                if (Component != null && Component.Site != null)
                {
                    var actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                    actionUIService.ShowUI(Component);
                    designer.SmartPanelTarget = SmartPanelPage.HomePage;
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Rebuilds the grid adapter from the current model before resetting the grid UI. Reset
            /// is called with false here, while the cell edit handlers pass true.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61459)]
            private CommandStatus OnUpdateGrid(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;

                designer.InitializeGridAdapter();
                designer.gridUI.Reset(false);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Deletes the row group whose index is the first element of an int[] parameter.
            /// Non-empty parameters mean the caller already manages the edit scope, so no
            /// transaction is opened. Otherwise this method opens one and ends it in the finally
            /// block.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61461, "UpdateOnEditStatus")]
            internal CommandStatus OnDeleteDynamicRowGroup(ICollection parameters, out ICollection resultToken)
            {
                // group index to delete is passed into this function
                bool stateInComponentUpdate = parameters != null && parameters.Count > 0;
                resultToken = null;
                if (!stateInComponentUpdate)
                {
                    designer.StartTransaction();
                }

                // This check runs after StartTransaction. On this error path the transaction
                // opened above is ended without committing.
                if (!(parameters is int[] groupInfo))
                {
                    if (!stateInComponentUpdate)
                    {
                        // Passing false ends the transaction opened above without committing, so
                        // nothing from this call is kept.
                        designer.EndTransaction(false);
                    }

                    return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
                }

                // Only the first element of the array is read; any further elements are ignored.
                int rowGroupIndex = groupInfo[0];
                // If the group being deleted is the selected one, the selection falls back to
                // index 0 before the delete runs. Example: deleting group 2 while group 2 is
                // selected leaves SelectedGroupIndex at 0.
                if (rowGroupIndex == designer.SelectedGroupIndex)
                {
                    designer.SelectedGroupIndex = 0;
                }

                try
                {
                    DeleteDynamicRowGroup(rowGroupIndex);

                    // The clamp compares the selection with the number of grid rows. Example:
                    // SelectedGroupIndex 3 with 3 rows left becomes 2. With no rows left, it
                    // becomes -1.
                    int rowCount = designer.GetNumberOfRows();
                    if (designer.SelectedGroupIndex >= rowCount)
                    {
                        // if we selected the last row and deleted it, we need to decrement our row index to avoid going out of bounds
                        designer.SelectedGroupIndex = rowCount - 1;
                    }
                }
                finally
                {
                    if (!stateInComponentUpdate)
                    {
                        designer.EndTransaction();
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Column counterpart of OnDeleteDynamicRowGroup, with the same parameter rules,
            /// transaction handling and selection fallback.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61460, "UpdateOnEditStatus")]
            internal CommandStatus OnDeleteDynamicColumnGroup(ICollection parameters, out ICollection resultToken)
            {
                // group index to delete is passed into this function
                bool stateInComponentUpdate = parameters != null && parameters.Count > 0;
                resultToken = null;
                if (!stateInComponentUpdate)
                {
                    designer.StartTransaction();
                }

                if (!(parameters is int[] groupInfo))
                {
                    if (!stateInComponentUpdate)
                    {
                        designer.EndTransaction(false);
                    }

                    return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
                }

                // Example: deleting column group 1 while group 1 is selected resets the selection
                // to 0 before deletion.
                int columnGroupIndex = groupInfo[0];
                if (columnGroupIndex == designer.SelectedGroupIndex)
                {
                    designer.SelectedGroupIndex = 0;
                }

                try
                {
                    DeleteDynamicColumnGroup(columnGroupIndex);

                    // Example: SelectedGroupIndex 4 with 4 grid columns left becomes 3. With no
                    // columns left, it becomes -1.
                    int columnCount = designer.GetNumberOfColumns();
                    if (designer.SelectedGroupIndex >= columnCount)
                    {
                        // if we selected the last column and deleted it, we need to decrement our column index to avoid going out of bounds
                        designer.SelectedGroupIndex = columnCount - 1;
                    }
                }
                finally
                {
                    if (!stateInComponentUpdate)
                    {
                        designer.EndTransaction();
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Both leading flags follow !IsParentGrid, so these commands are offered only when the
            /// matrix does not sit inside a parent grid. The third flag is always true.
            /// </summary>
            private CommandState UpdateOnEditStatus(int cmdId)
            {
                return new CommandState(!designer.IsParentGrid, !designer.IsParentGrid, true);
            }

            /// <summary>
            /// Adds one condition to the parent-grid check: the first flag needs a selected
            /// row-group header, dynamic or static. The third flag is false.
            /// </summary>
            private CommandState UpdateInsertRowGroupStatus(int cmdId)
            {
                MatrixCellType st = designer.GetSelectedCellType();
                return new CommandState(!designer.IsParentGrid
                                        && (st == MatrixCellType.DynamicRowGroup || st == MatrixCellType.StaticRowGroup), !designer.IsParentGrid, false);
            }

            /// <summary>
            /// Same as UpdateInsertRowGroupStatus, but the first flag needs a selected column-group
            /// header.
            /// </summary>
            private CommandState UpdateInsertColumnGroupStatus(int cmdId)
            {
                MatrixCellType st = designer.GetSelectedCellType();
                return new CommandState(!designer.IsParentGrid
                                        && (st == MatrixCellType.DynamicColumnGroup || st == MatrixCellType.StaticColumnGroup), !designer.IsParentGrid, false);
            }

            /// <summary>
            /// Deletes the selected cell's content in one transaction. DeleteDataCell is tried
            /// first, and when it returns false the cell is reinitialized instead. With no selected
            /// cell, the command does nothing and reports success.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
            private CommandStatus OnDelete(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                MatrixCellType st = designer.GetSelectedCellType(out GridCell cell);
                if (cell == null)
                {
                    return CommandStatus.NoError;
                }

                // The cell's list position is taken before editing so the same position can be
                // reselected after the grid resets.
                int index = designer.cells.IndexOf(cell);
                bool cellReinitalized = false;

                designer.StartTransaction();
                try
                {
                    if (!(DeleteDataCell(st, cell)))
                    {
                        // if we didn't delete a dynamic row/col, we have a static cell
                        if (ReinializeCell(cell))
                        {
                            cellReinitalized = true;
                        }
                    }
                }
                finally
                {
                    designer.EndTransaction();
                }

                // Selection is rebuilt only after a reinitialization. A successful DeleteDataCell
                // leaves the selection to other code.
                if (cellReinitalized)
                {
                    designer.gridUI.Reset(true);
                    IComponent selectedComponent;
                    if (designer.cells.Count == 0)
                    {
                        selectedComponent = designer.ReportItem;
                    }
                    else
                    {
                        // If the saved position no longer exists, the last cell is chosen instead.
                        // Example: index 5 with 4 cells left selects index 3, and index -1 from a
                        // failed IndexOf does the same.
                        if (index < 0 || index >= designer.cells.Count)
                        {
                            index = designer.cells.Count - 1;
                        }

                        selectedComponent = designer.cells[index].Designer.Component;
                    }

                    // Replace drops any other selected components, leaving only the chosen cell or
                    // the matrix.
                    designer.SelectionService.SetSelectedComponents(new[] { selectedComponent }, SelectionTypes.Replace);
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Copies the selected cell through SerializeCell and makes no model change. With no
            /// cell selected, it does nothing.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
            private CommandStatus OnCopy(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                designer.GetSelectedCellType(out GridCell cell);
                if (cell == null)
                {
                    return CommandStatus.NoError;
                }

                SerializeCell(cell);

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Cut is a copy followed by the same delete-or-reinitialize step as OnDelete, all in
            /// one transaction. The delete runs only when SerializeCell returns true, so a failed
            /// copy leaves the cell unchanged.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
            private CommandStatus OnCut(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                MatrixCellType st = designer.GetSelectedCellType(out GridCell cell);
                if (cell == null)
                {
                    return CommandStatus.NoError;
                }

                int index = designer.cells.IndexOf(cell);

                designer.StartTransaction();
                bool cellReinitalized = false;
                try
                {
                    if (SerializeCell(cell))
                    {
                        if (!DeleteDataCell(st, cell))
                        {
                            // if we didn't delete a dynamic row/col, we have a static cell
                            if (ReinializeCell(cell))
                            {
                                cellReinitalized = true;
                            }
                        }
                    }
                }
                finally
                {
                    designer.EndTransaction();
                }

                if (cellReinitalized)
                {
                    designer.gridUI.Reset(true);
                    // After a reinitialization, the cut cell's own component is selected if the
                    // cell still has a designer; otherwise the matrix is selected.
                    designer.SelectionService.SetSelectedComponents(cell.Designer != null ? new[] { cell.Designer.Component } : new[] { this.designer.ReportItem }, SelectionTypes.Replace);
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Pastes clipboard content into the selected cell inside a transaction. The
            /// transaction ends with true only when DeserializeClipboard returned a report item, so
            /// a null result ends it with false. On success, the grid is reset and the pasted item
            /// becomes the only selection.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
            private CommandStatus OnPaste(ICollection parameters, out ICollection resultToken)
            {
                resultToken = null;
                designer.GetSelectedCellType(out GridCell cell);
                if (cell == null)
                {
                    return CommandStatus.NoError;
                }

                designer.StartTransaction();
                PageReportModel.ReportItem ri = null;
                try
                {
                    ri = DeserializeClipboard(cell);
                }
                finally
                {
                    // The flag is computed inside finally, so an exception during deserialization
                    // leaves ri null and also ends the transaction with false.
                    designer.EndTransaction(ri != null);
                }

                if (ri != null)
                {
                    designer.gridUI.Reset(true);
                    designer.SelectionService.SetSelectedComponents(new[] { ri }, SelectionTypes.Replace);
                }

                return CommandStatus.NoError;
            }
        }
    }
}
