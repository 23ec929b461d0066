/*
 * Lets the user draw a new report control on a section: press the left button while a toolbox item
 * is selected, drag out the size, and release. OnMouseDown takes the item from the designer's
 * toolbox service, or else from the EUD service's ToolBoxItem. It builds a hidden placeholder
 * control whose view paints the preview, starts a constrained move on the container surface, and
 * captures the group. OnMouseMove passes the end point through those constraints and repaints.
 * OnMouseUp creates the control through the section surface, then Cleanup ends the move and
 * releases capture; Escape runs only Cleanup.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Defaults = GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer.Defaults;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
  /// <summary>
  /// Behavior that allows to drag a control from Toolbox (or use old EUD: <see cref="IARDesignerService.ToolBoxItem"/>)
  /// to drop them into the design surface
  /// </summary>
  internal sealed class DragCreateBehavior : SectionBehaviorBase
  {
    // ReSharper disable once IdentifierTypo
    private static readonly Point PtEmpty = new Point(-1, -1);

    /// <summary>
    /// Drag anchor in local coordinates of the active section; for cross-section controls it is
    /// rebased from the pressed section.
    /// </summary>
    private Point _ptStart;

    /// <summary>
    /// Set only by OnMouseMove, so it is still PtEmpty after a press and release with no move, and
    /// CreateControl then creates nothing.
    /// </summary>
    private Point _ptEnd;

    /// <summary>
    /// True from a successful OnMouseDown until Cleanup; the other mouse and key handlers test it
    /// first.
    /// </summary>
    private bool _captured;

    /// <summary>
    /// Cached lazily by the hover branch of OnMouseMove to decide the cursor.
    /// </summary>
    private IToolboxService _toolboxService;

    private ToolboxItem _selectedToolboxItem;

    /// <summary>
    /// Raw EUD item, either a control name string or an object whose type is used; converted by
    /// GetToolItem.
    /// </summary>
    private object _oldSelectedToolboxItem;

    private IDecorationLayer _decorationLayer;
    /// <summary>
    /// Lines are created from two points and never get a default size.
    /// </summary>
    private bool _isLine;

    /// <summary>
    /// Cross-section controls are drawn on the complementary section rather than the pressed one.
    /// </summary>
    private bool _isCSC;
    /// <summary>
    /// View of the hidden placeholder control, used only to produce preview decorations.
    /// </summary>
    private IControlItemView _fakeControlView;
    /// <summary>
    /// Container surface running the constrained move; null after Cleanup.
    /// </summary>
    private IDesignSurface _constraints;
    private SectionSurface _activeSurface;

    public DragCreateBehavior(SectionSurface sectionSurface)
      : base(sectionSurface)
    {
      _ptStart = _ptEnd = PtEmpty;
    }

    public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
    {
      if (e.Handled)
      {
        return;
      }

      // don't need right button
      if (e.Button != MouseButtons.Left)
      {
        return;
      }

      IARDesignerService eud = HostControl.EUDService;
      // A toolbox service that is the EUD wrapper is skipped, so the EUD branch reads ToolBoxItem
      // directly.
      if (DesignerHost.GetService(typeof(IToolboxService)) is IToolboxService tbox && !(tbox is EudToolboxService))
      {
        _selectedToolboxItem = tbox.GetSelectedToolboxItem();
      }
      else if (eud != null)
      {
        _oldSelectedToolboxItem = eud.ToolBoxItem;
      }

      // With nothing selected in either source, the press stays unhandled for other behaviors.
      if (_selectedToolboxItem == null && _oldSelectedToolboxItem == null)
      {
        return;
      }

      // For non-standard items, this code can't get their types
      // To create self Items they may use VS.NET Toolbox service to allow
      // user add own items
      // We need to create them manually to fix the type of created control
      Type tboxType =
        BehaviorsImpl.GetToolboxItemType(_selectedToolboxItem ?? GetToolItem(_oldSelectedToolboxItem), DesignerHost);
      if (tboxType == null)
      {
        return;
      }

      // Prepare to creating control
      // Check if accept control
      var sectionSurface = (SectionSurface) SurfaceItem;
      // A rejected type marks the event handled so nothing else reacts, but no drag starts.
      if (!BehaviorsImpl.AcceptItem(sectionSurface, tboxType))
      {
        e.Handled = true;
        return;
      }

      // Select log section before 
      var iss = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;
      iss?.SetSelectedComponents(new object[] {SurfaceItem.Section}, SelectionTypes.Replace);

      _ptStart = e.Location;
      _isLine = false;
      _isCSC = false;
      ARControl ctrl;
      if (tboxType.IsSubclassOf(typeof(ARControl)))
      {
        ctrl = (ARControl) Activator.CreateInstance(tboxType);
      }
      else
      {
        // Custom arcontrol with applied attribute is using textbox as a base class
        // Create textbox instance to operate with it
        ctrl = (ARControl) Activator.CreateInstance(typeof(SectionReportModel.TextBox));
      }

      _isLine = ctrl is Line || ctrl is CrossSectionLine;
      _activeSurface = sectionSurface;
      // Rebases the start into the complementary section: pressed top 200, complementary top 50
      // gives Y -= (50 - 200), so local Y 10 becomes 160.
      if (ctrl is CrossSectionControl)
      {
        _activeSurface = sectionSurface.GetComplementarySection();
        _ptStart.Y -= _activeSurface.Bounds.Top - sectionSurface.Bounds.Top;
        _isCSC = true;
      }

      _constraints = HostControl.ContainerSurface;
      IControlItem dummyItem = _activeSurface.GetControlItem(ctrl);
      _fakeControlView = _activeSurface.GetControlView(dummyItem);
      // The placeholder is hidden with empty bounds; it only seeds the constrained move and the
      // preview.
      ctrl.Visible = false;
      ctrl.Bounds = Rectangle.Empty;
      // Lines are sized by dragging their end point, other controls by their right and bottom
      // edges.
      _constraints.BeginMove(new[] {_activeSurface.GetControlView(dummyItem)},
        _isLine ? HitTestPoints.HitPointEnd : HitTestPoints.HitRight | HitTestPoints.HitBottom);

      // Capture routes later mouse and key events here until Cleanup releases it.
      Group.Capture(this, true);
      _captured = true;

      e.Handled = true;

      // PaintDecorations and Cleanup both rely on this layer existing.
      _decorationLayer = HostControl.CreateDecorationLayer();
    }

    public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
    {
      DesignSurfaceView designSurfaceView = HostControl;
      if (_captured)
      {
        _ptEnd = e.Location;
        var section = (SectionSurface) SurfaceItem;
        // Paint by the container surface
        _ptEnd.Y -= _activeSurface.Bounds.Top - section.Bounds.Top;
        if (_fakeControlView is PageBreakView)
        {
          // Keeps the start on the pointer's row, so a page break preview stays horizontal.
          _ptStart.Y = _ptEnd.Y;
        }

        SizeF translatedSize = new SizeF(SurfaceItem.LocalToReport(_ptEnd));
        // Holding Alt lets the drag ignore designer constraints.
        MoveControlsOptions opts = (Control.ModifierKeys & Keys.Alt) == Keys.Alt
          ? MoveControlsOptions.IgnoreDesignerConstraints
          : MoveControlsOptions.None;
        SizeF resultSize = _constraints.MoveControls(translatedSize, opts);
        // When the constraints adjust the size, the adjusted value is converted back to local
        // coordinates.
        if (!translatedSize.Equals(resultSize))
        {
          _ptEnd = (Point) SurfaceItem.ReportToLocal(resultSize);
        }
        
        if (_isCSC)
        {
          // For a cross-section control started in a footer, the end Y is clamped to the
          // complementary section. It is pinned to that section's height and pulled up only when
          // the pointer is above its bottom. Example: complementary top 50, height 100, footer top
          // 200, pointer Y 10 gives restDif = 10 + 200 - 50 - 100 = 60, so end Y stays 100.
          if (section.Section is PageFooter || section.Section is ReportFooter || section.Section is GroupFooter)
          {
            _ptEnd.Y = _activeSurface.Bounds.Height;
            int restDif = e.Location.Y + (section.Bounds.Top - _activeSurface.Bounds.Top -
                                          _activeSurface.Bounds.Height);
            if (restDif < 0)
            {
              _ptEnd.Y += restDif;
            }
          }
        }

        // The preview decorations are rebuilt first, then the container surface adds its own
        // constraint decorations.
        PaintDecorations();
        _constraints.PaintDecoration(resultSize, opts);

        designSurfaceView.Cursor = Cursors.Cross;

        e.Handled = true;
      }
      else
      {
        // Hover path: without a drag, the cursor shows whether a click here would create
        // something.
        if (!e.Handled)
        {
          IDesignerHost dh = DesignerHost;

          if (_toolboxService == null)
          {
            _toolboxService = dh.GetService(typeof(IToolboxService)) as IToolboxService;
          }

          // Try to detect if we should change the cursor to show that user can create something here
          bool processMouse = false;
          if (_toolboxService != null)
          {
            processMouse = _toolboxService.GetSelectedToolboxItem(dh) != null;
          }
          else if (designSurfaceView.EUDService != null && designSurfaceView.EUDService.ToolBoxItem != null)
          {
            processMouse = true;
          }

          // Give a change to svc.SetCursor change the cursor 
          if (_toolboxService != null && _toolboxService.SetCursor())
          {
            e.Handled = true;
          }
          else if (processMouse)
          {
            designSurfaceView.Cursor = Cursors.Cross;
            e.Handled = true;
          }
          else
          {
            designSurfaceView.Cursor = Cursors.Default;
          }
        }
      }
    }

    public override void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
    {
      if (_captured == false)
      {
        return;
      }

      // CreateControl must run before Cleanup, because Cleanup resets both points to PtEmpty.
      CreateControl();
      Cleanup();
      e.Handled = true;
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
      if (_captured == false)
      {
        return;
      }

      // While captured, every key is swallowed; Escape cancels without creating.
      if (e.KeyCode == Keys.Escape)
      {
        Cleanup();
      }

      e.Handled = true;
    }

    public override void OnKeyUp(KeyEventArgs e)
    {
      if (_captured == false)
      {
        return;
      }

      e.Handled = true;
    }

    private void PaintDecorations()
    {
      // Clears and rebuilds on each move, with both points converted to report units for the view
      // and the ruler highlight.
      _decorationLayer.Clear();
      PointF locationStart = SurfaceItem.LocalToReport(_ptStart);
      PointF newLocationEnd = SurfaceItem.LocalToReport(_ptEnd);

      if (_fakeControlView != null)
      {
        foreach (DecorationItem decoration in _fakeControlView.GetDecorations(locationStart, newLocationEnd))
        {
          _decorationLayer.Add(decoration);
        }
      }

      RectangleF fixedBoundingRectangle = BehaviorsImpl.GetBoundingRectangle(locationStart, newLocationEnd);
      BehaviorsImpl.ShowRulersHighlight(_activeSurface, fixedBoundingRectangle);
    }

    private void Cleanup()
    {
      HostControl.RemoveDecorationLayer(_decorationLayer);
      _decorationLayer = null;
      BehaviorsImpl.HideRulersHighlight(HostControl);

      // EndMove closes the move that BeginMove opened in OnMouseDown.
      _constraints.EndMove();
      _constraints = null;

      Group.Release(this);
      _captured = false;
      _ptEnd = _ptStart = PtEmpty;
    }

    private void CreateControl()
    {
      // Check bounding rectangle
      if (_ptEnd == PtEmpty)
      {
        return;
      }

      DesignSurfaceView surfaceView = HostControl;
      var sectionSurface = (SectionSurface) SurfaceItem;
      Action<ToolboxItem> action = item =>
      {
        // Converts both points back to pressed-section coordinates, which InvokeToolboxItem on
        // sectionSurface expects. With offset -150, a start of 160 returns to 10.
        int offsetY = _activeSurface.Bounds.Top - sectionSurface.Bounds.Top;
        _ptStart.Y += offsetY;
        _ptEnd.Y += offsetY;
        var boundRect = BehaviorsImpl.GetBoundingRectangle(_ptStart, _ptEnd);

        // Set new default size if rectangle is too small
        RectangleF modelRect = SurfaceItem.LocalToReport(boundRect);
        // If either side is below the minimal size, such as a click with a tiny drag, non-line
        // items take the item's default size. A cross-section control keeps its dragged height and
        // takes only the default width.
        if (modelRect.Width < Defaults.MinimalControlSize.Width ||
            modelRect.Height < Defaults.MinimalControlSize.Height)
        {
          // Do not calculate size for lines
          if (!_isLine)
          {
            // set default size
            modelRect.Size = BehaviorsImpl.GetDefaultControlSize(item);
            Size localSize = SurfaceItem.ReportToLocal(modelRect.Size);

            // Copy to line width if csc
            if (_isCSC)
            {
              boundRect.Width = localSize.Width;
            }
            else
            {
              boundRect.Size = localSize;
            }
          }
        }

        // Create control
        if (_isLine)
        {
          // Add our points
          if (_isCSC && offsetY < 0)
          {
            // For a line started in a footer with the complementary section above (offset below
            // zero), the line is forced vertical. If the end lies at or below that section's
            // bottom, the end collapses onto the start Y. With offset -150 and height 100, any end
            // Y of -50 or more collapses.
            if (Math.Abs(offsetY) - _activeSurface.Bounds.Height + _ptEnd.Y >= 0)
            {
              _ptEnd.Y = _ptStart.Y;
            }
            _ptEnd.X = _ptStart.X;
          }

          // Lines are created from two points, other items from the bounding rectangle.
          sectionSurface.InvokeToolboxItem(item, _ptStart, _ptEnd);
        }
        else
        {
          sectionSurface.InvokeToolboxItem(item, boundRect);
        }
      };

      // The toolbox item takes priority; clearing it makes the next press query the toolbox again.
      if (_selectedToolboxItem != null)
      {
        action(_selectedToolboxItem);
        _selectedToolboxItem = null;
      }
      else if (_oldSelectedToolboxItem != null)
      {
        // old (EUD) way
        action(GetToolItem(_oldSelectedToolboxItem));
        _oldSelectedToolboxItem = null;
        // Resetting the EUD item means each EUD selection creates one control.
        surfaceView.EUDService.ToolBoxItem = null;
      }
      // Finish
      DesignerHost.Activate();
    }

    /// <summary>
    /// String names are lowercased, prefixed with the SectionReportModel namespace and resolved
    /// through SerializationManager; any other object supplies its own runtime type.
    /// </summary>
    internal static ToolboxItem GetToolItem(object o)
    {
      Type itemType;
      if (o is string name)
      {
        // demand namespace - we are create types of ActiveReports controls
        // developer must use namespace-full names
        itemType =
          SerializationManager.GetTypeFromString("GrapeCity.ActiveReports.SectionReportModel." +
                                                 name.ToLower(CultureInfo.InvariantCulture));
      }
      else
      {
        // User supplied a type. Go ahead and use it directly.
        itemType = o.GetType();
      }

      return new ToolboxItem(itemType);
    }
  }
}
