/*
 * Connects the matrix report item to the shared grid designer. It reads selection from the
 * selection service and reports it as cells, row indices and column indices, maps indices to
 * matrix row and column components, and moves selection with arrow keys. It also classifies each
 * grid cell as corner, group header or details by comparing its position with the grouping counts.
 * The members share `_matrixRows`, `_matrixColumns`, `cells`, `_rowHeights`, `_columnWidths` and
 * `gridUI`. The `Cells`, `RowHeights` and `ColumnWidths` getters call `InitializeGridAdapter`
 * whenever their field is still null, so reading them can build the grid data.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
  /// <summary>
  /// Provides design-time support for a <see cref="GrapeCity.ActiveReports.PageReportModel.Matrix"/> report item
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ToolboxItem(false)]
  internal sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
  {
    #region CompositeGrid Members

    /// <summary>
    /// A cell counts as selected when its designer's component or its designated item is selected.
    /// A row or column counts when the matrix row or column component at that index is selected.
    /// Reading `Cells`, `ColumnWidths` and `RowHeights` here can trigger lazy initialization.
    /// </summary>
    GridSelection IGridAdapter.GetSelection()
    {
      List<GridCell> selectedCells = new List<GridCell>();
      foreach (GridCell cell in ((IGridAdapter)this).Cells)
      {
        if (cell != null && cell.Designer != null && cell.Designer.Component != null)
        {
          if (SelectionService.GetComponentSelected(cell.Designer.Component) ||
              (cell.DesignatedItem != null && SelectionService.GetComponentSelected(cell.DesignatedItem)))
            selectedCells.Add(cell);
        }
      }
      var selectedColumns = new List<int>();
      for (int i = 0; i < ((IGridAdapter)this).ColumnWidths.Count; ++i)
      {
        if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForColumn(i)))
          selectedColumns.Add(i);
      }
      var selectedRows = new List<int>();
      for (int i = 0; i < ((IGridAdapter)this).RowHeights.Count; ++i)
      {
        if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForRow(i)))
          selectedRows.Add(i);
      }
      // Data region cells are gathered only for FPL reports and stay null otherwise. For each
      // selected column there is one cell per matrix row index, so with three matrix rows,
      // selecting column 2 adds GetCell(0,2), GetCell(1,2) and GetCell(2,2). The result is
      // deduplicated and filtered to non-null cells whose report item is a data region.
      List<GridCell>? dataRegionCells = null;
      if (DesignerHelper.IsFplReport(this.Component))
      {
        var regionCells = new List<GridCell>(selectedCells);

        regionCells.AddRange(selectedColumns.SelectMany(column => _matrixRows!.Select((row, rowIndex) => cells!.GetCell(rowIndex, column))));

        regionCells.AddRange(selectedRows.SelectMany(row => _matrixColumns!.Select((column, columnIndex) => cells!.GetCell(row, columnIndex))));

        dataRegionCells = regionCells.Distinct().Where(a => a != null && DesignerHelper.IsDataRegionEx(a.Designer.ReportItem)).ToList();
      }
      return new GridSelection(selectedCells, selectedRows, selectedColumns, dataRegionCells);
    }
    /// <summary>
    /// Returns null for a negative or too-large index, or before `_matrixColumns` is set, so
    /// `GetSelection` can pass any index in the width list.
    /// </summary>
    object? IGridAdapter.GetComponentForColumn(int columnIndex)
    {
      if (columnIndex < 0 || (_matrixColumns == null) || (_matrixColumns.Length <= columnIndex))
        return null;
      return _matrixColumns[columnIndex];
    }
    object? IGridAdapter.GetComponentForRow(int rowIndex)
    {
      if (rowIndex < 0 || (_matrixRows == null) || (_matrixRows.Length <= rowIndex))
        return null;
      return _matrixRows[rowIndex];
    }

    /// <summary>
    /// Records whether neither `cells` nor `ControlGlyph` existed before `UpdateGridAdapter` runs.
    /// `gridUI` is reset only on that first build, not on every update.
    /// </summary>
    void IGridAdapter.Update()
    {
      bool initializeController = (cells == null) && (ControlGlyph == null);
      UpdateGridAdapter(true, false);
      // When the matrix is nested in a parent grid, its size is taken from the parent cell instead
      // of being kept.
      if (IsParentGrid)
      {
        Length width;
        Length height;
        GetParentCellSize(out width, out height);
        ReportItem.Width = width;
        ReportItem.Height = height;
      }

      if (initializeController)
      {
        if (gridUI != null)
          gridUI.Reset(false);
      }
    }

    /// <summary>
    /// Built on first read; the null-forgiving operator relies on `InitializeGridAdapter` assigning
    /// the field.
    /// </summary>
    IList<Length> IGridAdapter.RowHeights
    {
      get
      {
        if (_rowHeights == null)
          InitializeGridAdapter();
        return _rowHeights!;
      }
    }

    IList<Length> IGridAdapter.ColumnWidths
    {
      get
      {
        if (_columnWidths == null)
          InitializeGridAdapter();
        return _columnWidths!;
      }
    }

    /// <summary>
    /// Matrix rows never show a header image.
    /// </summary>
    ImageTextValue IGridAdapter.GetRowHeaderImage(int rowIndex)
    {
      return ImageTextValue.Empty;
    }

    ItemListBase IGridAdapter.Cells
    {
      get
      {
        if (cells == null)
          InitializeGridAdapter();
        return cells!;
      }
    }

    /// <summary>
    /// A selected cell takes priority, and movement from the first selected cell is delegated to
    /// `gridUI`. For rows, Up and Down select the adjacent matrix row and clamp at the ends, so Up
    /// on row 0 stays on row 0. Right selects the first cell starting in that row. Returns true for
    /// any key once a row or column is selected, and false only when nothing is selected.
    /// </summary>
    bool IGridAdapter.MoveSelection(KeyEventArgs e)
    {
      var selection = ((IGridAdapter)this).GetSelection();
      if (selection.Cells != null && selection.Cells.Length > 0)
        return gridUI!.MoveCellSelection(selection.Cells[0], e);
      if (selection.Rows != null && selection.Rows.Length > 0)
      {
        if (e.KeyCode == Keys.Up)
        {
          var row = selection.Rows[0] > 0 ? _matrixRows![selection.Rows[0] - 1] : _matrixRows![selection.Rows[0]];
          SelectionService?.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
        }
        else if (e.KeyCode == Keys.Down)
        {
          var row = selection.Rows[0] < _matrixRows!.Length - 1
            ? _matrixRows[selection.Rows[0] + 1]
            : _matrixRows[selection.Rows[0]];
          SelectionService?.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
        }
        else if (e.KeyCode == Keys.Right)
        {
          GridCell? cell = GetFirstRowCell(selection.Rows[0]);
          if ((cell != null) && (cell.Designer != null) && (SelectionService != null))
            SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
        }
        return true;
      }
      else if (selection.Columns != null && selection.Columns.Length > 0)
      {
        if (e.KeyCode == Keys.Left)
        {
          var column = selection.Columns[0] > 0 ? _matrixColumns![selection.Columns[0] - 1] : _matrixColumns![selection.Columns[0]];
          SelectionService?.SetSelectedComponents(new IComponent[] { column }, SelectionTypes.Replace);
        }
        else if (e.KeyCode == Keys.Right)
        {
          var column = selection.Columns[0] < _matrixColumns!.Length - 1 ? _matrixColumns[selection.Columns[0] + 1] : _matrixColumns[selection.Columns[0]];
          SelectionService?.SetSelectedComponents(new IComponent[] { column }, SelectionTypes.Replace);
        }
        else if (e.KeyCode == Keys.Down)
        {
          GridCell? cell = GetFirstColumnCell(selection.Columns[0]);
          if ((cell != null) && (cell.Designer != null) && (SelectionService != null))
            SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
        }
        return true;
      }
      return false;
    }
    #endregion
    #region IWizardProvider Members

    /// <summary>
    /// `SmartPanelTarget` selects the panel; the grouping panels also receive `SelectedGroupIndex`,
    /// and any other target gives the main panel.
    /// </summary>
    public IWizardNavigator CreateWizard()
    {
      switch (SmartPanelTarget)
      {
        case SmartPanelPage.RowGrouping:
          return MatrixSmartPanelBuilder.BuildRowGroupingSmartPanel(this, SelectedGroupIndex);
        case SmartPanelPage.ColumnGrouping:
          return MatrixSmartPanelBuilder.BuildColumnGroupingSmartPanel(this, SelectedGroupIndex);
        case SmartPanelPage.Filters:
          return MatrixSmartPanelBuilder.BuildFiltersSmartPanel(this);
        default:
          return MatrixSmartPanelBuilder.BuildMainSmartPanel(this);
      }
    }

    #endregion

    /// <summary>
    /// Falls back to the first grid cell when the selection does not resolve to a matrix cell, and
    /// returns null if there are no cells.
    /// </summary>
    private GridCell? GetCellForItemAdding()
    {
      GridCell? ret;
      if (GetSelectedCellType(out ret) == MatrixCellType.Invalid)
      {
        if (cells == null || cells.Count == 0)
          return null;
        ret = cells[0];
      }

      return ret;
    }
    /// <summary>
    /// Rejects null, `Line` and its subclasses, and `TableOfContents`.
    /// </summary>
    private static bool CanAccept(Type? type)
    {
      return (type != null) && !typeof(Line).IsAssignableFrom(type) && type != typeof(TableOfContents);
    }

    /// <summary>
    /// Refuses every candidate when no `PageReport` service exists. A candidate that is not remote
    /// is refused for server reports. Otherwise only a `TableOfContents` candidate is refused,
    /// matched by simple type name string.
    /// </summary>
    private bool CanAccept(ComponentCandidate e)
    {
      var report = GetService(typeof(PageReport)) as PageReport;
      if (report == null) return (bool)new CompositionCapabilities(false);
      if (!e.IsRemote)
      {
        if (ServerReportChecker.IsServerReport(report.Report)) return (bool)new CompositionCapabilities(false);
      }

      return (bool)new CompositionCapabilities(e.Type != typeof(TableOfContents).Name);
    }

    /// <summary>
    /// Rows are the header rows of the column groupings plus the matrix rows, plus one if any row
    /// grouping has a non-empty subtotal. For example, 2 column groupings, 1 matrix row and a
    /// subtotal give 4. A second subtotal adds nothing because the loop stops at the first.
    /// </summary>
    private int GetNumberOfRows()
    {
      int num = 0;
      foreach (var test in ReportItem.RowGroupings)
      {
        if (test.DynamicRows.Subtotal == null || test.DynamicRows.Subtotal.ReportItems.Count <= 0) continue;
        num = 1;
        break;
      }
      return ReportItem.ColumnGroupings.Count + ReportItem.MatrixRows.Count + num;
    }

    /// <summary>
    /// Mirrors `GetNumberOfRows`: matrix columns plus one header column per row grouping, plus one
    /// if any column grouping has a non-empty subtotal.
    /// </summary>
    private int GetNumberOfColumns()
    {
      int num = 0;
      foreach (var test in ReportItem.ColumnGroupings)
      {
        if (test.DynamicColumns.Subtotal == null || test.DynamicColumns.Subtotal.ReportItems.Count <= 0) continue;
        num = 1;
        break;
      }
      return ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count + num;
    }

    /// <summary>
    /// True as soon as any row grouping has at least one static row.
    /// </summary>
    private bool HasStaticRowGroups
    {
      get
      {
        foreach (var rg in ReportItem.RowGroupings)
        {
          if (rg.StaticRows != null && rg.StaticRows.Count > 0)
            return true;
        }
        return false;
      }
    }

    private bool HasStaticColumnGroups
    {
      get
      {
        foreach (var cg in ReportItem.ColumnGroupings)
        {
          if (cg.StaticColumns != null && cg.StaticColumns.Count > 0)
            return true;
        }
        return false;
      }
    }
    /// <summary>
    /// A subtotal counts only when it exists and holds at least one report item.
    /// </summary>
    private bool GetHasSubtotalColumn()
    {
      foreach (var test in ReportItem.ColumnGroupings)
      {
        if (test.DynamicColumns.Subtotal != null && test.DynamicColumns.Subtotal.ReportItems.Count > 0)
          return true;
      }
      return false;
    }

    private bool GetHasSubtotalRow()
    {
      foreach (var test in ReportItem.RowGroupings)
      {
        if (test.DynamicRows.Subtotal != null && test.DynamicRows.Subtotal.ReportItems.Count > 0)
          return true;
      }
      return false;
	}

    /// <summary>
    /// Matches only a cell whose `FirstRow` equals the index, so a cell spanning from an earlier
    /// row is not returned. The first match in list order wins.
    /// </summary>
    private GridCell? GetFirstRowCell(int rowIndex)
    {
      return cells!.Cast<GridCell>().FirstOrDefault(cell => cell.FirstRow == rowIndex);
    }

    private GridCell? GetFirstColumnCell(int columnIndex)
    {
      return cells!.Cast<GridCell>().FirstOrDefault(cell => cell.FirstColumn == columnIndex);
    }
    #region UnitConversions
    /// <summary>
    /// Sums the matrix column widths starting from zero length, so a matrix with no columns gives
    /// zero.
    /// </summary>
    Length GetDataCellWidth()
    {
      var width = DesignerCultureService.ZeroLength;
      foreach (var matrixColumn in ReportItem.MatrixColumns)
      {
        width += matrixColumn.Width;
      }
      return width;
    }

    Length GetDataCellHeight()
    {
      var height = DesignerCultureService.ZeroLength;
      foreach (var matrixRow in ReportItem.MatrixRows)
      {
        height += matrixRow.Height;
      }
      return height;
    }
    #endregion UnitConversions
    /// <summary>
    /// The type of content at the currently selected grid cell
    /// </summary>
    internal MatrixCellType GetSelectedCellType()
    {
      GridCell? cellRef;
      return GetSelectedCellType(out cellRef);
    }

    /// <summary>
    /// Returns Invalid, leaving `cell` null, when the grid is not built, there is no `gridUI`, the
    /// primary selection is not a `ReportItem`, or that item has no cell. Otherwise `cell` receives
    /// the matched grid cell.
    /// </summary>
    private MatrixCellType GetSelectedCellType(out GridCell? cell)
    {
      cell = null;
      if (_matrixColumns == null || _matrixRows == null)
        return MatrixCellType.Invalid;
      if (gridUI == null)
        return MatrixCellType.Invalid;
      var rItem = SelectionService?.PrimarySelection as ReportItem;
      if (rItem == null)
        return MatrixCellType.Invalid;
      cell = gridUI.GetItemCell(rItem);
      if (cell == null)
        return MatrixCellType.Invalid;
      return GetCellType(cell);
    }

    /// <summary>
    /// Returns the type of cell
    /// </summary>
    private MatrixCellType GetCellType(GridCell cell)
    {
      if (cell.FirstColumn < ReportItem.RowGroupings.Count && cell.FirstRow < ReportItem.ColumnGroupings.Count)
        return MatrixCellType.Corner;
      if (cell.FirstColumn >= ReportItem.RowGroupings.Count && cell.FirstRow < ReportItem.ColumnGroupings.Count)
      {
        // In the top band, `FirstRow` indexes the column grouping; the grouping's static columns
        // decide static versus dynamic.
        if (!HasStaticColumnGroups)
          return MatrixCellType.DynamicColumnGroup;
        if (ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns == null || ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns.Count <= 0)
          return MatrixCellType.DynamicColumnGroup;
        else
          return MatrixCellType.StaticColumnGroup;
      }
      else if (cell.FirstRow >= ReportItem.ColumnGroupings.Count && cell.FirstColumn < ReportItem.RowGroupings.Count)
      {
        // In the left band, `FirstColumn` indexes the row grouping in the same way.
        if (!HasStaticRowGroups)
          return MatrixCellType.DynamicRowGroup;
        if (ReportItem.RowGroupings[cell.FirstColumn].StaticRows == null || ReportItem.RowGroupings[cell.FirstColumn].StaticRows.Count <= 0)
          return MatrixCellType.DynamicRowGroup;
        else
          return MatrixCellType.StaticRowGroup;
      }
      else
        return MatrixCellType.Details;
    }

    /// <summary>
    /// Each of these helpers reclassifies the current primary selection on every call.
    /// </summary>
    private bool IsDynamicColumnGroupCell()
    {
      return GetSelectedCellType() == MatrixCellType.DynamicColumnGroup;
    }

    private bool IsDynamicRowGroupCell()
    {
      return GetSelectedCellType() == MatrixCellType.DynamicRowGroup;
    }

    bool IsStaticColumnGroupCell()
    {
      return GetSelectedCellType() == MatrixCellType.StaticColumnGroup;
    }

    bool IsStaticRowGroupCell()
    {
      return GetSelectedCellType() == MatrixCellType.StaticRowGroup;
    }

    /// <summary>
    /// Returns null when no designer host is available. The text box is created through the host,
    /// placed on the matrix's layer, and given defaults through its own designer.
    /// </summary>
    TextBox? CreateDefaultCellItem()
    {
      var designerHost = GetDesignerHost();
      if (designerHost is null)
        return default;

      var ret = designerHost.CreateComponent(typeof(TextBox)) as TextBox;
      ret!.LayerName = LayerName;
      var rid = designerHost.GetDesigner(ret) as ReportItemDesigner;
      rid?.InitializeComponentDefaults();
      return ret;
    }

    /// <summary>
    /// Needs a container holding exactly one report item; otherwise, or when no host or designer is
    /// found, it returns null.
    /// </summary>
    private GridCell? CreateGridCell(IRdlContainer container, int columnSpan, int rowSpan, int column, int row, GridCell.Designation designation)
    {
      if (container == null || container.ReportItems.Count != 1)
        return null;

      var designerHost = GetDesignerHost();
      if (designerHost == null)
        return null;

      // The item is sited first so that the host can supply its designer on the next line.
      DesignerHelper.SiteReportComponent(designerHost, container.ReportItems[0]);
      var reportItemDesigner = designerHost.GetDesigner(container.ReportItems[0]) as ReportItemDesigner;
      if (reportItemDesigner == null)
        return null;
      // Only an item with an empty name gets default initialization, so named items keep their
      // settings.
      if (container.ReportItems[0].Name.Length == 0)
        reportItemDesigner.InitializeComponentDefaults();

      return new GridCell(reportItemDesigner, columnSpan, rowSpan, column, row, designation);
    }
  }
}
