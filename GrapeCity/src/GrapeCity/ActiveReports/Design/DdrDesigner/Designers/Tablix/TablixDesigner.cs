/*
 * Designs a tablix report item on the report surface by pairing the report model with two helpers:
 * a TxDesigner over the model's rows, columns, hierarchies and shadowed properties, and a
 * TxViewModel grid of cells, rows and columns built from it. ViewModel.Update rebuilds the grid
 * from the model, while SyncSizesWithViewModel and FixDesignerBounds copy grid widths, heights and
 * header sizes back into the model and lay out each cell's child designer. Items enter cells
 * through AssignReportItemToCell, which swaps one cell's content inside a ComponentUpdate that is
 * committed on success and rolled back otherwise. Initialize must run first, because it creates
 * InternalDesigner and ViewModel, which most members dereference without a null check. The nested
 * TablixActionList turns menu commands into view-model operations, computes each command's visible
 * and enabled state, and moves cell contents through the clipboard for copy, cut, paste and
 * delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
  using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
  /// <summary>
  /// Kept out of the toolbox and hidden from editor browsing; instances are created by the design
  /// host for tablix components rather than by user code.
  /// </summary>
  [ToolboxItem(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class TablixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IComponentUpdateProvider, IFixedSizeDesigner
  {
    /// <summary>
    /// Reentrancy guard for ControlGlyph: while ViewModel.Glyph is being read, any nested read of
    /// ControlGlyph returns null instead of recursing into the view model again.
    /// </summary>
    private bool _isGlyphInitInProgress;
    /// <summary>
    /// Handed out unchanged by the IComponentUpdateProvider.ComponentUpdate property further down.
    /// </summary>
    private ComponentUpdate _componentUpdate;
    /// <summary>
    /// Makes Dispose idempotent: once set, a later Dispose call returns at once and does not reach
    /// base.Dispose a second time.
    /// </summary>
    private bool _isDisposed;
    /// <summary>
    /// Chooses the UI context by a fixed priority: whole selected columns, then whole selected
    /// rows, then selected cells by area in the order body, column hierarchy, row hierarchy, and
    /// finally any other selected cell, which is treated as the corner. For example, a selection
    /// holding one body cell and one row-header cell yields the body context, because body cells
    /// are tested first. With nothing selected, a tablix nested directly inside another tablix
    /// designer reports the parent glyph's context; otherwise the plain tablix context is returned.
    /// </summary>
    public Guid GetUIContext()
    {
      if (ViewModel.SelectedColumns.Any())
        return UIContexts.TablixColumnHeaderUIContext;
      if (ViewModel.SelectedRows.Any())
        return UIContexts.TablixRowHeaderUIContext;
      if (ViewModel.SelectedCells.Cells.Any((cell => cell.Area == Areas.Body)))
        return UIContexts.TablixBodyUIContext;
      if (ViewModel.SelectedCells.Cells.Any((cell => cell.Area == Areas.ColumnHierarchy)))
        return UIContexts.TablixColumnHierarchyUIContext;
      if (ViewModel.SelectedCells.Cells.Any((cell => cell.Area == Areas.RowHierarchy)))
        return UIContexts.TablixRowHierarchyUIContext;
      if (ViewModel.SelectedCells.Cells.Any())
        return UIContexts.TablixCornerUIContext;
      // Fallback for an empty selection; the parent's glyph is used only when the parent is itself
      // a TablixDesigner and already has a glyph.
      var parent = Parent;
      if (parent != null && parent.ControlGlyph != null && parent is TablixDesigner)
        return parent.ControlGlyph.UIContext;
      return UIContexts.TablixUIContext;
    }

    /// <summary>
    /// Looked up on every access rather than cached, so it follows the current site; it is null
    /// while the component is unsited, which DefaultReportItem and StyledReportItem check for.
    /// </summary>
    internal IDesignerHost Host => GetDesignerHost();

    /// <summary>
    /// The base report item viewed as a Tablix; it is null if the component is of another type, and
    /// TablixActionList refuses to be built in that case.
    /// </summary>
    internal GrapeCity.ActiveReports.PageReportModel.Tablix ReportItem => base.ReportItem as GrapeCity.ActiveReports.PageReportModel.Tablix;

    /// <summary>
    /// Created in Initialize and set back to null in Dispose; the members that test it for null
    /// keep working after disposal, while the others assume Initialize has run.
    /// </summary>
    internal TxViewModel ViewModel { get; private set; }

    /// <summary>
    /// Null before Initialize and after Dispose, since the glyph belongs to the view model.
    /// </summary>
    FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph
    {
      get
      {
        if (ViewModel == null)
          return (FixedSizeGlyph) null;
        return ViewModel.FixedSizeGlyph;
      }
    }

    /// <summary>Designer's current location</summary>
    DesignPoint IFixedSizeDesigner.CurrentLocation => base.CurrentLocation;

    /// <summary>
    /// The glyph comes from the view model; the guard flag is reset in the finally block, so an
    /// exception while building the glyph does not leave ControlGlyph permanently returning null.
    /// </summary>
    public override Glyph ControlGlyph
    {
      get
      {
        if (ViewModel == null)
          return (Glyph) null;
        if (_isGlyphInitInProgress)
          return (Glyph) null;
        _isGlyphInitInProgress = true;
        try
        {
          return ViewModel.Glyph;
        }
        finally
        {
          _isGlyphInitInProgress = false;
        }
      }
    }

    /// <summary>
    /// Smallest size the tablix can shrink to, computed from the minimal sizes of the cell
    /// contents.
    /// </summary>
    protected internal override DesignSize MinimalSize
    {
      get
      {
        // Cells are grouped by start row, each row takes the largest minimal height (in twips)
        // among its cells, and the row maxima are summed; any row whose maximum is zero counts as
        // the grid's minimum cell height instead. Example: row 0 holds cells needing 300 and 500
        // twips and row 1 holds only cells needing 0, so the height is 500 plus the minimum cell
        // height. A spanning cell only counts toward its start row.
        float height = ((IEnumerable<TxCell>) ViewModel.Cells).GroupBy(cell => cell.StartRowIndex, cell => cell.ReportItemDesigner.MinimalSize.Height).Select(group => group.Max(length => length.ToTwips())).Sum(total => total == 0f ? DesignerCultureService.GridUIMinCellSize.Height.ToTwips() : total);
        // Width follows the same rule with start columns and the minimum cell width.
        float width = ((IEnumerable<TxCell>) ViewModel.Cells).GroupBy(cell => cell.StartColumnIndex, cell => cell.ReportItemDesigner.MinimalSize.Width).Select(group => group.Max(length => length.ToTwips())).Sum(total => total == 0f ? DesignerCultureService.GridUIMinCellSize.Width.ToTwips() : total);
        // Both dimensions are expressed in the original unit of the minimum cell height, so the
        // result keeps the unit the culture service uses for grid cells.
        GrapeCity.ActiveReports.PageReportModel.Length.Unit originalUnit = DesignerCultureService.GridUIMinCellSize.Height.OriginalUnit;
        DesignSize designSize = new DesignSize(GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(width, originalUnit), GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(height, originalUnit));
        // A tablix without a parent designer is not capped; otherwise the minimum is clipped to
        // the parent's MaximalSize so it never exceeds the room available.
        if (Parent == null)
          return designSize;
        return ReportDesignHelpers.RestrictAtMaxSize(designSize, Parent.MaximalSize);
      }
    }

    /// <summary>
    /// Runs once per type load and registers the culture's default tablix width and height as the
    /// preferred size for new tablix designers; if the culture service is not registered, no
    /// preference is recorded.
    /// </summary>
    static TablixDesigner()
    {
      DesignerCultureService cultureService = GlobalServices.Instance.GetService(typeof (DesignerCultureService)) as DesignerCultureService;
      if (cultureService != null)
        cultureService.AddPreferableComponentSize(typeof (TablixDesigner), new DesignSize(cultureService.TablixDefaultWidth, cultureService.TablixDefaultHeight));
    }

    /// <summary>
    /// Order matters: the base call sites the designer, a missing corner is created so corner code
    /// always has an object, InitializeProperties builds InternalDesigner before the view model
    /// (which reaches it through ViewModel.Designer.InternalDesigner), and the action list comes
    /// last because its constructor captures ViewModel.
    /// </summary>
    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      ((Control) this).AccessibleName = component.Site.Name;
      // A tablix loaded without a corner gets an empty one here, so the corner always exists for
      // the designers built next.
      if (ReportItem.TablixCorner == null)
        ReportItem.TablixCorner = new TablixCorner();
      InitializeProperties();
      ViewModel = new TxViewModel(this);
      // The initial grid build from the model; false is passed to Update as in every other call in
      // this class.
      ViewModel.Update(false);
      ActionLists.Add(new TablixActionList(this));
    }

    /// <summary>
    /// Builds the internal designer (rows, columns, hierarchies, shadowed properties) again from the
    /// report item, as Initialize does, after the tablix was rebuilt in place (by the data binding
    /// wizard); the view model then reads the new one.
    /// </summary>
    public void Reinitialize(IComponent component)
    {
      InitializeProperties();
      ViewModel.Update(false);
      // SynchronizeWithComponent runs Update again and then lays out the child designers and
      // copies grid sizes into the model, so the rebuilt tablix ends up with consistent bounds.
      SynchronizeWithComponent();
    }

    /// <summary>
    /// Replaced by every InitializeProperties call, so references to an earlier TxDesigner become
    /// stale after Reinitialize.
    /// </summary>
    internal TxDesigner InternalDesigner { get; private set; }

    /// <summary>
    /// Uses the internal designer's style once it exists; before InitializeProperties runs, the
    /// base style designer is returned.
    /// </summary>
    internal override StyleDesigner StyleDesigner
    {
      get
      {
        if (InternalDesigner == null)
          return base.StyleDesigner;
        return InternalDesigner.Style;
      }
    }

    /// <summary>
    /// Builds a new TxDesigner over the current tablix and copies each of its property descriptors
    /// into ShadowProperties under the descriptor's name, replacing any existing entry with that
    /// name, so later name lookups in ShadowProperties resolve to the internal designer's
    /// descriptors.
    /// </summary>
    private void InitializeProperties()
    {
      InternalDesigner = new TxDesigner(ReportItem, this);
      foreach (PropertyDescriptor propertyDescriptor in ((IEnumerable) InternalDesigner.GetProperties()).OfType<PropertyDescriptor>())
        ShadowProperties[propertyDescriptor.Name] = propertyDescriptor;
    }

    /// <summary>
    /// Produces the blank content used for new cells and for cells cleared by delete or cut. The
    /// text box is created through the host, so the host sites and names it; it is then placed at
    /// the origin inside this tablix and given its designer's defaults. Returns null when the
    /// designer is not sited.
    /// </summary>
    internal GrapeCity.ActiveReports.PageReportModel.ReportItem DefaultReportItem()
    {
      if (Host == null)
        return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
      GrapeCity.ActiveReports.PageReportModel.TextBox component = (GrapeCity.ActiveReports.PageReportModel.TextBox) Host.CreateComponent(typeof (GrapeCity.ActiveReports.PageReportModel.TextBox));
      InitializeNewItem((GrapeCity.ActiveReports.PageReportModel.ReportItem) component);
      if (Host.GetDesigner((IComponent) component) is ReportItemDesigner itemDesigner)
        itemDesigner.InitializeComponentDefaults();
      return (GrapeCity.ActiveReports.PageReportModel.ReportItem) component;
    }

    /// <summary>
    /// Builds a text box whose style is a clone of aStyle, so later edits to the new item do not
    /// alter the source style. Unlike DefaultReportItem it is constructed directly and only then
    /// added to the host container, and its designer's defaults are not applied.
    /// </summary>
    internal GrapeCity.ActiveReports.PageReportModel.ReportItem StyledReportItem(GrapeCity.ActiveReports.PageReportModel.Style aStyle)
    {
      if (Host == null)
        return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
      GrapeCity.ActiveReports.PageReportModel.TextBox component = new GrapeCity.ActiveReports.PageReportModel.TextBox()
      {
        Style = (GrapeCity.ActiveReports.PageReportModel.Style) ((ICloneable) aStyle).Clone()
      };
      InitializeNewItem((GrapeCity.ActiveReports.PageReportModel.ReportItem) component);
      Host.Container.Add((IComponent) component);
      return (GrapeCity.ActiveReports.PageReportModel.ReportItem) component;
    }

    /// <summary>
    /// Cell contents sit at the origin because their on-screen position comes from the grid, not
    /// from Top and Left; the layer is inherited from the tablix and the tablix becomes the item's
    /// parent container.
    /// </summary>
    private void InitializeNewItem(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem)
    {
      aReportItem.Top = aReportItem.Left = DesignerCultureService.ZeroLength;
      aReportItem.LayerName = LayerName;
      aReportItem.Parent = (IReportComponentContainer) ReportItem;
    }

    /// <summary>
    /// A one-by-one cell holding a fresh default text box; without a host the text box is null, so
    /// the cell has no report item.
    /// </summary>
    private CellContents DefaultCell()
    {
      return new CellContents()
      {
        ColSpan = 1,
        RowSpan = 1,
        ReportItem = DefaultReportItem()
      };
    }

    /// <summary>
    /// Gives a new tablix a minimal grid: one corner cell, one column group with a header, one row
    /// group with a header, and one body column, row and cell, every cell holding a default text
    /// box. Header sizes and body sizes are half the component size; a 4in by 2in tablix gets a 2in
    /// body column and row-header width and a 1in body row and column-header height, so the grid
    /// totals 4in by 2in.
    /// </summary>
    public override void InitializeComponentDefaults()
    {
      base.InitializeComponentDefaults();
      // Halving is done in twips and converted back to the component's original unit so the stored
      // lengths keep that unit.
      GrapeCity.ActiveReports.PageReportModel.Length aWidth = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(ComponentSize.Width.ToTwips() / 2f, ComponentSize.Width.OriginalUnit);
      GrapeCity.ActiveReports.PageReportModel.Length aHeight = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(ComponentSize.Height.ToTwips() / 2f, ComponentSize.Height.OriginalUnit);
      TxCornerRowDesigner cornerRowDesigner = new TxCornerRowDesigner(new TablixCornerRow());
      cornerRowDesigner.CornerCells.Add(new TxCornerCellDesigner(new TablixCornerCell()
      {
        CellContents = DefaultCell()
      }));
      InternalDesigner.Corner.CornerRows.Add(cornerRowDesigner);
      // The group is named after the tablix, such as Tablix1_ColumnGroup1, and holds a single
      // empty expression; AssignDataToCell later replaces an empty sole expression with the first
      // field dropped on the header.
      TablixMember columnMember = new TablixMember();
      columnMember.Grouping = new Grouping()
      {
        Name = ReportItem.Name + "_ColumnGroup1",
        GroupExpressions = {
          ExpressionInfo.EmptyString
        }
      };
      columnMember.TablixHeader = new TablixHeader()
      {
        CellContents = DefaultCell(),
        Size = aHeight
      };
      // Column members are wrapped with false and row members with true as the second
      // TxMemberDesigner argument.
      InternalDesigner.ColumnHierarchy.Members.Add(new TxMemberDesigner(columnMember, false));
      TablixMember rowMember = new TablixMember();
      rowMember.Grouping = new Grouping()
      {
        Name = ReportItem.Name + "_RowGroup1",
        GroupExpressions = {
          ExpressionInfo.EmptyString
        }
      };
      rowMember.TablixHeader = new TablixHeader()
      {
        CellContents = DefaultCell(),
        Size = aWidth
      };
      InternalDesigner.RowHierarchy.Members.Add(new TxMemberDesigner(rowMember, true));
      InternalDesigner.Body.BodyColumns.Add(new TxBodyColumnDesigner(new TablixColumn()
      {
        Width = aWidth
      }));
      TxBodyRowDesigner txBodyRowDesigner = new TxBodyRowDesigner(new TablixRow()
      {
        Height = aHeight
      });
      txBodyRowDesigner.Cells.Add(new TxBodyCellDesigner(new TablixCell()
      {
        CellContents = DefaultCell()
      }));
      InternalDesigner.Body.BodyRows.Add(txBodyRowDesigner);
      // Once the model pieces exist, the grid is rebuilt from them and the grid sizes are copied
      // back into the model and child designers.
      ViewModel.Update(false);
      FixDesignerBounds();
      // ComponentSize is captured before the control is resized, and the view model is resized to
      // that captured size while InitSize is set; InitSize is cleared again afterwards.
      DesignSize componentSize = ComponentSize;
      ViewModel.InitSize = true;
      ((Control) this).Size = ConversionService.ToDisplaySize(componentSize.Width, componentSize.Height);
      ViewModel.Resize(componentSize);
      ViewModel.InitSize = false;
    }

    /// <summary>
    /// Design-time changes are pushed to the grid through the base class's grid synchronization.
    /// </summary>
    internal override void SynchronizeWithDesigner(bool aRefreshGlyph)
    {
      SynchronizeGridUIWithDesigner(aRefreshGlyph);
    }

    /// <summary>
    /// Offset of a child inside the tablix: the base offset plus the widths of all columns left of
    /// the child's start column and the heights of all rows above its start row, in twips. Example:
    /// columns of 1000, 1500 and 2000 twips and a cell starting at column 2 add 2500 twips to the
    /// width. The base offset is returned unchanged for non-report items, before the grid exists,
    /// for items in no cell, or when the cell's indexes fall outside the current rows or columns.
    /// </summary>
    internal override SizeF GetReportOffsetForChild(ReportComponent aComponent)
    {
      SizeF reportOffsetForChild = base.GetReportOffsetForChild(aComponent);
      GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem = aComponent as GrapeCity.ActiveReports.PageReportModel.ReportItem;
      if (aReportItem == null)
        return reportOffsetForChild;
      if (ViewModel == null || ViewModel.Cells == null || ViewModel.Columns == null || ViewModel.Rows == null)
        return reportOffsetForChild;
      TxCell txCell = ((IEnumerable<TxCell>) ViewModel.Cells).FirstOrDefault<TxCell>((Func<TxCell, bool>) (cell =>
      {
        if (cell.ReportItem != aReportItem)
          return false;
        return true;
      }));
      if (txCell == null || ViewModel.Rows.Count <= txCell.StartRowIndex || ViewModel.Columns.Count <= txCell.StartColumnIndex)
        return reportOffsetForChild;
      return new SizeF(reportOffsetForChild.Width + ((IEnumerable<TxColumn>) ViewModel.Columns).Take<TxColumn>(txCell.StartColumnIndex).Aggregate<TxColumn, float>(0.0f, (Func<float, TxColumn, float>) ((sum, column) => sum + column.Width.ToTwips())), reportOffsetForChild.Height + ((IEnumerable<TxRow>) ViewModel.Rows).Take<TxRow>(txCell.StartRowIndex).Aggregate<TxRow, float>(0.0f, (Func<float, TxRow, float>) ((sum, row) => sum + row.Height.ToTwips())));
    }

    /// <summary>
    /// Size shown in the property grid as Size; setting it refreshes all properties.
    /// </summary>
    [ShadowProperty("PropertySize", "PropertySizeDescription", true)]
    [LocalizedCategory("Layout")]
    [DisplayName("Size")]
    [RefreshProperties(RefreshProperties.All)]
    protected override DesignSize ComponentSize
    {
      get
      {
        return base.ComponentSize;
      }
      set
      {
        // During undo or while a tablix operation runs, only the stored size and the fixed size
        // are set, with no ComponentUpdate and no grid resize or size copy.
        if (UndoService.UndoInProgress || ViewModel.IsTablixOperationInProgress)
        {
          base.ComponentSize = value;
          // The fixed size is recomputed from the current FixedWidth and FixedHeight against the
          // new component size.
          this.FixedSize = this.UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), base.ComponentSize);
        }
        else
        {
          // A user resize is grouped in one ComponentUpdate: the stored size, the fixed size, the
          // grid resize and the copy of grid sizes into the model all land together.
          using (new ComponentUpdate(Component))
          {
            base.ComponentSize = value;
            this.FixedSize = this.UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), base.ComponentSize);
            ViewModel.Resize(base.ComponentSize);
            SyncSizesWithViewModel();
          }
        }
      }
    }

    /// <summary>
    /// Copies grid sizes into the model through the designers' setters. View columns inside
    /// BodyRange map to body columns by subtracting BodyRange.StartColumn; with a body range
    /// starting at column 2, view columns 2, 3 and 4 set BodyColumns 0, 1 and 2. Rows map the same
    /// way.
    /// </summary>
    public void SyncSizesWithViewModel()
    {
      TxDesigner internalDesigner = ViewModel.Designer.InternalDesigner;
      CellRange bodyRange = ViewModel.BodyRange;
      for (int startColumn = bodyRange.StartColumn; startColumn <= bodyRange.EndColumn; ++startColumn)
        internalDesigner.Body.BodyColumns[startColumn - bodyRange.StartColumn].SetWidth(ViewModel.Columns[startColumn].Width);
      for (int startRow = bodyRange.StartRow; startRow <= bodyRange.EndRow; ++startRow)
        internalDesigner.Body.BodyRows[startRow - bodyRange.StartRow].SetHeight(ViewModel.Rows[startRow].Height);
      // Only cells with a member are touched here: a column-hierarchy header's size is the total
      // height of the rows it spans and a row-hierarchy header's size is the total width of the
      // columns it spans. A column header at row 0 with RowSpan 2 gets GetRowIntervalLength(0, 1).
      // Each such cell's child designer is then laid out again.
      foreach (TxCell cell in ViewModel.Cells)
      {
        if (cell.Member != null)
        {
          TxHeaderDesigner header = cell.Member.Header;
          if (cell.Area == Areas.ColumnHierarchy)
            header.SetSize(ViewModel.GetRowIntervalLength(cell.Row.Index, cell.Row.Index + cell.RowSpan - 1));
          else if (cell.Area == Areas.RowHierarchy)
            header.SetSize(ViewModel.GetColumnIntervalLength(cell.Column.Index, cell.Column.Index + cell.ColSpan - 1));
          FixCellDesignerBounds(cell);
        }
      }
    }

    /// <summary>
    /// When the tablix sits inside a grid parent, its location, size and fixed size are hidden,
    /// leaving those to the parent; every other property follows the base rule.
    /// </summary>
    protected override bool IsApplicable(string propertyName)
    {
      if (this.IsParentGrid)
      {
        switch (propertyName)
        {
          case "ComponentLocation":
          case "ComponentSize":
          case "FixedSize":
            return false;
        }
      }
      return base.IsApplicable(propertyName);
    }

    /// <summary>
    /// The fixed-size area is invalidated for every change first. IsComponentChanging is raised
    /// only around the base handling of changes to this tablix whose member GetSynchSize reports as
    /// needing size synchronization.
    /// </summary>
    protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
    {
      InvalidateFixedSizeArea(e, InternalDesigner);
      if (e != null && e.Component == Component && ReportDesignHelpers.GetSynchSize(e.Member))
      {
        ViewModel.IsComponentChanging = true;
        base.OnComponentChanged(sender, e);
        ViewModel.IsComponentChanging = false;
      }
      else
        base.OnComponentChanged(sender, e);
    }

    /// <summary>
    /// Base synchronization runs first, then the grid is rebuilt from the model, then child
    /// designers and model sizes are brought in line with the grid.
    /// </summary>
    public override void SynchronizeWithComponent()
    {
      base.SynchronizeWithComponent();
      ViewModel.Update(false);
      FixDesignerBounds();
    }

    /// <summary>
    /// Unlike SyncSizesWithViewModel, this lays out every cell's child designer first and then
    /// writes column widths, row heights and header sizes straight into the model components
    /// instead of going through the designers' setters. The same BodyRange offset maps view columns
    /// and rows to body columns and rows.
    /// </summary>
    internal void FixDesignerBounds()
    {
      foreach (TxCell cell in ViewModel.Cells)
        FixCellDesignerBounds(cell);
      TxDesigner internalDesigner = ViewModel.Designer.InternalDesigner;
      CellRange bodyRange = ViewModel.BodyRange;
      for (int startColumn = bodyRange.StartColumn; startColumn <= bodyRange.EndColumn; ++startColumn)
        internalDesigner.Body.BodyColumns[startColumn - bodyRange.StartColumn].Component.Width = ViewModel.Columns[startColumn].Width;
      for (int startRow = bodyRange.StartRow; startRow <= bodyRange.EndRow; ++startRow)
        internalDesigner.Body.BodyRows[startRow - bodyRange.StartRow].Component.Height = ViewModel.Rows[startRow].Height;
      foreach (TxCell cell in ViewModel.Cells)
      {
        if (cell.Member != null)
        {
          TxHeaderDesigner header = cell.Member.Header;
          if (cell.Area == Areas.ColumnHierarchy)
            header.Component.Size = ViewModel.GetRowIntervalLength(cell.Row.Index, cell.Row.Index + cell.RowSpan - 1);
          else if (cell.Area == Areas.RowHierarchy)
            header.Component.Size = ViewModel.GetColumnIntervalLength(cell.Column.Index, cell.Column.Index + cell.ColSpan - 1);
        }
      }
    }

    /// <summary>
    /// Positions one cell's child designer at its grid bounds and then resizes its report item to
    /// the parent cell's size, so the model item always fills its cell. Null cells and cells
    /// without a designer are skipped; a component that is not a report item only gets its bounds.
    /// </summary>
    internal void FixCellDesignerBounds(TxCell aCell)
    {
      if (aCell == null)
        return;
      ReportItemDesigner itemDesigner = aCell.ReportItemDesigner;
      if (itemDesigner == null)
        return;
      itemDesigner.Bounds = ViewModel.GetCellBounds(aCell);
      if (!(itemDesigner.Component is GrapeCity.ActiveReports.PageReportModel.ReportItem component))
        return;
      itemDesigner.GetParentCellSize(out GrapeCity.ActiveReports.PageReportModel.Length aNewWidth, out GrapeCity.ActiveReports.PageReportModel.Length aNewHeight);
      component.Width = aNewWidth;
      component.Height = aNewHeight;
      // Nested designers inside the cell item may still have zero control size after the resize;
      // they are resynchronized next.
      TablixDesigner.EnsureChildrenSize(component);
    }

    /// <summary>
    /// Walks the designer controls below a report item depth first. A child designer whose control
    /// width is zero while its model width is not, or likewise for height, is resynchronized from
    /// its component. Nothing happens when the item is unsited or its designer is not a Control.
    /// </summary>
    private static void EnsureChildrenSize(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem)
    {
      if (!(aReportItem?.Site?.GetService(typeof (IDesignerHost)) is IDesignerHost host) || !(host.GetDesigner(aReportItem) is Control itemControl))
        return;
      foreach (Control control in itemControl.Controls)
      {
        if (control is ReportItemDesigner reportItemDesigner && reportItemDesigner.ReportItem != null)
        {
          GrapeCity.ActiveReports.PageReportModel.Length zero = GrapeCity.ActiveReports.PageReportModel.Length.Zero;
          if (reportItemDesigner.Width == 0 && reportItemDesigner.ReportItem.Width != zero || reportItemDesigner.Height == 0 && reportItemDesigner.ReportItem.Height != zero)
            reportItemDesigner.SynchronizeWithComponent();
          TablixDesigner.EnsureChildrenSize(reportItemDesigner.ReportItem);
        }
      }
    }

    /// <summary>
    /// Passes the tablix glyph and the glyph of the last child designer to BringGlyphToFront; it
    /// does nothing when there are no children or the last child is not a ReportItemDesigner with a
    /// glyph.
    /// </summary>
    internal override void OnControlGlyphInitialized()
    {
      if (Controls.Count <= 0 || !(Controls[Controls.Count - 1] is ReportItemDesigner lastDesigner) || lastDesigner.ControlGlyph == null)
        return;
      BehaviorService.BringGlyphToFront(ControlGlyph, lastDesigner.ControlGlyph);
    }

    /// <summary>
    /// Overridden with an empty body, so no report item properties are copied into a tablix.
    /// </summary>
    public override void CopyReportItemProperties(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem)
    {
    }

    /// <summary>
    /// The drop location is ignored: the item goes into the first selected cell, or the first cell
    /// if none is selected, and the result reflects whether the cell accepted it.
    /// </summary>
    bool IReportItemCompositeDesigner.Add(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem, DesignPoint aAt)
    {
      TxCell cellForItemAdding = GetCellForItemAdding();
      if (cellForItemAdding == null)
        return false;
      return ViewModel.AssignReportItemToCell(aReportItem, cellForItemAdding);
    }

    /// <summary>
    /// Creates an item of the requested type for the target cell and places it there; null is
    /// returned when there is no cell, creation fails, or the cell rejects the item.
    /// </summary>
    public GrapeCity.ActiveReports.PageReportModel.ReportItem Add(Type aReportItemType)
    {
      TxCell cellForItemAdding = GetCellForItemAdding();
      if (cellForItemAdding == null)
        return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
      GrapeCity.ActiveReports.PageReportModel.ReportItem cellItem = ViewModel.CreateCellItem(aReportItemType, cellForItemAdding);
      if (cellItem == null)
        return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
      if (!ViewModel.AssignReportItemToCell(cellItem, cellForItemAdding))
        return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
      return cellItem;
    }

    /// <summary>
    /// Target cell for adding: null without a view model or cells, otherwise the first selected
    /// cell in a fresh operation context, falling back to the first cell of the grid.
    /// </summary>
    private TxCell GetCellForItemAdding()
    {
      if (ViewModel == null || ViewModel.Cells.Count == 0)
        return (TxCell) null;
      TablixOperationContext context = ViewModel.CreateContext();
      if (context.SelectedCells.Count != 0)
        return ((IEnumerable<TxCell>) context.SelectedCells).FirstOrDefault<TxCell>();
      return ((IEnumerable<TxCell>) ViewModel.Cells).FirstOrDefault<TxCell>();
    }

    /// <summary>
    /// Location and size are ignored because a cell decides both; this forwards to Add(Type).
    /// </summary>
    public GrapeCity.ActiveReports.PageReportModel.ReportItem Add(
      Type aReportItemType,
      DesignPoint aLocation,
      DesignSize aSize)
    {
      return this.Add(aReportItemType);
    }

    /// <summary>
    /// Always refuses; cell contents are cleared instead by OnDelete and cut in the action list,
    /// which put a default text box in their place.
    /// </summary>
    public bool Delete(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem) => false;

    /// <summary>
    /// Checks direct child controls only, so designers nested inside a cell's item are not found.
    /// </summary>
    public bool Contains(ReportItemDesigner aReportItemDesigner)
    {
      return this.Controls.Contains((Control) aReportItemDesigner);
    }

    /// <summary>
    /// Drop test at a mouse point, used only for DataObjectNavigator payloads that pass
    /// CanAccept(aData). Payloads that are not glyph collections, or carry several glyphs or a
    /// glyph without a component, are accepted. A single dragged report item is accepted only if
    /// the cell under the mouse is at least as wide and tall as the item's minimal size: a 1in by
    /// 0.25in cell rejects an item needing 1in by 0.5in.
    /// </summary>
    public CompositionCapabilities CanAccept(Point aMouseLocation, object aData)
    {
      if ((bool) this.CanAccept(aData) && aData is DataObjectNavigator dataObjectNavigator)
      {
        GlyphCollection collection = dataObjectNavigator.GetObject() as GlyphCollection;
        if (collection == null)
          return new CompositionCapabilities(true);
        if (collection.Count > 1 || collection[0] == null || collection[0].Component == null)
          return new CompositionCapabilities(true);
        GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem = collection[0].Component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
        if (Host.GetDesigner((IComponent) aReportItem) is ReportItemDesigner itemDesigner)
        {
          TxCell cell = ViewModel.GetCellFromPoint(aMouseLocation);
          if (cell != null && cell.ReportItemDesigner != null)
          {
            DesignSize minimalSize = itemDesigner.MinimalSize;
            return new CompositionCapabilities(cell.ReportItemDesigner.ComponentWidth >= minimalSize.Width && cell.ReportItemDesigner.ComponentHeight >= minimalSize.Height);
          }
        }
      }
      // Reached when the payload is refused, is not a navigator, has no ReportItemDesigner, or no
      // cell with a designer lies under the point.
      return new CompositionCapabilities(false);
    }

    /// <summary>
    /// Tests are applied in order: null data or data holding a content placeholder is refused;
    /// report item instances and Type objects use the type rule; library entries use the entry
    /// rule; navigators are judged by category, with report data always accepted, and otherwise by
    /// a glyph collection holding at most one glyph whose component type passes the type rule.
    /// </summary>
    public CompositionCapabilities CanAccept(object aData)
    {
      if (aData == null || ReportDesignHelpers.DataContainsContentPlaceHolder(Host, aData))
        return new CompositionCapabilities(false);
      if (aData is GrapeCity.ActiveReports.PageReportModel.ReportItem)
        return new CompositionCapabilities(TablixDesigner.CanAccept(aData.GetType()));
      if (aData is System.Type type)
        return new CompositionCapabilities(TablixDesigner.CanAccept(type));
      if (aData is ReportItemEntry)
        return new CompositionCapabilities(this.CanAccept(aData as ReportItemEntry));
      if (aData is DataObjectNavigator objectNavigator)
      {
        if (objectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
        {
          ReportItemEntry entry = (ReportItemEntry) objectNavigator.SerializedData;
          return new CompositionCapabilities(this.CanAccept(entry));
        }
        if (objectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
          return new CompositionCapabilities(true);
        if (objectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
          return new CompositionCapabilities(TablixDesigner.CanAccept(objectNavigator.ObjectType));
        switch (objectNavigator.GetObject())
        {
          case GlyphCollection collection:
            return new CompositionCapabilities(collection.Count <= 1 && collection[0] != null && collection[0].Component != null && TablixDesigner.CanAccept(collection[0].Component.GetType()));
          default:
            return new CompositionCapabilities(false);
        }
      }
      return new CompositionCapabilities(false);
    }

    /// <summary>
    /// Items are never moved into the tablix this way; the false result tells the caller nothing
    /// was transferred.
    /// </summary>
    public bool TransferItems(
      GrapeCity.ActiveReports.PageReportModel.ReportItemCollection aItems,
      Point aMouseLocation,
      bool aIgnoreOutOfBounds)
    {
      return false;
    }

    /// <summary>
    /// Empty, as is SetBounds below: child bounds come from the grid through FixCellDesignerBounds,
    /// not from these calls.
    /// </summary>
    public void ValidateBounds()
    {
    }

    public void SetBounds(DesignPoint aLocation, DesignSize aSize)
    {
    }

    /// <summary>
    /// Forwards to SetBounds, which does nothing, so child bound changes do not move anything here.
    /// </summary>
    public void NotifyChildBoundsUpdate(
      GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem,
      DesignPoint aLocation,
      DesignSize aSize)
    {
      this.SetBounds(aLocation, aSize);
    }

    /// <summary>
    /// Both position queries report Point.Empty with no drag point, because cells rather than free
    /// positions place children.
    /// </summary>
    public Point GetDesignerPosition(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem, out Point sMovingDragPoint)
    {
      sMovingDragPoint = Point.Empty;
      return Point.Empty;
    }

    public Point GetComponentPosition(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem, out Point sMovingDragPoint)
    {
      sMovingDragPoint = Point.Empty;
      return Point.Empty;
    }

    /// <summary>
    /// Empty: children are laid out by the grid, so no repositioning happens here.
    /// </summary>
    public void RePositionInContainer(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItem, bool aLatentResize, bool aSaveEmptyReportItemSize)
    {
    }

    /// <summary>
    /// Finds the cell holding the old instance and puts the new one there, then rebuilds the grid.
    /// Only when the old and new items share a name is a ComponentChanged raised for the tablix
    /// itself, with null member and values. Nothing happens for a null old instance or one not
    /// found in any cell.
    /// </summary>
    public void ReplaceItem(GrapeCity.ActiveReports.PageReportModel.ReportItem aOldInstance, GrapeCity.ActiveReports.PageReportModel.ReportItem aNewInstance)
    {
      GrapeCity.ActiveReports.PageReportModel.ReportItem oldInstance = aOldInstance;
      if (oldInstance == null)
        return;
      TxCell txCell = ((IEnumerable<TxCell>) ViewModel.Cells).FirstOrDefault<TxCell>((Func<TxCell, bool>) (cell =>
      {
        if (cell.ReportItem != oldInstance)
          return false;
        return true;
      }));
      if (txCell == null)
        return;
      AssignReportItemToCell(aNewInstance, txCell);
      ViewModel.Update(false);
      if (!(oldInstance.Name == aNewInstance.Name) || !(Host.GetService(typeof (IComponentChangeService)) is IComponentChangeService changeService))
        return;
      changeService.OnComponentChanged(Component, null, null, null);
    }

    /// <summary>
    /// Type rule for cell contents: null, Line and any type derived from Line are refused;
    /// TableOfContents is refused only as that exact type, since it is compared with ==. A TextBox
    /// passes.
    /// </summary>
    internal static bool CanAccept(System.Type aType)
    {
      if (!(aType != (System.Type) null))
        return false;
      return !typeof (GrapeCity.ActiveReports.PageReportModel.Line).IsAssignableFrom(aType) && !(aType == typeof (TableOfContents));
    }

    /// <summary>
    /// Library entry rule: a local entry dropped into a server report is refused; otherwise any
    /// entry is accepted unless its type name equals the TableOfContents class name.
    /// CompositionCapabilities is converted to bool for the result.
    /// </summary>
    private bool CanAccept(ReportItemEntry aReportItems)
    {
      GrapeCity.ActiveReports.PageReportModel.Report report = ((PageReport) Host.GetService(typeof (PageReport))).Report;
      if (!aReportItems.IsRemote && ReportServerHelper.IsServerReport(report))
        return (bool) new CompositionCapabilities(false);
      return (bool) new CompositionCapabilities(aReportItems.Type != typeof (TableOfContents).Name);
    }

    /// <summary>
    /// Looks up the cell currently holding aReportItemInCell; if none does, the cell passed on is
    /// null and the other overload returns false.
    /// </summary>
    public bool AssignReportItemToCell(GrapeCity.ActiveReports.PageReportModel.ReportItem aNewInstance, GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItemInCell)
    {
      GrapeCity.ActiveReports.PageReportModel.ReportItem oldReportItem = aReportItemInCell;
      return this.AssignReportItemToCell(aNewInstance, ((IEnumerable<TxCell>) ViewModel.Cells).FirstOrDefault<TxCell>((Func<TxCell, bool>) (cell =>
      {
        if (cell.ReportItem != oldReportItem)
          return false;
        return true;
      })));
    }

    /// <summary>
    /// Swaps a cell's item for aNewInstance. It fails without a new item, cell, cell designer or
    /// cell contents. Outside undo the whole swap runs in a ComponentUpdate that is committed only
    /// when the success flag is set, so every early return and every exception rolls back.
    /// </summary>
    public bool AssignReportItemToCell(GrapeCity.ActiveReports.PageReportModel.ReportItem aNewInstance, TxCell aCell)
    {
      if (aNewInstance == null || aCell == null || aCell.ReportItemDesigner == null || aCell.Contents == null)
        return false;
      ReportItemDesigner reportItemDesigner = aCell.ReportItemDesigner;
      GrapeCity.ActiveReports.PageReportModel.ReportItem oldReportItem = aCell.ReportItem;
      ComponentUpdate componentUpdate = !UndoService.UndoInProgress ? new ComponentUpdate(ReportItem) : (ComponentUpdate) null;
      bool flag = false;
      try
      {
        // The cell is emptied first so the old item is detached before anything is destroyed or
        // sited.
        aCell.Contents.ReportItem = (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
        bool oldItemDestroyed = false;
        // With equal names, the old item is destroyed before the new one is sited, because a
        // designer host keeps site names unique within its container.
        if (oldReportItem.Name == aNewInstance.Name)
        {
          // The last DestroyRecursively argument is true when the type or the name differs; inside
          // this branch the names match, so replacing a TextBox with a same-named TextBox passes
          // false while a same-named Image passes true.
          int num = oldReportItem.GetType() != aNewInstance.GetType() ? 1 : (oldReportItem.Name != aNewInstance.Name ? 1 : 0);
          ReportDesignHelpers.DestroyRecursively(Host, oldReportItem, (FixedPageDesigner) null, num != 0);
          oldItemDestroyed = true;
        }
        // The new item is sited, placed in the cell and parented to the tablix before its designer
        // is looked up, since the host only creates a designer for a sited component.
        ReportDesignHelpers.SiteReportComponent(Host, aNewInstance);
        aCell.Contents.ReportItem = aNewInstance;
        aNewInstance.Parent = (IReportComponentContainer) ReportItem;
        ReportItemDesigner designer = Host.GetDesigner((IComponent) aNewInstance) as ReportItemDesigner;
        // Without a ReportItemDesigner the old item is put back in the cell, the new one is
        // destroyed and false is returned, which rolls the update back.
        if (designer == null)
        {
          aCell.Contents.ReportItem = oldReportItem;
          ReportDesignHelpers.DestroyRecursively(Host, aNewInstance, (FixedPageDesigner) null, true);
          return false;
        }
        // A text box takes over the cell's previous AutoMergeMode shadow descriptor, when there is
        // one, so that setting carries across the swap.
        if (designer is TextBoxDesigner)
        {
          PropertyDescriptor propertyDescriptor = reportItemDesigner.ShadowProperties["AutoMergeMode"];
          if (propertyDescriptor != null)
            designer.ShadowProperties["AutoMergeMode"] = propertyDescriptor;
        }
        ((Control) this).Controls.Add((Control) designer);
        DesignSize minimalSize = designer.MinimalSize;
        // Outside undo, an item whose minimal width or height exceeds the cell is refused: the
        // designer is removed, the old item restored, the new one destroyed, a rollback message
        // shown and false returned. During undo the size check is skipped.
        if (!UndoService.UndoInProgress && (aCell.Width < minimalSize.Width || aCell.Height < minimalSize.Height))
        {
          ((Control) this).Controls.Remove((Control) designer);
          aCell.Contents.ReportItem = oldReportItem;
          ReportDesignHelpers.DestroyRecursively(Host, aNewInstance, (FixedPageDesigner) null, true);
          ((IUIService) Host.GetService(typeof (IUIService))).ShowMessage(TablixResources.TablixOperationRollbackMessage, TablixResources.TablixOperationCaption, MessageBoxButtons.OK);
          return false;
        }
        // When the names differed, the old item is destroyed only now, after the new one has been
        // accepted.
        if (!oldItemDestroyed)
        {
          int num = oldReportItem.GetType() != aNewInstance.GetType() ? 1 : (oldReportItem.Name != aNewInstance.Name ? 1 : 0);
          ReportDesignHelpers.DestroyRecursively(Host, oldReportItem, (FixedPageDesigner) null, num != 0);
        }
        ((Control) this).Controls.Remove((Control) reportItemDesigner);
        TypeDescriptor.Refresh((object) aNewInstance);
        flag = true;
      }
      finally
      {
        // The update is committed only when all steps succeeded; early returns and exceptions
        // leave the flag false and roll back.
        if (componentUpdate != null)
        {
          if (flag)
            componentUpdate.Commit();
          else
            componentUpdate.Rollback();
        }
      }
      // Only reached after a successful swap, since every failure path returns false inside the
      // try.
      return true;
    }

    /// <summary>
    /// Binds dropped report data to a cell's item. The cell's designer must implement
    /// IFieldSelectorDesigner and the navigator must carry ReportData; otherwise false is returned
    /// and nothing changes.
    /// </summary>
    public bool AssignDataToCell(DataObjectNavigator aDataNavigator, TxCell aCell)
    {
      if (aCell == null)
        return false;
      ReportItemDesigner aDesigner = aCell.ReportItemDesigner;
      TextItemDesigner textDesigner = aDesigner as TextItemDesigner;
      ImageDesigner aImageDesigner = aDesigner as ImageDesigner;
      if (!(aDesigner is IFieldSelectorDesigner) || aDataNavigator == null || aDataNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
        return false;
      // Dropping an embedded image on an image cell sets an embedded source, the image's MIME type
      // and name as the value, and Fit sizing in one ComponentUpdate.
      if (aImageDesigner != null && aDataNavigator.Nodes.Count > 0 && aDataNavigator.Nodes[0].ObjectType == typeof (EmbeddedImage))
      {
        using (new ComponentUpdate(Component))
        {
          EmbeddedImage embeddedImage = aDataNavigator.Nodes[0].GetObject() as EmbeddedImage;
          aImageDesigner.Source = ImageSource.Embedded;
          aImageDesigner.MIMEType = (ExpressionInfo) embeddedImage.MIMEType;
          aImageDesigner.Value = (ExpressionInfo) embeddedImage.Name;
          aImageDesigner.Sizing = GrapeCity.ActiveReports.PageReportModel.ImageSizing.Fit;
        }
        return true;
      } else
      {
        ReportItemDesigner designer = aDesigner;
        bool isBodyCell = aCell.Area == Areas.Body;
        ExpressionInfo valueExpression;
        string listMemberName;
        string memberUid;
        // Builds the field expression, the data set name and the member id for the dropped node;
        // whether the cell is a body cell is passed along because body and header cells are bound
        // differently.
        ExpressionInfo fieldValue = ReportDesignHelpers.GetFieldValue(ReportItem, aDataNavigator, isBodyCell, false, out valueExpression, out listMemberName, out memberUid);
        using (new ComponentUpdate(Component))
        {
          // The tablix data set is set only when it is still empty, so the first field dropped
          // fixes the data set and later drops leave it unchanged.
          if (string.IsNullOrEmpty(ReportItem.DataSetName))
            this.SetShadowProperty("DataSetName", (object) listMemberName);
          designer.SetShadowProperty("Value", (object) fieldValue);
          designer.SetShadowProperty("DataElementName", (object) memberUid);
          SchemaField field = aDataNavigator.Nodes[0].GetObject() as SchemaField;
          // Numeric and date fields dropped into a text item are right-aligned, when the style
          // exposes a text-align property.
          if (field != null && textDesigner != null && ReportDesignHelpers.IsNumericOrDateField(field) && textDesigner.StyleDesigner.TextAlignProperty != null)
            textDesigner.StyleDesigner.TextAlignProperty.SetValue((object) textDesigner.StyleDesigner, (object) ExpressionInfo.FromString("Right"));
          if (designer is ImageDesigner)
          {
            // An image bound to a field is read from the database when the schema field is unknown
            // or has an array type, and from the field otherwise; the MIME type is set to
            // image/bmp in both cases.
            ImageSource source = field == null || field.DataType.IsArray ? ImageSource.Database : ImageSource.Field;
            designer.SetShadowProperty("Source", (object) source);
            designer.SetShadowProperty("MIMEType", (object) ExpressionInfo.FromString("image/bmp"));
          }
          // A header cell whose group has no expressions, or only one empty expression, gets a
          // generated group name and the field as its sole group expression. The default groups
          // made by InitializeComponentDefaults have one empty expression, so the first field
          // dropped on such a header becomes the grouping.
          if (aCell.Member != null && aCell.Member.Group != null)
          {
            GroupDesigner group = aCell.Member.Group;
            DesignExpressionCollection groupExpressions = group.GroupExpressions;
            if (groupExpressions == null || groupExpressions.Count == 0 || groupExpressions.Count == 1 && ReportDesignHelpers.IsEmptyExpression(groupExpressions[0].Component))
            {
              group.NameProperty.SetValue((object) group.Component, (object) ViewModel.GenerateGroupName(aCell.Area == Areas.ColumnHierarchy, memberUid));
              groupExpressions?.Clear();
              groupExpressions?.Add(new ExpressionDesigner(group.Component.GroupExpressions, fieldValue, 1));
            }
          }
        }
        return true;
      }
    }

    /// <summary>
    /// Exposes the stored ComponentUpdate field unchanged.
    /// </summary>
    ComponentUpdate IComponentUpdateProvider.ComponentUpdate => this._componentUpdate;

    /// <summary>
    /// Fixed size stored on the tablix model; the setter restricts the value first and writes width
    /// and height in one ComponentUpdate, or directly during undo so no new update is opened.
    /// </summary>
    internal DesignSize FixedSize
    {
      get
      {
        return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight);
      }
      set
      {
        value = RestrictFixedSize(value);
        if (!UndoService.UndoInProgress)
        {
          using (new ComponentUpdate(Component))
          {
            ReportItem.FixedWidth = value.Width;
            ReportItem.FixedHeight = value.Height;
          }
        }
        else
        {
          ReportItem.FixedWidth = value.Width;
          ReportItem.FixedHeight = value.Height;
        }
      }
    }

    /// <summary>
    /// Only a disposing call cleans up: while the tablix is still sited its cell items and row and
    /// column descriptors are destroyed, then the view model is disposed and cleared. The items go
    /// first because destroying descriptors reads them from ViewModel. base.Dispose runs in finally
    /// even if cleanup throws, though the disposed flag is then left unset.
    /// </summary>
    protected override void Dispose(bool aDisposing)
    {
      if (this._isDisposed)
        return;
      try
      {
        if (aDisposing)
        {
          if (ReportItem.Site != null)
            DisposeItems();
          if (ViewModel != null)
          {
            ViewModel.Dispose();
            ViewModel = (TxViewModel) null;
          }
        }
        this._isDisposed = true;
      }
      finally
      {
        base.Dispose(aDisposing);
      }
    }

    /// <summary>
    /// Destroys the report item of every non-empty cell, passing the fixed page designer found from
    /// this control, then destroys the row and column descriptors; it does nothing when the tablix
    /// is unsited.
    /// </summary>
    private void DisposeItems()
    {
      if (ReportItem == null || ReportItem.Site == null)
        return;
      IEnumerable<CellContents> cells = TablixExtensions.GetCells(ReportItem);
      FixedPageDesigner fplDesigner = ReportDesignHelpers.GetFplDesigner((Control) this);
      foreach (CellContents cellContents in cells.Where<CellContents>((Func<CellContents, bool>) (contents => contents != null && contents.ReportItem != null)))
        ReportDesignHelpers.DestroyRecursively(Host, cellContents.ReportItem, fplDesigner, true);
      DisposeRowsAndColumns();
    }

    /// <summary>
    /// Row and column descriptors come from the view model, so this must run before ViewModel is
    /// disposed and set to null.
    /// </summary>
    private void DisposeRowsAndColumns()
    {
      foreach (TablixRowDescriptor rowDescriptor in (IEnumerable<TablixRowDescriptor>) ViewModel.RowDescriptors)
        Host.DestroyComponent((IComponent) rowDescriptor);
      foreach (TablixColumnDescriptor columnDescriptor in (IEnumerable<TablixColumnDescriptor>) ViewModel.ColumnDescriptors)
        Host.DestroyComponent((IComponent) columnDescriptor);
    }

    /// <summary>
    /// Action list and command handler for a tablix. The constructor captures the designer, its
    /// view model and its tablix once, and throws when the designer's item is not a tablix; since
    /// ViewModel is only assigned in Initialize, the captured view model stays current.
    /// </summary>
    internal sealed class TablixActionList : TextFormattingDesigner
    {
      private readonly GrapeCity.ActiveReports.PageReportModel.Tablix tablix;
      private readonly TablixDesigner designer;
      private readonly TxViewModel viewModel;
      private DataObjectNavigatorService2 dataObjectService;

      public TablixActionList(TablixDesigner aDesigner)
        : base(aDesigner.Component)
      {
        designer = aDesigner;
        viewModel = designer.ViewModel;
        tablix = designer.ReportItem;
        if (tablix == null)
          throw new ArgumentException("tablixDesigner");
      }

      /// <summary>
      /// Items are ordered as the Appearance and Data headers, then one property item per shadow
      /// property that IsDesignerProperty accepts for Tablix, then the designer's general actions,
      /// then inferred command items. A descriptor declared on TablixDesigner is bound to the
      /// designer, any other to the tablix.
      /// </summary>
      public override DesignerActionItemCollection GetSortedActionItems()
      {
        DesignerActionItemCollection aItems = new DesignerActionItemCollection();
        aItems.Add(new DesignerActionHeaderItem("Appearance"));
        aItems.Add(new DesignerActionHeaderItem("Data"));
        foreach (PropertyDescriptor propertyDescriptor in designer.ShadowProperties.PropertyDescriptors)
        {
          if (ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof (GrapeCity.ActiveReports.PageReportModel.Tablix)))
          {
            IComponent component = propertyDescriptor.ComponentType == typeof (TablixDesigner) ? (IComponent) designer : (IComponent) designer.ReportItem;
            aItems.Add(new DesignerActionPropertyItem(propertyDescriptor, component));
          }
        }
        foreach (DesignerActionItem designerActionItem in designer.GetGeneralActionList(this))
          aItems.Add(designerActionItem);
        InferCommandItems(this, aItems);
        return aItems;
      }

      /// <summary>
      /// Cached after the first successful lookup; a null result is not cached, so the service is
      /// looked up again on the next access.
      /// </summary>
      private DataObjectNavigatorService2 DataObjectService => this.dataObjectService ?? (this.dataObjectService = this.GetService(typeof (DataObjectNavigatorService2)) as DataObjectNavigatorService2);


      /// <summary>
      /// Every command handler ignores selectedObjects, sets newObjects to null and returns NoError
      /// whether or not an operation ran. Merge and split are not pre-checked here; their
      /// availability comes from the status method.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4097, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnMergeCells(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.Merge(viewModel.CreateContext()), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4098, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnSplitCells(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.Split(viewModel.CreateContext()), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Tries the crosswise insert and then the adjacent one. Both use the same context object
      /// built before the first operation, and the second check runs after the first operation has
      /// executed, so both columns can be added.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4113, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsInsertInsideGroupLeft(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideCrosswiseBefore), false);
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideAdjacentBefore), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Mirror of the left variant, using the After insert operations.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4114, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsInsertInsideGroupRight(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseAfter))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideCrosswiseAfter), false);
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentAfter))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideAdjacentAfter), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Outside-group insert: crosswise before, then adjacent before, each checked and run in turn
      /// on one context.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4115, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsInsertOutsideGroupLeft(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideCrosswiseBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.OutsideCrosswiseBefore), false);
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.OutsideAdjacentBefore), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Only the outside adjacent After insert is tried here, matching the status check for this
      /// command.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4116, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsInsertOutsideGroupRight(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentAfter))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.OutsideAdjacentAfter), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Plain insert before or after the selection; nothing runs when CanAddColumn refuses.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4117, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsInsertLeft(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.Before))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.Before), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4118, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsInsertRight(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddColumn(context, TablixAddOperation.After))
          viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.After), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Row inserts mirror the column inserts: crosswise first, then adjacent, sharing one
      /// context.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4099, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsInsertInsideGroupAbove(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideCrosswiseBefore), false);
        if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideAdjacentBefore), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4100, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsInsertInsideGroupBelow(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseAfter))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideCrosswiseAfter), false);
        if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentAfter))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideAdjacentAfter), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Outside-group row insert above; both variants may run, as for columns.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4101, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsInsertOutsideGroupAbove(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddRow(context, TablixAddOperation.OutsideCrosswiseBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.OutsideCrosswiseBefore), false);
        if (TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentBefore))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.OutsideAdjacentBefore), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// As with columns, only the outside adjacent After insert is tried below the group.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4102, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsInsertOutsideGroupBelow(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentAfter))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.OutsideAdjacentAfter), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4103, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsInsertAbove(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddRow(context, TablixAddOperation.Before))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.Before), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4104, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsInsertBelow(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanAddRow(context, TablixAddOperation.After))
          viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.After), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Deletes the selected columns when CanRemoveColumns allows; otherwise the command does
      /// nothing.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4119, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsDelete(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanRemoveColumns(context))
          viewModel.PerformTablixOperation(() => TablixOperations.RemoveColumns(context), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4105, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsDelete(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanRemoveRows(context))
          viewModel.PerformTablixOperation(() => TablixOperations.RemoveRows(context), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Evenly spaces the selected rows or, in the next handler, columns, only when the matching
      /// Can check passes.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4112, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowsDistributeEvenly(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanDistributeRows(context))
          viewModel.PerformTablixOperation(() => TablixOperations.DistributeRowsEvenly(context), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4120, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColsDistributeEvenly(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        TablixOperationContext context = viewModel.CreateContext();
        if (TablixOperations.CanDistributeColumns(context))
          viewModel.PerformTablixOperation(() => TablixOperations.DistributeColumnsEvenly(context), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Group commands build their context inside the lambda, so it reflects the state when
      /// PerformTablixOperation runs the operation.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4133, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColGroupAddParent(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.ParentGroup), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4134, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColGroupAddChild(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.ChildGroup), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4135, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColGroupAddLeft(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4136, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColGroupAddRight(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4121, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowGroupAddParent(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.ParentGroup), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4128, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowGroupAddChild(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.ChildGroup), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4129, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowGroupAddLeft(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4130, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowGroupAddRight(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4137, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColGroupEdit(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        MessageBox.Show("Show a SmartPanel here...", "Edit Group", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Removes the active column group, or below the active row group; the operation decides what
      /// to remove from the context.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4144, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnColGroupDelete(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.RemoveColumnGroup(viewModel.CreateContext()), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4131, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowGroupEdit(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        MessageBox.Show("Show a SmartPanel here...", "Edit Group", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4132, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnRowGroupDelete(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.RemoveRowGroup(viewModel.CreateContext()), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// All four total commands call AddTotal with only Before or After, leaving the choice of
      /// axis to AddTotal and the context.
      /// </summary>
      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4147, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnTotalAddColumnBefore(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.Before), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4148, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnTotalAddColumnAfter(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.After), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4145, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnTotalAddRowBefore(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.Before), false);
        return CommandStatus.NoError;
      }

      [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4146, "UpdateSelectedItemCommandStatus")]
      public CommandStatus OnTotalAddRowAfter(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.After), false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Computes a command's state in two passes over the same context. The first decides whether
      /// the command applies to the selection; it is shown only if it applies and cells, members,
      /// columns or rows are selected. The second decides whether it is allowed, and it is enabled
      /// only when both hold. The case numbers match the UICommand attribute numbers of the
      /// handlers above; an unknown id gives an invisible, disabled command.
      /// </summary>
      private CommandState UpdateSelectedItemCommandStatus(int id)
      {
        bool applies = false;
        bool allowed = false;
        TablixOperationContext context = viewModel.CreateContext();
        switch (id)
        {
          // Merge applies to two or more selected cells, split to at least one.
          case 4097:
            applies = context.SelectedCells.Count > 1;
            break;
          case 4098:
            applies = context.SelectedCells.Count > 0;
            break;
          // The four group-relative row inserts are offered only when a plain row insert After is
          // not possible, and the plain inserts only when it is, so one of the two sets shows at a
          // time.
          case 4099:
          case 4100:
          case 4101:
          case 4102:
            applies = !TablixOperations.CanAddRow(context, TablixAddOperation.After);
            break;
          case 4103:
          case 4104:
            applies = TablixOperations.CanAddRow(context, TablixAddOperation.After);
            break;
          case 4105:
            applies = true;
            break;
          case 4112:
          case 4120:
            applies = true;
            break;
          // Group-relative column inserts show when either inside-before variant is possible, and
          // plain column inserts when an After insert is; unlike rows, both sets can show
          // together.
          case 4113:
          case 4114:
          case 4115:
          case 4116:
            applies = TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseBefore) || TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentBefore);
            break;
          case 4117:
          case 4118:
            applies = TablixOperations.CanAddColumn(context, TablixAddOperation.After);
            break;
          case 4119:
            applies = true;
            break;
          case 4121:
          case 4128:
          case 4129:
          case 4130:
          case 4132:
          case 4133:
          case 4134:
          case 4135:
          case 4136:
          case 4144:
            applies = true;
            break;
          // These two edit commands never apply, so they are always hidden and disabled.
          case 4131:
          case 4137:
            applies = false;
            break;
          case 4145:
          case 4146:
          case 4147:
          case 4148:
            applies = true;
            break;
        }
        // The non-short-circuit & gives the same result as && for these booleans.
        bool visible = applies & (viewModel.SelectedCells.Cells.Count > 0 || viewModel.SelectedMembers.Count > 0 || viewModel.SelectedColumns.Count > 0 || viewModel.SelectedRows.Count > 0);
        switch (id)
        {
          case 4097:
            allowed = TablixOperations.CanMerge(context);
            break;
          case 4098:
            allowed = TablixOperations.CanSplit(context);
            break;
          // Each group-relative insert is allowed when either its adjacent or its crosswise form
          // is possible, except the outside After variants, which test only the adjacent form.
          case 4099:
            allowed = TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentBefore) || TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseBefore);
            break;
          case 4100:
            allowed = TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentAfter) || TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseAfter);
            break;
          case 4101:
            allowed = TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentBefore) || TablixOperations.CanAddRow(context, TablixAddOperation.OutsideCrosswiseBefore);
            break;
          case 4102:
            allowed = TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentAfter);
            break;
          case 4103:
            allowed = TablixOperations.CanAddRow(context, TablixAddOperation.Before);
            break;
          case 4104:
            allowed = TablixOperations.CanAddRow(context, TablixAddOperation.After);
            break;
          case 4105:
            allowed = TablixOperations.CanRemoveRows(context);
            break;
          case 4112:
            allowed = TablixOperations.CanDistributeRows(context);
            break;
          case 4113:
            allowed = TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseBefore) || TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentBefore);
            break;
          case 4114:
            allowed = TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseAfter) || TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentAfter);
            break;
          case 4115:
            allowed = TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideCrosswiseBefore) || TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentBefore);
            break;
          case 4116:
            allowed = TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentAfter);
            break;
          case 4117:
            allowed = TablixOperations.CanAddColumn(context, TablixAddOperation.Before);
            break;
          case 4118:
            allowed = TablixOperations.CanAddColumn(context, TablixAddOperation.After);
            break;
          case 4119:
            allowed = TablixOperations.CanRemoveColumns(context);
            break;
          case 4120:
            allowed = TablixOperations.CanDistributeColumns(context);
            break;
          case 4121:
            allowed = TablixOperations.CanAddRowGroup(context, TablixAddOperation.ParentGroup);
            break;
          case 4128:
            allowed = TablixOperations.CanAddRowGroup(context, TablixAddOperation.ChildGroup);
            break;
          case 4129:
            allowed = TablixOperations.CanAddRowGroup(context, TablixAddOperation.AdjacentGroupBefore);
            break;
          case 4130:
            allowed = TablixOperations.CanAddRowGroup(context, TablixAddOperation.AdjacentGroupAfter);
            break;
          // Editing a group is allowed whenever the context has an active group, although the
          // applies pass keeps these commands hidden.
          case 4131:
            allowed = context.ActiveRowGroup != null;
            break;
          case 4132:
            allowed = TablixOperations.CanRemoveRowGroup(context);
            break;
          case 4133:
            allowed = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.ParentGroup);
            break;
          case 4134:
            allowed = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.ChildGroup);
            break;
          case 4135:
            allowed = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.AdjacentGroupBefore);
            break;
          case 4136:
            allowed = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.AdjacentGroupAfter);
            break;
          case 4137:
            allowed = context.ActiveColumnGroup != null;
            break;
          case 4144:
            allowed = TablixOperations.CanRemoveColumnGroup(context);
            break;
          // All four total commands share one check, CanAddTotal, independent of before or after.
          case 4145:
          case 4146:
          case 4147:
          case 4148:
            allowed = TablixOperations.CanAddTotal(context);
            break;
        }
        return new CommandState(visible, allowed & visible, false);
      }

      /// <summary>
      /// Copies the selected report items to the clipboard without removing them.
      /// </summary>
      [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
      private CommandStatus OnCopy(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        SerializeSelected(false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Cuts inside one ComponentUpdate: each selected item is serialized and its cell given a
      /// fresh default text box. The grid is rebuilt only when something was serialized.
      /// </summary>
      [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
      private CommandStatus OnCut(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        if (designer.SelectionService.GetSelectedComponents() == null || designer.SelectionService.GetSelectedComponents().Count == 0)
          return CommandStatus.NoError;
        bool flag;
        using (new ComponentUpdate(designer.Component))
          flag = SerializeSelected(true);
        if (flag)
          designer.ViewModel.Update(false);
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Copy and cut are enabled when something is selected and the tablix itself is not the
      /// primary selection; they are always visible.
      /// </summary>
      private CommandState UpdateCopyCutStatus(int id)
      {
        bool aIsEnabled = false;
        if (designer.SelectionService.PrimarySelection != tablix && designer.SelectionService.GetSelectedComponents() is ICollection selectedComponents && selectedComponents.Count > 0)
          aIsEnabled = true;
        return new CommandState(true, aIsEnabled, false);
      }

      /// <summary>
      /// Pastes into the cell of the first selected report item. A failed paste rolls the update
      /// back; a successful one rebuilds the grid and selects the pasted item in place of the
      /// previous selection.
      /// </summary>
      [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
      private CommandStatus OnPaste(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        if (designer.SelectionService.GetSelectedComponents() == null || designer.SelectionService.GetSelectedComponents().Count == 0)
          return CommandStatus.NoError;
        GrapeCity.ActiveReports.PageReportModel.ReportItem cell;
        using (ComponentUpdate componentUpdate = new ComponentUpdate(designer.Component))
        {
          cell = DeserializeClipboardToCell(designer.SelectionService.GetSelectedComponents().OfType<GrapeCity.ActiveReports.PageReportModel.ReportItem>().FirstOrDefault<GrapeCity.ActiveReports.PageReportModel.ReportItem>());
          if (cell == null)
            componentUpdate.Rollback();
        }
        if (cell != null)
        {
          designer.ViewModel.Update(false);
          designer.SelectionService.SetSelectedComponents((ICollection) new GrapeCity.ActiveReports.PageReportModel.ReportItem[1]
          {
            cell
          }, SelectionTypes.Replace);
        }
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Paste is enabled only when the tablix is not the primary selection, the clipboard holds
      /// report item data, and that data is a collection of exactly one serialized item.
      /// </summary>
      private CommandState UpdatePasteStatus(int id)
      {
        bool aIsEnabled = false;
        if (designer.SelectionService.PrimarySelection != tablix && designer.SelectionService.GetSelectedComponents() != null && (this.DataObjectService != null && this.DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem)) && Clipboard.GetDataObject().GetData(typeof (SerializedReportItemCollection)) is SerializedReportItemCollection reportItemCollection && reportItemCollection.Count == 1)
          aIsEnabled = true;
        return new CommandState(true, aIsEnabled, false);
      }

      /// <summary>
      /// Clears cells inside one ComponentUpdate. Selected grid cells each get a new default text
      /// box; when no grid cells are selected, selected report items are matched to the cells
      /// holding them, unmatched ones skipped, and those cells cleared the same way. The grid is
      /// rebuilt before the update closes.
      /// </summary>
      [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
      public CommandStatus OnDelete(ICollection selectedObjects, out ICollection newObjects)
      {
        newObjects = null;
        using (new ComponentUpdate(designer.Component))
        {
          TablixOperationContext context = viewModel.CreateContext();
          foreach (TxCell aCell in context.SelectedCells)
            designer.AssignReportItemToCell(designer.DefaultReportItem(), aCell);
          if (designer.GetService(typeof (ISelectionService)) is ISelectionService service && context.SelectedCells.Count == 0)
          {
            foreach (TxCell cell in (IEnumerable<TxCell>) ((IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem>) service.GetSelectedComponents().OfType<GrapeCity.ActiveReports.PageReportModel.ReportItem>()).Select<GrapeCity.ActiveReports.PageReportModel.ReportItem, TxCell>((Func<GrapeCity.ActiveReports.PageReportModel.ReportItem, TxCell>) (selected =>
            {
              GrapeCity.ActiveReports.PageReportModel.ReportItem component = selected;
              return designer.ViewModel.Cells.FirstOrDefault<TxCell>((Func<TxCell, bool>) (candidate =>
              {
                if (candidate.ReportItem != component)
                  return false;
                return true;
              }));
            })).Where<TxCell>((Func<TxCell, bool>) (found => found != null)))
              designer.AssignReportItemToCell(designer.DefaultReportItem(), cell);
          }
          designer.ViewModel.Update(false);
        }
        return CommandStatus.NoError;
      }

      /// <summary>
      /// Delete is enabled unless the tablix itself is the primary selection, and is always
      /// visible.
      /// </summary>
      private CommandState UpdateDeleteStatus(int id)
      {
        bool aIsEnabled = designer.SelectionService.PrimarySelection != tablix;
        return new CommandState(true, aIsEnabled, false);
      }

      /// <summary>
      /// Serializes every selected report item, marking the one that is the primary selection;
      /// other selected components are ignored. With aRemove set, each item's cell receives a new
      /// default text box. The clipboard is written only if at least one item was serialized, and
      /// with copy set to false the data is not kept after the application exits.
      /// </summary>
      private bool SerializeSelected(bool aRemove)
      {
        if (designer.SelectionService.GetSelectedComponents() == null || designer.SelectionService.GetSelectedComponents().Count == 0)
          return false;
        SerializedReportItemCollection serializedItems = new SerializedReportItemCollection();
        foreach (GrapeCity.ActiveReports.PageReportModel.ReportItem component in designer.SelectionService.GetSelectedComponents().OfType<GrapeCity.ActiveReports.PageReportModel.ReportItem>())
        {
          SerializedReportItem serializedReportItem = new SerializedReportItem(component, (IComponentSerializationProvider) null);
          serializedItems.Add(serializedReportItem);
          if (component == designer.SelectionService.PrimarySelection)
            serializedItems.PrimarySelection = serializedReportItem;
          if (aRemove)
            designer.AssignReportItemToCell(designer.DefaultReportItem(), component);
        }
        if (serializedItems.Count == 0)
          return false;
        Clipboard.SetDataObject((object) serializedItems, false);
        return true;
      }

      /// <summary>
      /// Pastes only when the target item sits in a cell and the clipboard holds a serialized
      /// report item collection of exactly one item. Failed preconditions return null silently.
      /// </summary>
      private GrapeCity.ActiveReports.PageReportModel.ReportItem DeserializeClipboardToCell(GrapeCity.ActiveReports.PageReportModel.ReportItem aReportItemInCell)
      {
        GrapeCity.ActiveReports.PageReportModel.ReportItem old = aReportItemInCell;
        if (old == null)
          return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
        if (this.DataObjectService == null || !this.DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
          return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
        DataObjectNavigator dataObjectNavigator = this.DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
        if (dataObjectNavigator == null || dataObjectNavigator.ObjectType != typeof (SerializedReportItemCollection))
          return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
        SerializedReportItemCollection itemCollection = dataObjectNavigator.SerializedData as SerializedReportItemCollection;
        if (itemCollection == null || itemCollection.Count != 1)
          return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
        TxCell txCell = ((IEnumerable<TxCell>) designer.ViewModel.Cells).FirstOrDefault<TxCell>((Func<TxCell, bool>) (cell =>
        {
          if (cell.ReportItem != old)
            return false;
          return true;
        }));
        if (txCell == null)
          return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
        // Deserialized without siting because AssignReportItemToCell sites the item itself. An
        // item refused by the type rule, a content placeholder, or one the cell rejects triggers
        // the rollback message and a null result.
        GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = itemCollection[0].DeserializeWithoutSiting(designer.Host);
        if (TablixDesigner.CanAccept(reportItem.GetType()) && !ReportDesignHelpers.IsContentPlaceHolder(reportItem) && designer.AssignReportItemToCell(reportItem, txCell))
          return reportItem;
        ((IUIService) designer.GetDesignerHost().GetService(typeof (IUIService))).ShowMessage(CommonResources.TablixOperationRollbackMessage, CommonResources.TablixOperationCaption, MessageBoxButtons.OK);
        return (GrapeCity.ActiveReports.PageReportModel.ReportItem) null;
      }
    }
  }
}
