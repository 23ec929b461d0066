/*
 * Draws a rubber-band rectangle on the design surface view and selects the controls it crosses.
 * OnMouseDown records the start point in designer coordinates and a drag-delay box around the
 * press. The first move with the left button held captures the group, and the band appears only
 * once the pointer leaves that box. OnMouseUp selects the controls crossing the band in each
 * section it overlaps. With no drag, it selects the first section hit, or else the view. Cleanup
 * then hides the band and releases capture; Escape runs only Cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
  /// <summary>
  /// Behavior that provides the ability to select a group of controls by dragging a rectangle around
  /// them with the mouse.
  /// </summary>
  internal sealed class DragSelectBehavior : BehaviorBase
  {
    private readonly DesignSurfaceView _designSurfaceView;

    private Point _ptStart;

    private Point _ptEnd;
    /// <summary>
    /// Empty means no press is pending; it is compared against raw event locations, not designer
    /// coordinates.
    /// </summary>
    private Rectangle _dragDelayStartBox;

    private bool _captured;

    /// <summary>
    /// Becomes true once the pointer leaves the delay box and stays true until Cleanup.
    /// </summary>
    private bool _dragging;
    /// <summary>
    /// Created lazily on first draw and reused across drags.
    /// </summary>
    private IDecorationLayer _layer;

    public DragSelectBehavior(DesignSurfaceView surface, BehaviorsGroup group)
      : base(group)
    {
      _designSurfaceView = surface;
    }

    public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
    {
      if (e.Handled)
      {
        return;
      }

      // Perform select on left click
      if (e.Button == MouseButtons.Left)
      {
        _designSurfaceView.Capture = false;
        _ptStart = _ptEnd = _designSurfaceView.ScreenToDesigner(e.Location);
        _dragDelayStartBox = BehaviorsImpl.GetDragDelayRect(e.Location);
        _dragging = false;
        e.Handled = true;
      }
    }

    public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
    {
      if (e.Handled)
      {
        return;
      }

      if (_captured)
      {
        // Moves inside the delay box return early and leave the event unhandled.
        if (!CheckStartDragging(e.Location))
        {
          return;
        }

        // Show rubberband
        DrawRubberBand(_ptStart, _ptEnd);
        // The pointer is clamped to the client rectangle before conversion, keeping the band
        // inside the view.
        _ptEnd = _designSurfaceView.ScreenToDesigner(FitPointIntoBox(e.Location, _designSurfaceView.ClientRectangle));
        DrawRubberBand(_ptStart, _ptEnd);
      }
      else
      {
        // Capture starts only with the left button held after a recorded press.
        if ((e.Button & MouseButtons.Left) == MouseButtons.Left && _dragDelayStartBox != Rectangle.Empty)
        {
          Group.Capture(this, true);
          _captured = true;
        }

        _designSurfaceView.Cursor = Cursors.Default;
      }

      e.Handled = true;
    }

    public override void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
    {
      if (_captured == false)
      {
        return;
      }

      PerformSelect();
      Cleanup();
      e.Handled = true;
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
      if (_captured == false)
      {
        return;
      }

      if (e.KeyCode == Keys.Escape)
      {
        Cleanup();
      }

      e.Handled = true;
    }

    private void Cleanup()
    {
      if (_dragging)
      {
        HideRubberBand();
      }

      // Capture may already be gone, so release is conditional.
      if (Group.IsCaptured(this))
      {
        Group.Release(this);
      }

      _ptEnd = _ptStart = Point.Empty;
      _dragDelayStartBox = Rectangle.Empty;
      _dragging = _captured = false;
    }

    private static Point FitPointIntoBox(Point location, Rectangle box)
    {
      // Clamps each axis: a box from 0 to 500 turns X 620 into 500 and X -30 into 0.
      location.X = Math.Min(Math.Max(box.Left, location.X), box.Right);
      location.Y = Math.Min(Math.Max(box.Top, location.Y), box.Bottom);
      return location;
    }

    private bool CheckStartDragging(Point ptLocation)
    {
      if (!_dragging)
      {
        _dragging = _dragDelayStartBox != Rectangle.Empty && !_dragDelayStartBox.Contains(ptLocation);
        if (_dragging)
        {
          // Draw initial rectangle
          DrawRubberBand(_ptStart, _ptEnd = ptLocation);
        }
      }

      return _dragging;
    }

    private void PerformSelect()
    {
      List<IControlItem> controls = new List<IControlItem>();
      ISectionItem section = null;

      // Built in designer coordinates, like the item bounds it is tested against.
      var boundingRectangle = BehaviorsImpl.GetBoundingRectangle(_ptStart, _ptEnd);

      foreach (IDesignSurfaceItem item in _designSurfaceView.Items)
      {
        if (item.Bounds.IntersectsWith(boundingRectangle))
        {
          if (!(item is SectionSurface sectionSurface))
          {
            continue;
          }

          // The first intersecting section is kept as the fallback selection.
          section = section ?? sectionSurface;
          // Without a drag only the section lookup matters, so no controls are collected.
          if (!_dragging)
          {
            continue;
          }

          Rectangle intersected =
            Rectangle.Intersect(boundingRectangle, item.Bounds); // from designer's coordinate system
          // Only the part of the band inside this section is converted to its local coordinates.
          Rectangle localRectangle = sectionSurface.DesignerToLocal(intersected); // to local
          controls.AddRange(sectionSurface.GetControlItemsCrossing(localRectangle));
        }
      }

      if (controls.Count > 0)
      {
        // Shift or Ctrl switches from replacing the selection to Click selection.
        SelectionTypes selectionType =
          (Control.ModifierKeys & (Keys.Shift | Keys.Control)) == Keys.None
            ? SelectionTypes.Replace
            : SelectionTypes.Click;

        _designSurfaceView.SelectionService.SetSelected(controls, selectionType);
      }
      else
      {
        // If no section was hit, the view itself is selected.
        _designSurfaceView.SelectionService.SetSelected(new[] {(IReportItem) section ?? _designSurfaceView},
          SelectionTypes.Replace);
      }
    }

    private void DrawRubberBand(Point start, Point end)
    {
      Rectangle newDashLine = BehaviorsImpl.GetBoundingRectangle(start, end);
      if (_layer == null)
      {
        _layer = _designSurfaceView.CreateDecorationLayer();
      }

      // Clears the layer before adding, so each call leaves exactly one rectangle.
      HideRubberBand();
      _layer.Add(new DashedRectangle(newDashLine));
    }

    private void HideRubberBand()
    {
      if (_layer != null)
      {
        _layer.Clear();
      }
    }
  }
}
