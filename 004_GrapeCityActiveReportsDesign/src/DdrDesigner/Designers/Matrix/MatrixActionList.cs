/*
 * Implements the matrix designer's group, subtotal, row/column and panel commands, along with the
 * status callbacks that decide when each command is offered. Each handler asks the enclosing
 * designer which kind of cell is selected and derives a group index from that cell's position. It
 * then changes the report model through the designer and rebuilds the grid data and grid UI. Where
 * needed it also opens the smart panel on the matching page through the DesignerActionUIService.
 * Changes that alter the model are wrapped in StartTransaction/EndTransaction, and delete commands
 * may instead run inside a caller's transaction. Status methods are tied to commands by name in
 * each UICommand attribute.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Clipboard = System.Windows.Forms.Clipboard;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
  internal sealed partial class MatrixDesigner
  {
    internal sealed partial class MatrixActionList : TextFormatCommandsBase
    {
      /// <summary>
      /// The third attribute argument names the status method in this class,
      /// UpdateInsertRowGroupStatus, that decides when this command is offered.
      /// </summary>
      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 302, "UpdateInsertRowGroupStatus")]
      internal CommandStatus OnInsertRowGroup(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        paramsOut = null;
        ReportCellRange cell;
        // The selected cell range comes back through the out parameter and gives the position used
        // below as the group index.
        var cellType = designer.GetSelectedCellType(out cell);

        if (cellType == MatrixCellType.DynamicRowGroup || cellType == MatrixCellType.StaticRowGroup)
        {
          // Row groupings are laid out side by side as columns of the row header area, so the
          // column of the selected header cell is the grouping index. For example, a header cell
          // in the second column gives 1, so the new group is inserted at 1 and becomes the
          // selected group.
          int selectedGroup = cell.FirstColumn;
          designer.InsertRowGroup(selectedGroup);
          // SmartPanelTarget and SelectedGroupIndex must be set before ShowUI, because the panel
          // opens on that page with that group selected.
          designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.RowGrouping;
          designer.SelectedGroupIndex = selectedGroup;
          Services.UI.DesignerActionUIService uiService = null;
          // The UI service is only reachable through the component's site, so without a site the
          // insertion still happens but no panel is shown.
          if (Component != null && Component.Site != null)
            uiService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;

          if (uiService != null)
            uiService.ShowUI(Component);
          return CommandStatus.NoError;
        }
        // Any other selected cell kind returns an execution error and leaves the model untouched.
        return CommandStatus.CreateExecutionError("Unknown error");
      }

      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 301, "UpdateInsertColumnGroupStatus")]
      internal CommandStatus OnInsertColumnGroup(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        paramsOut = null;
        ReportCellRange cell;
        var cellType = designer.GetSelectedCellType(out cell);

        if (cellType == MatrixDesigner.MatrixCellType.DynamicColumnGroup || cellType == MatrixDesigner.MatrixCellType.StaticColumnGroup)
        {
          // Column groupings stack vertically in the column header area, so the selected cell's
          // row is the column grouping index.
          int selectedGroup = cell.FirstRow;
          designer.InsertColumnGroup(selectedGroup);
          designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.ColumnGrouping;
          designer.SelectedGroupIndex = selectedGroup;
          Services.UI.DesignerActionUIService uiService = null;
          if (Component != null && Component.Site != null)
            uiService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;

          if (uiService != null)
            uiService.ShowUI(Component);

          return CommandStatus.NoError;
        }
        return CommandStatus.CreateExecutionError("Unknown error");
      }


      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 303, "UpdateOnSubtotalStatus")]
      private CommandStatus OnSubtotal(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        paramsOut = null;
        ReportCellRange groupCell;
        var cellType = designer.GetSelectedCellType(out groupCell);

        // Subtotals apply only to dynamic group cells; static group headers, detail cells and an
        // empty selection are rejected.
        if ((cellType != MatrixDesigner.MatrixCellType.DynamicRowGroup
          && cellType != MatrixDesigner.MatrixCellType.DynamicColumnGroup)
          || groupCell == null)
        {
          return CommandStatus.CreateExecutionError("Unknown error");
        }

        // The toggle removes or adds several components, so it runs in one transaction, and the
        // finally block closes it even if the toggle throws.
        designer.StartTransaction();
        try
        {
          // OnSubtotalRow and OnSubtotalColumn each toggle, adding the subtotal when it is absent
          // and removing it when it is present.
          if (cellType == MatrixDesigner.MatrixCellType.DynamicRowGroup)
          {
            OnSubtotalRow(groupCell);
          }
          else
          {
            OnSubtotalColumn(groupCell);
          }
        }
        finally
        {
          designer.EndTransaction();
        }
        return CommandStatus.NoError;
      }

      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 291, "UpdateOnEditStatus")]
      private CommandStatus OnEditGroup(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        paramsOut = null;
        ReportCellRange groupCell;
        var cellType = designer.GetSelectedCellType(out groupCell);

        if ((cellType != MatrixDesigner.MatrixCellType.DynamicRowGroup
          && cellType != MatrixDesigner.MatrixCellType.DynamicColumnGroup)
          || groupCell == null)
        {
          return CommandStatus.CreateExecutionError("Unknown error");
        }

        // A dynamic column group opens the column grouping page with that group selected. A
        // dynamic row group, checked next, opens the row grouping page.
        if (cellType == MatrixDesigner.MatrixCellType.DynamicColumnGroup)
        {
          designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.ColumnGrouping;
          designer.SelectedGroupIndex = groupCell.FirstRow;
          Services.UI.DesignerActionUIService uiService = null;
          if (Component != null && Component.Site != null)
            uiService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
          if (uiService != null)
            uiService.ShowUI(Component);
          return CommandStatus.NoError;
        }
        if (cellType == MatrixDesigner.MatrixCellType.DynamicRowGroup)
        {
          // The grouping is read from the dynamic rows of the selected cell; its name is stored in
          // formerName.
          var rowGrouping = designer.GetDynamicRowsForCell(groupCell).Grouping;
          var formerName = rowGrouping.Name;

          designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.RowGrouping;
          // As with insertion, the column of a row-group header cell is the row grouping index.
          designer.SelectedGroupIndex = groupCell.FirstColumn;
          Services.UI.DesignerActionUIService uiService = null;
          if (Component != null && Component.Site != null)
            uiService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
          if (uiService != null)
            uiService.ShowUI(Component);
          return CommandStatus.NoError;
        }
        return CommandStatus.NoError;
      }

      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 305, "UpdateAddColumnStatus")]
      private CommandStatus OnAddColumn(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        paramsOut = null;
        // The add-column command refuses to run without a designer host; the add-row command below
        // has no such check.
        if (designer.GetDesignerHost() == null)
          return CommandStatus.CreateExecutionError("Unknown error");

        // Index -1 with empty expressions and an empty name is what this command passes to
        // InsertStaticColumn; how -1 is placed is decided inside the designer.
        designer.InsertStaticColumn(-1, ExpressionInfo.FromString(string.Empty), -1,
            ExpressionInfo.FromString(string.Empty), string.Empty);
        return CommandStatus.NoError;
      }

      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 304, "UpdateAddRowStatus")]
      private CommandStatus OnAddRow(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        paramsOut = null;

        designer.InsertStaticRow(-1, ExpressionInfo.FromString(string.Empty), -1,
            ExpressionInfo.FromString(string.Empty), string.Empty);
        return CommandStatus.NoError;
      }

      [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61463)]
      private CommandStatus OnPropSheetOrProperties(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        // One handler serves two command IDs, so the executing CommandID is peeked to tell which
        // command invoked it.
        var command = (PeekExecutionContext() as CommandID);
        paramsOut = null;
        // With no designer or matrix model there is nothing to show, and the command still reports
        // success.
        if (designer == null || designer.ReportItem == null)
          return CommandStatus.NoError;

        // ID 397 opens the panel on its home page and ID 61463 opens it on the filters page.
        if (command.ID == 397)
          designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.HomePage;
        if (command.ID == 61463)
          designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.Filters;
        if (Component != null && Component.Site != null)
        {
          (Component.Site.GetService(
            typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as
            GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService).ShowUI(
            Component);
          // Once the panel is shown, the target goes back to HomePage, so a later opening from
          // elsewhere starts on the home page.
          designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.HomePage;
        }
        return CommandStatus.NoError;
      }

      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61459)]
      private CommandStatus OnUpdateGrid(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        paramsOut = null;
        // The grid adapter is rebuilt before the UI reset, so the reset works from the current
        // model.
        designer.InitializeGridAdapter();
        designer.gridUI.Reset(false);
        return CommandStatus.NoError;
      }

      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61461, "UpdateOnEditStatus")]
      internal CommandStatus OnDeleteDynamicRowGroup(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        // A non-empty paramsIn is taken as a call from code already holding a transaction, so no
        // transaction is opened here. A null or empty paramsIn makes the command open and close
        // its own.
        bool transaction = paramsIn != null && paramsIn.Count > 0;
        paramsOut = null;
        if (!transaction)
          designer.StartTransaction();

        // The group index is expected as the first element of an int array. Any other collection
        // type ends the command with an error, after closing a transaction it opened.
        var parameters = paramsIn as int[];
        if (parameters == null)
        {
          if (!transaction)
            designer.EndTransaction();
          return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
        }

        var groupIndex = parameters[0];

        // If the selected group is the one being deleted, the selection falls back to group 0 so
        // it never points at the removed grouping.
        if (groupIndex == designer.SelectedGroupIndex)
          designer.SelectedGroupIndex = 0;

        try
        {
          DeleteDynamicRowGroup(groupIndex);

          // After deletion the selected index is clamped to the new count. For example,
          // SelectedGroupIndex 3 with 3 groups left becomes 2.
          int groupCount = designer.GetNumberOfRows();
          if (designer.SelectedGroupIndex >= groupCount)
            designer.SelectedGroupIndex = groupCount - 1;
        }
        finally
        {
          // The transaction is closed in finally only if this method opened it, so a caller's
          // transaction is left for the caller to end.
          if (!transaction)
            designer.EndTransaction();
        }
        return CommandStatus.NoError;
      }

      [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61460, "UpdateOnEditStatus")]
      internal CommandStatus OnDeleteDynamicColumnGroup(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
      {
        // This mirrors the row group delete, using column groupings and GetNumberOfColumns for the
        // clamp.
        bool transaction = paramsIn != null && paramsIn.Count > 0;
        paramsOut = null;
        if (!transaction)
          designer.StartTransaction();

        var parameters = paramsIn as int[];
        if (parameters == null)
        {
          if (!transaction)
            designer.EndTransaction();
          return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
        }

        var groupIndex = parameters[0];

        if (groupIndex == designer.SelectedGroupIndex)
          designer.SelectedGroupIndex = 0;

        try
        {
          DeleteDynamicColumnGroup(groupIndex);

          int groupCount = designer.GetNumberOfColumns();
          if (designer.SelectedGroupIndex >= groupCount)
            designer.SelectedGroupIndex = groupCount - 1;
        }
        finally
        {
          if (!transaction)
            designer.EndTransaction();
        }
        return CommandStatus.NoError;
      }

      private CommandState UpdateOnEditStatus(int cookie)
      {
        // Edit and delete are unavailable while IsParentGrid is true; the third flag is always
        // true here.
        return new CommandState(!designer.IsParentGrid, !designer.IsParentGrid, true);
      }

      private CommandState UpdateInsertRowGroupStatus(int cookie)
      {
        var cellType = designer.GetSelectedCellType();
        // Insert row group is offered only for row-group header cells, static or dynamic, and the
        // second flag depends only on IsParentGrid.
        return new CommandState(!designer.IsParentGrid
        && (cellType == MatrixCellType.DynamicRowGroup || cellType == MatrixCellType.StaticRowGroup), !designer.IsParentGrid
        , false);
      }

      private CommandState UpdateInsertColumnGroupStatus(int cookie)
      {
        var cellType = designer.GetSelectedCellType();
        return new CommandState(!designer.IsParentGrid
        && (cellType == MatrixCellType.DynamicColumnGroup || cellType == MatrixCellType.StaticColumnGroup), !designer.IsParentGrid
        , false);
      }

      private CommandState UpdateAddColumnStatus(int cookie)
      {
        var cellType = designer.GetSelectedCellType();
        // Add column is offered for static column group cells and detail cells.
        return new CommandState(!designer.IsParentGrid
        && (cellType == MatrixCellType.StaticColumnGroup || cellType == MatrixCellType.Details), !designer.IsParentGrid
        , false);
      }

      private CommandState UpdateAddRowStatus(int cookie)
      {
        var cellType = designer.GetSelectedCellType();
        // Add row is offered for static row group cells and detail cells.
        return new CommandState(!designer.IsParentGrid
        && (cellType == MatrixCellType.StaticRowGroup || cellType == MatrixCellType.Details), !designer.IsParentGrid
        , false);
      }

      private CommandState UpdateOnSubtotalStatus(int cookie)
      {
        ReportCellRange cell;
        var cellType = designer.GetSelectedCellType(out cell);

        // Only dynamic group cells can carry a subtotal; every other cell kind turns all three
        // flags off.
        if (cellType != MatrixDesigner.MatrixCellType.DynamicRowGroup
          && cellType != MatrixDesigner.MatrixCellType.DynamicColumnGroup)
        {
          return new CommandState(false, false, false);
        }

        DynamicColumnsRows dynamicCells;
        if (cellType == MatrixDesigner.MatrixCellType.DynamicRowGroup)
        {
          dynamicCells = designer.GetDynamicRowsForCell(cell);
        }
        else
        {
          dynamicCells = designer.GetDynamicColumnsForCell(cell);
        }

        if (dynamicCells == null)
        {
          return new CommandState(false, false, false);
        }

        // The third flag reports whether a subtotal already exists, meaning a Subtotal object
        // holding at least one report item. OnSubtotal uses the same test to choose between
        // removing and adding.
        var subtotalSelected = dynamicCells.Subtotal != null
          && dynamicCells.Subtotal.ReportItems.Count > 0;

        return new CommandState(!designer.IsParentGrid, !designer.IsParentGrid, subtotalSelected);
      }

      private CommandState UpdateCopyCutStatus(int cookie)
      {
        ReportCellRange cell;
        designer.GetSelectedCellType(out cell);
        // Copy and cut need a selected cell range; the first flag is always true.
        var isCellSelected = cell != null;
        return new CommandState(true, isCellSelected, false);
      }

      private CommandState UpdateDeleteStatus(int cookie)
      {
        // Delete is disabled only when the matrix itself is the primary selection, which keeps the
        // command from removing the whole matrix.
        bool canExecute = !(designer.SelectionService.PrimarySelection == matrix);
        return new CommandState(true, canExecute, false);
      }


      private Actions.CommandState UpdatePasteStatus(int cookie)
      {
        var enabled = false;
        ReportCellRange cell;
        designer.GetSelectedCellType(out cell);
        // Paste needs a target cell and a clipboard holding report item data that deserializes to
        // exactly one item. Zero or several items leave it disabled.
        if (cell != null)
        {
          if (DataObjectService != null && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
          {
            var clipboardData = Clipboard.GetDataObject().GetData(typeof(SerializedReportItemCollection)) as SerializedReportItemCollection;
            if (clipboardData != null && clipboardData.Count == 1)
              enabled = true;
          }
        }
        return new Actions.CommandState(true, enabled, false);
      }

      private TextBox CreateGroupSubtotal()
      {
        // A subtotal cell starts as the designer's default cell text box, with its value set to
        // the literal text "Total".
        var groupSubtotal = designer.CreateDefaultCellItem();
        groupSubtotal.Value = ExpressionInfo.FromString("Total");
        return groupSubtotal;
      }

      private void OnSubtotalRow(ReportCellRange selectedCell)
      {
        // The dynamic rows owning the selected group cell hold the Subtotal; without them there is
        // nothing to toggle.
        var subtotalCell = designer.GetDynamicRowsForCell(selectedCell);
        if (subtotalCell == null)
        {
          return;
        }

        // deltaHigh starts as a default Length and records how much the grid height changes. It
        // stays unchanged when another group's subtotal row is already present or remains.
        var deltaHigh = new GrapeCity.ActiveReports.PageReportModel.Length();
        GrapeCity.ActiveReports.PageReportModel.ReportItem selectedToDel = null;
        if (subtotalCell.Subtotal != null && subtotalCell.Subtotal.ReportItems.Count > 0)
        {
          // If the selected cell is in the last matrix row, a component from row 1 of the same
          // column is chosen as the next selection before the subtotal is destroyed.
          if (selectedCell.FirstRow == designer._matrixRows.Length - 1)
          {
            var focusCell = (((IGridAdapter)designer).Cells as MatrixCells).GetCell(1, selectedCell.FirstColumn);
            if (focusCell != null && focusCell.Designer != null)
            {
              selectedToDel = focusCell.Designer.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
            }
          }
          // The subtotal's report item and any components under it are destroyed through the host,
          // and the separate DesignatedItem of the selected cell is destroyed too. Then the model
          // entry is removed and the Subtotal is disposed and cleared.
          DesignerUtilities.DestroyRecursively(designer.GetDesignerHost(), subtotalCell.Subtotal.ReportItems[0], null, true);
          if (selectedCell.DesignatedItem != null)
          {
            designer.GetDesignerHost().DestroyComponent(selectedCell.DesignatedItem);
            selectedCell.DesignatedItem = null;
          }
          subtotalCell.Subtotal.ReportItems.RemoveAt(0);
          subtotalCell.Subtotal.Dispose();
          subtotalCell.Subtotal = null;

          // This is checked after removal: if no subtotal row remains, the grid shrinks by one
          // data cell height. For example, with a 0.25in data cell the delta is ZeroLength -
          // 0.25in = -0.25in.
          if (!designer.GetHasSubtotalRow())
            deltaHigh = designer.DesignerCultureService.ZeroLength - designer.GetDataCellHeight();
        }
        else
        {
          // This is checked before adding: the grid grows by one data cell height only if no
          // subtotal row existed yet, so a second group's subtotal shares the existing row.
          if (!designer.GetHasSubtotalRow())
            deltaHigh = designer.GetDataCellHeight();
          if (subtotalCell.Subtotal == null)
            subtotalCell.Subtotal = new Subtotal();
          subtotalCell.Subtotal.ReportItems.Add(CreateGroupSubtotal());
        }

        // make some updates
        designer.InitializeGridData();
        // Reset receives true only when a replacement selection was found, and that component is
        // then selected in place of the removed one.
        designer.gridUI.Reset(selectedToDel != null);
        if (selectedToDel != null)
        {
          designer.SelectionService.SetSelectedComponents(new object[] { selectedToDel }, SelectionTypes.Replace);
        }

        // The height change is applied last, after the grid has been rebuilt.
        designer.gridUI.AdjustHeight(deltaHigh);
      }

      /// <summary>
      /// This is the column counterpart of OnSubtotalRow: it uses the last matrix column, picks the
      /// focus cell from column 1 of the same row, and applies a width change.
      /// </summary>
      private void OnSubtotalColumn(ReportCellRange selectedCell)
      {
        var subtotalCell = designer.GetDynamicColumnsForCell(selectedCell);
        if (subtotalCell == null)
        {
          return;
        }

        var deltaWidth = new GrapeCity.ActiveReports.PageReportModel.Length();
        GrapeCity.ActiveReports.PageReportModel.ReportItem selectedToDel = null;

        if (subtotalCell.Subtotal != null && subtotalCell.Subtotal.ReportItems.Count > 0)
        {
          if (selectedCell.FirstColumn == designer._matrixColumns.Length - 1)
          {
            var focusCell = (((IGridAdapter)designer).Cells as MatrixCells).GetCell(selectedCell.FirstRow, 1);
            if (focusCell != null && focusCell.Designer != null)
            {
              selectedToDel = focusCell.Designer.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
            }
          }
          DesignerUtilities.DestroyRecursively(designer.GetDesignerHost(), subtotalCell.Subtotal.ReportItems[0], null, true);
          if (selectedCell.DesignatedItem != null)
          {
            designer.GetDesignerHost().DestroyComponent(selectedCell.DesignatedItem);
            selectedCell.DesignatedItem = null;
          }
          subtotalCell.Subtotal.ReportItems.RemoveAt(0);
          subtotalCell.Subtotal.Dispose();
          subtotalCell.Subtotal = null;

          // Removing the last remaining subtotal column narrows the grid by one data cell width.
          if (!designer.GetHasSubtotalColumn())
            deltaWidth = designer.DesignerCultureService.ZeroLength - designer.GetDataCellWidth();
        }
        else
        {
          if (!designer.GetHasSubtotalColumn())
            deltaWidth = designer.GetDataCellWidth();
          if (subtotalCell.Subtotal == null)
            subtotalCell.Subtotal = new Subtotal();
          subtotalCell.Subtotal.ReportItems.Add(CreateGroupSubtotal());
        }

        // make some updates
        designer.InitializeGridData();
        designer.gridUI.Reset(selectedToDel != null);
        if (selectedToDel != null)
        {
          designer.SelectionService.SetSelectedComponents(new object[] { selectedToDel }, SelectionTypes.Replace);
        }

        designer.gridUI.AdjustWidth(deltaWidth);
      }

      private CommandStatus DeleteDynamicRowGroup(ReportCellRange cell)
      {
        // The matrix must keep at least one row grouping, so deleting the only one is refused.
        if (designer.ReportItem.RowGroupings.Count <= 1)
        {
          return CommandStatus.CreateExecutionError("Invalid delete operaiton");
        }
        // The column of the selected cell picks the row grouping, as in OnInsertRowGroup.
        int selectedGroup = cell.FirstColumn;

        return DeleteDynamicRowGroup(selectedGroup);
      }

      private CommandStatus DeleteDynamicRowGroup(int selectedGroup)
      {
        if (designer.ReportItem.RowGroupings.Count <= 1)
        {
          return CommandStatus.CreateExecutionError("Invalid delete operaiton");
        }
        // The grid narrows by the removed grouping's width, so deltaX is its negative.
        var deltaX = designer.DesignerCultureService.ZeroLength - designer.ReportItem.RowGroupings[selectedGroup].Width;
        var deltaY = designer.DesignerCultureService.ZeroLength;
        var isMatrixHasSubtotal = designer.GetHasSubtotalRow();
        // The height of the last row, taken as the subtotal row height, is read before removal
        // because the row heights are rebuilt afterwards.
        var subtotalOldHeight = designer.DesignerCultureService.ZeroLength;
        if (isMatrixHasSubtotal)
          subtotalOldHeight = designer._rowHeights[designer._rowHeights.Count - 1];

        // The group's dynamic header item and its subtotal are destroyed through the host before
        // the grouping is removed from the model.
        if (designer.ReportItem.RowGroupings[selectedGroup].DynamicRows.ReportItems != null
            && designer.ReportItem.RowGroupings[selectedGroup].DynamicRows.ReportItems.Count > 0)
        {
          DesignerUtilities.DestroyRecursively(designer.GetDesignerHost(),
            designer.ReportItem.RowGroupings[selectedGroup].DynamicRows.ReportItems[0], null, true);
        }
        DestroySubtotal(designer.ReportItem.RowGroupings[selectedGroup].DynamicRows.Subtotal);
        designer.ReportItem.RowGroupings.RemoveAt(selectedGroup);
        if (isMatrixHasSubtotal)
        {
          // The grid shrinks vertically only when this grouping's subtotal was the last one. If
          // another grouping still has a subtotal, the row stays and deltaY stays zero.
          if (!designer.GetHasSubtotalRow())
            deltaY -= subtotalOldHeight;
        }
        designer.InitializeGridData();
        designer.gridUI.Reset(true);
        // The index is clamped so the selection lands on a surviving grouping. For example,
        // deleting index 2 of 3 leaves 2 groupings, so index 1 is used.
        if (selectedGroup >= designer.ReportItem.RowGroupings.Count)
          selectedGroup = designer.ReportItem.RowGroupings.Count - 1;
        // The first static row's first item is preferred for the new selection; without static
        // rows the grouping's dynamic header item is selected.
        var obj =
            designer.ReportItem.RowGroupings[selectedGroup].StaticRows != null
            && designer.ReportItem.RowGroupings[selectedGroup].StaticRows.Count > 0 ?
            designer.ReportItem.RowGroupings[selectedGroup].StaticRows[0].ReportItems[0]
            : designer.ReportItem.RowGroupings[selectedGroup].DynamicRows.ReportItems[0];
        designer.SelectionService.SetSelectedComponents(new object[] { obj }, SelectionTypes.Replace);

        // Both size changes are applied only after the grid has been rebuilt and the selection
        // replaced.
        designer.gridUI.AdjustSize(deltaX, deltaY);
        return CommandStatus.NoError;
      }

      private CommandStatus DeleteDynamicColumnGroup(ReportCellRange cell)
      {
        // The matrix must keep at least one column grouping.
        if (designer.ReportItem.ColumnGroupings.Count <= 1)
        {
          return CommandStatus.CreateExecutionError("Invalid delete operaiton");
        }

        // The row of the selected cell picks the column grouping. This overload returns NoError
        // whatever the index-based delete returns.
        int selectedGroup = cell.FirstRow;
        DeleteDynamicColumnGroup(selectedGroup);
        return CommandStatus.NoError;
      }
    }
  }
}
