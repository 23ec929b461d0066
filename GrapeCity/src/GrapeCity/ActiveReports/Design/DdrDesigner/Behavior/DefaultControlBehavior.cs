using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Design = GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
  // The report server checks are Win.Internal's ReportServerExtensions.
  using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
  // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
  using GrapeCity.ActiveReports.Core.Rendering.Tools;
  public class DefaultControlBehavior : TransparentBehavior
  {
    /// <summary>
    /// Backing field for TrackingInfo; it stays null until first read and is replaced by a fresh
    /// empty instance whenever a gesture ends.
    /// </summary>
    private DefaultControlBehavior.MouseTrackingInfo _trackInfo;
    /// <summary>
    /// Snapshot of the last drag event that OnDragOver accepted; the default struct value has
    /// Dragging false and means no drag is in progress.
    /// </summary>
    private DefaultControlBehavior.DragDropInfo dragDropInfo;
    private SnapController _snapLineSurface;
    /// <summary>
    /// Edges hit by the latest mouse down, reused by AddDimensionHelper during a resize so the
    /// guides follow the edge being dragged.
    /// </summary>
    private HitTestPoints _hitTestPoints;
    /// <summary>
    /// True only while OnDragDrop applies a drop, so DrawDraggedGlyphs draws no preview during that
    /// time.
    /// </summary>
    protected bool ProcessingMove { get; set; }

    public override Cursor Cursor => Cursors.Default;

    /// <summary>
    /// The base behavior gets the event first, and the method stops if the base handles it.
    /// Otherwise it focuses the designer, makes sure the guides exist, records the hit test for
    /// later resizes, and returns true whenever the glyph has a designer, so the event counts as
    /// handled.
    /// </summary>
    public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
    {
      if (base.OnMouseDown(glyph, button, mouseLoc))
        return true;
      if (glyph == null || glyph.ComponentDesigner == null)
        return false;
      // Focus is requested only when the helper reports that the designer does not already contain
      // it.
      if (!ReportDesignHelpers.ContainsFocus(glyph.ComponentDesigner))
        glyph.ComponentDesigner.Focus();
      this.EnsureDimensionLinesController(glyph);
      this._hitTestPoints = glyph.GetHitTestPoints(mouseLoc);
      // Guides are shown at mouse down only for a left click that landed on a hit point of a
      // report item with a component designer.
      if (button == MouseButtons.Left && this._hitTestPoints != HitTestPoints.HitNull)
      {
        if (glyph.Component is PageReportModel.ReportItem component && glyph.ComponentDesigner is Designers.ReportComponentDesigner componentDesigner)
          DimensionLinesController.AddDimensionHelper(component, ReportDesignHelpers.GetOuterClientRectangle(componentDesigner), Point.Empty, this._hitTestPoints, true);
      }
      return true;
    }

    /// <summary>
    /// Creates the guides once, bound to the site of the first glyph that reaches here; later
    /// glyphs reuse the same instance.
    /// </summary>
    protected void EnsureDimensionLinesController(Glyph glyph)
    {
      if (this.DimensionLinesController != null)
        return;
      this.DimensionLinesController = new DimensionGuides(glyph.Component.Site);
    }

    /// <summary>
    /// Ends a resize gesture. A left-button release commits the previewed bounds to the component,
    /// while any other button discards the preview. Tracking is always reset afterwards, so the
    /// next mouse move is not treated as a resize.
    /// </summary>
    public override bool OnMouseUp(Glyph glyph, MouseButtons button)
    {
      if (this.TrackingInfo.TrackSize)
      {
        if (this.SurfaceConstraints != null)
        {
          this.SurfaceConstraints.EndMove();
          this.SurfaceConstraints = (SnapSurface) null;
        }
        // Shadows are cleared with force, whatever the selection, before the bounds are committed
        // or reverted.
        DefaultControlBehavior.ClearDraggedGlyphs(glyph);
        if (button == MouseButtons.Left)
        {
          this.ResizeComponent(glyph);
        }
        else
        {
          DefaultControlBehavior.RevertComponentDesigner(glyph);
        }
      }
      this.TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
      return base.OnMouseUp(glyph, button);
    }

    /// <summary>
    /// The context-menu key opens the item's context menu at the glyph's top-left corner converted
    /// to screen coordinates. For a glyph whose designer is not a ReportItemDesigner, that key is
    /// neither shown nor passed to the base behavior.
    /// </summary>
    public override void OnKeyDown(Glyph glyph, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Apps)
      {
        if (!(glyph.ComponentDesigner is Designers.ReportItemDesigner componentDesigner))
          return;
        componentDesigner.BehaviorService.CoreUIService.ShowContextMenu(glyph.Component, glyph.UIContext, componentDesigner.BehaviorService.AdornerWindowControl.PointToScreen(glyph.Bounds.Location));
        e.Handled = true;
      }
      else
        base.OnKeyDown(glyph, e);
    }

    /// <summary>
    /// Starts a gesture; the capabilities carried in e decide whether later moves resize
    /// (TrackSize) or move (TrackMove).
    /// </summary>
    internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs e) => this.TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo(g, e);

    /// <summary>
    /// Resizing is recomputed only while size tracking is active and the pointer has moved since
    /// the last event. LastLocation is updated after the resize, so repeated events at the same
    /// point do no work. The return value reports whether the bounds changed.
    /// </summary>
    public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLoc)
    {
      if (this.TrackingInfo.TrackSize && this.TrackingInfo.LastLocation != mouseLoc)
      {
        // Without force, ruler shadows are cleared only when the component is the primary
        // selection or no selection tracking service exists.
        DefaultControlBehavior.ClearShadows(glyph.Component, false);
        bool flag = this.ResizeComponentDesigner(glyph, mouseLoc);
        this.TrackingInfo.LastLocation = mouseLoc;
        glyph.DrawShadow(glyph.Bounds);
        return flag;
      }
      return base.OnMouseMove(glyph, button, mouseLoc);
    }

    /// <summary>
    /// When capture is lost during a resize, the designer is resynchronized from the component, so
    /// the uncommitted preview bounds are dropped.
    /// </summary>
    public override void OnLoseCapture(Glyph g, EventArgs e)
    {
      if (this.TrackingInfo.TrackSize)
        DefaultControlBehavior.RevertComponentDesigner(g);
      this.TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
      base.OnLoseCapture(g, e);
    }

    /// <summary>
    /// Records the entry point as the start of a move gesture with CanMove capability. A temporary
    /// snapshot is built only to detect a drop of outside data that the container accepts, and in
    /// that case the logical selection is cleared.
    /// </summary>
    public override void OnDragEnter(Glyph g, DragEventArgs e)
    {
      this.TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo(new Point(e.X, e.Y));
      DefaultControlBehavior.DragDropInfo dragDropInfo = new DefaultControlBehavior.DragDropInfo(this, g, e, false);
      if (dragDropInfo.IsNonSurfaceDragDrop)
        dragDropInfo.NotificationService.SetLogicalSelection((object) null);
      // The stored snapshot is reset, so Dragging stays false until OnDragOver accepts an event.
      this.dragDropInfo = new DefaultControlBehavior.DragDropInfo();
      base.OnDragEnter(g, e);
    }

    /// <summary>
    /// Drags are refused unless move tracking began in OnDragEnter. For glyph drags, acceptance is
    /// already folded into the snapshot's Effects, which ValidateDragEffects sets to None when the
    /// container refuses. Data objects are checked against the container at the pointer location.
    /// Only an accepted snapshot is stored, so OnDragDrop and OnGiveFeedback see the last valid
    /// state.
    /// </summary>
    public override void OnDragOver(Glyph glyph, DragEventArgs e)
    {
      if (e == null)
        return;
      if (!this.TrackingInfo.TrackMove || glyph == null || e.Data == null)
      {
        e.Effect = DragDropEffects.None;
      }
      else
      {
        DefaultControlBehavior.DragDropInfo argument = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
        if (argument.Glyphs == null && !argument.CanContainerAccept(true))
        {
          e.Effect = DragDropEffects.None;
        }
        else
        {
          this.dragDropInfo = argument;
          e.Effect = this.dragDropInfo.Effects;
          this.DrawDraggedGlyphs(glyph, new Point(e.X, e.Y));
        }
      }
    }

    /// <summary>
    /// Leaving the surface during a tracked move clears the previews and resets both tracking and
    /// the drag snapshot.
    /// </summary>
    public override void OnDragLeave(Glyph glyph, EventArgs e)
    {
      if (!this.TrackingInfo.TrackMove)
      {
        base.OnDragLeave(glyph, e);
      }
      else
      {
        DefaultControlBehavior.ClearDraggedGlyphs(glyph);
        this.TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
        this.dragDropInfo = new DefaultControlBehavior.DragDropInfo();
        base.OnDragLeave(glyph, e);
      }
    }

    /// <summary>
    /// A drop is applied only after an accepted OnDragOver, during move tracking, with non-null
    /// data, and when the source allows Copy or Move; otherwise the base handles it.
    /// </summary>
    public override void OnDragDrop(Glyph glyph, DragEventArgs e)
    {
      if (!this.dragDropInfo.Dragging || !this.TrackingInfo.TrackMove || glyph == null || (e == null || e.Data == null) || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == DragDropEffects.None)
      {
        base.OnDragDrop(glyph, e);
      }
      else
      {
        DefaultControlBehavior.ClearDraggedGlyphs(glyph);
        try
        {
          this.ProcessingMove = true;
          // The snapshot is rebuilt from the drop event, so the position, key state and effect at
          // the moment of release are what MoveSelectedComponents uses.
          this.dragDropInfo = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
          this.MoveSelectedComponents();
        }
        catch (Exception ex)
        {
        }
        finally
        {
          // ProcessingMove is cleared in finally so previews resume even if the move throws.
          this.ProcessingMove = false;
        }
        this.TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
        this.dragDropInfo = new DefaultControlBehavior.DragDropInfo();
        base.OnDragDrop(glyph, e);
      }
    }

    /// <summary>
    /// Sets the drag cursor on the adorner window for item designers, or on the designer control
    /// otherwise. Within the same container a Move keeps the default cursor and any other effect
    /// shows the copy cursor. Across containers the cursor shows either move or copy.
    /// </summary>
    public override void OnGiveFeedback(Glyph glyph, GiveFeedbackEventArgs e)
    {
      if (glyph == null)
        return;
      Control control = glyph.ComponentDesigner;
      if (glyph.ComponentDesigner is Designers.ReportItemDesigner reportItemDesigner)
        control = reportItemDesigner.BehaviorService.AdornerWindowControl;
      if (control == null)
        return;
      if (!this.dragDropInfo.Dragging || e == null || e.UseDefaultCursors)
        control.Cursor = Cursors.Default;
      else if (this.dragDropInfo.IsInSameContainer)
      {
        control.Cursor = this.dragDropInfo.MoveOrCopy ? Cursors.Default : DefaultControlBehavior.CopyEffectCursor;
      }
      else
      {
        control.Cursor = this.dragDropInfo.MoveOrCopy ? DefaultControlBehavior.MoveEffectCursor : DefaultControlBehavior.CopyEffectCursor;
      }
    }

    /// <summary>
    /// Binds a field picked from outside the surface to this item. The IDataObject is turned into a
    /// DataObjectNavigator through the site's navigator service and applied with AdjustDataBinding.
    /// The base handles it when the designer is not a ReportItemDesigner or the service is missing.
    /// </summary>
    public override bool OnFieldSelected(Glyph glyph, IDataObject data)
    {
      if (!(glyph.ComponentDesigner is Designers.ReportItemDesigner reportItemDesigner))
        return base.OnFieldSelected(glyph, data);
      if (glyph.Component == null || glyph.Component.Site == null || !(glyph.Component.Site.GetService(typeof (DataObjectNavigatorService2)) is DataObjectNavigatorService2 service))
        return base.OnFieldSelected(glyph, data);
      DataObjectNavigator dataObjectNavigator = service.GetDataObjectNavigator(data);
      return ReportDesignHelpers.AdjustDataBinding(reportItemDesigner, dataObjectNavigator);
    }

    /// <summary>
    /// Takes the base capabilities and replaces them with None when the DisableSizeMoveCapabilities
    /// hook returns true for a component designer.
    /// </summary>
    internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph a, Point b, Cursor c)
    {
      SizeMoveCapabilities moveCapabilities = base.GetSizeMoveCapabilities(a, b, c);
      if (a == null)
        return moveCapabilities;
      if (a.ComponentDesigner is Designers.ReportComponentDesigner componentDesigner && this.DisableSizeMoveCapabilities(a, componentDesigner))
        moveCapabilities = SizeMoveCapabilities.None;
      return moveCapabilities;
    }

    /// <summary>
    /// Hook for derived behaviors; returning true makes the item neither sizable nor movable. The
    /// default keeps the base capabilities.
    /// </summary>
    protected virtual bool DisableSizeMoveCapabilities(
      Glyph glyph,
      Designers.ReportComponentDesigner designer)
    {
      return false;
    }

    /// <summary>
    /// Never returns null: an empty instance with no capabilities is created on first access.
    /// </summary>
    protected internal DefaultControlBehavior.MouseTrackingInfo TrackingInfo
    {
      get
      {
        if (this._trackInfo == null)
          this._trackInfo = new DefaultControlBehavior.MouseTrackingInfo();
        return this._trackInfo;
      }
      set => this._trackInfo = value;
    }

    /// <summary>
    /// DragDropInfo is a struct, so the getter returns a copy; changing that copy has no effect,
    /// and the setter replaces the whole snapshot.
    /// </summary>
    protected DefaultControlBehavior.DragDropInfo DragDrop
    {
      get => this.dragDropInfo;
      set => this.dragDropInfo = value;
    }

    /// <summary>
    /// Previews a resize on the designer only; the component itself is updated later by
    /// ResizeComponent. New display bounds come from GetNewBounds and are clamped to the minimal
    /// size. A composite parent is notified with undo recording off, then the bounds are applied,
    /// any fixed-size glyph is moved, and the old and new areas are invalidated. Returns true when
    /// the bounds differ from the starting border-adjusted rectangle.
    /// </summary>
    protected virtual bool ResizeComponentDesigner(Glyph glyph, Point location)
    {
      if (!this.TrackingInfo.TrackSize || glyph == null || (glyph.ComponentDesigner == null || glyph.Component == null) || glyph.Component.Site == null)
        return false;
      // Decorations from the previous frame are removed before the new bounds are drawn.
      DefaultControlBehavior.ClearDecorationLayer(glyph.Component);
      if (!(glyph.ComponentDesigner is Designers.ReportComponentDesigner componentDesigner))
        return false;
      // The designer bounds are widened by half of each border width (integer division). For
      // example, bounds (10,10,100,50) with 4-pixel borders on every side become (8,8,104,54).
      Rectangle componentClientRectangle = glyph.ComponentDesigner.Bounds;
      int halfLeftBorder = componentDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Left) / 2;
      int halfTopBorder = componentDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Top) / 2;
      int halfRightBorder = componentDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Right) / 2;
      int halfBottomBorder = componentDesigner.BorderStyles.GetWidth(Designers.ReportComponentDesigner.Border.Bottom) / 2;
      componentClientRectangle.X -= halfLeftBorder;
      componentClientRectangle.Width += halfLeftBorder + halfRightBorder;
      componentClientRectangle.Y -= halfTopBorder;
      componentClientRectangle.Height += halfTopBorder + halfBottomBorder;
      // Only the size of this union is used later, to find the far corner of the old area to
      // invalidate.
      Rectangle glyphArea = Rectangle.Union(componentClientRectangle, glyph.Bounds);
      Size size = glyphArea.Size;
      ConversionService conversionService = ReportDesignHelpers.GetService<ConversionService>(glyph.Component.Site, "Unable to retrieve ConversionService");
      DesignSurfaceConstraintsService constraintsService = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(glyph.Component.Site, "Unable to retrieve SizeMoveLayer");
      // The delta is the constraints service's ConstrainedDelta converted to display units, not
      // the raw pointer offset.
      Rectangle newBounds = this.TrackingInfo.GetNewBounds(glyph, conversionService.ToDisplaySize(constraintsService.ConstrainedDelta));
      DesignSize minimalSize = componentDesigner.MinimalSize;
      Size minimalDisplaySize = conversionService.ToDisplaySize(minimalSize.Width, minimalSize.Height);
      // A second clamp to the minimal size, applied after GetNewBounds, so no path yields a
      // smaller item.
      if (newBounds.Width < minimalDisplaySize.Width)
        newBounds.Width = minimalDisplaySize.Width;
      if (newBounds.Height < minimalDisplaySize.Height)
        newBounds.Height = minimalDisplaySize.Height;
      // Nothing is applied or invalidated when the new bounds equal the border-adjusted starting
      // rectangle; only the guides are refreshed.
      if (newBounds != componentClientRectangle)
      {
        ReportItem reportItem = glyph.Component as ReportItem;
        if (reportItem != null && reportItem.Site != null)
        {
          if (!(reportItem.Site.GetService(typeof (IDesignerHost)) is IDesignerHost host))
            return false;
          // The parent's designer is looked up through the host first, with the designer control's
          // parent as a fallback.
          IReportItemCompositeDesigner compositeDesigner = host.GetDesigner((IComponent) reportItem.Parent) as IReportItemCompositeDesigner ?? glyph.ComponentDesigner.Parent as IReportItemCompositeDesigner;
          if (compositeDesigner != null)
          {
            UndoService undoService = host.GetService(typeof (UndoService)) as UndoService;
            // Undo is switched off around the live notification and restored to its earlier state
            // in finally, even if the notification throws.
            bool enabled = false;
            if (undoService != null)
            {
              enabled = undoService.Enabled;
              undoService.Enabled = false;
            }
            try
            {
              // The location keeps the unit of the item's Left and the size keeps the unit of its
              // Width, with both conversions using grid spacing.
              Length.Unit originalUnit = reportItem.Left.OriginalUnit;
              Size originalSize = newBounds.Size;
              DesignPoint point = componentDesigner.ConversionService.DisplayPointToDesignPointWithGridSpacing(newBounds.Location, originalUnit);
              originalUnit = reportItem.Width.OriginalUnit;
              DesignSize designSize = componentDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(originalSize, originalUnit);
              compositeDesigner.NotifyChildBoundsUpdate(reportItem, point, designSize);
            }
            finally
            {
              if (undoService != null)
                undoService.Enabled = enabled;
            }
          }
        }
        // Left and top are read before Bounds is assigned, so the fixed-size glyph's shift is
        // measured against the position before this move.
        Length componentLeft = componentDesigner.ComponentLeft;
        Length componentTop = componentDesigner.ComponentTop;
        componentDesigner.Bounds = newBounds;
        // x and y give how far the left and top edges moved relative to the designer's starting
        // Bounds. For example, Bounds.X 10 with a half border of 2 gives a rectangle left of 8, so
        // a new left of 15 yields x = 15 − 8 − 2 = 5. A nonzero x or y means the fixed-size glyph
        // must follow.
        int x = newBounds.Left - componentClientRectangle.Left - halfLeftBorder;
        int y = newBounds.Top - componentClientRectangle.Top - halfTopBorder;
        Designers.IFixedSizeDesigner fixedSizeDesigner = componentDesigner as Designers.IFixedSizeDesigner;
        FixedSizeGlyph fixedSizeGlyph = fixedSizeDesigner != null ? fixedSizeDesigner.FixedSizeGlyph : null;
        if (fixedSizeGlyph != null && (y != 0 || x != 0))
        {
          DesignPoint currentLocation = fixedSizeDesigner.CurrentLocation;
          fixedSizeGlyph.MainGlyphResizing(currentLocation.Left - componentLeft, currentLocation.Top - componentTop);
        }
        // For the body glyph, the union of the old and new areas is mapped into the adorner window
        // and grown by twice the selection frame plus the fixed-size frame, so no frame pixels
        // remain on screen.
        if (glyph is ControlBodyGlyph)
        {
          BehaviorService behaviorService = ReportDesignHelpers.GetService<BehaviorService>(glyph.Component.Site, "Unable to get behaviour service");
          // point1 is the old far corner using the union size; point2 is the new far corner using
          // the glyph size.
          Point point1 = componentClientRectangle.Location + size;
          Size glyphSize = glyph.Bounds.Size;
          Point point2 = newBounds.Location + glyphSize;
          int unionLeft = Math.Min(componentClientRectangle.Left, newBounds.Left);
          int unionTop = Math.Min(componentClientRectangle.Top, newBounds.Top);
          int unionRight = Math.Max(point1.X, point2.X);
          int unionBottom = Math.Max(point1.Y, point2.Y);
          Rectangle rect = Rectangle.FromLTRB(unionLeft, unionTop, unionRight, unionBottom);
          rect.Location = behaviorService.MapAdornerWindowPoint(glyph.ComponentDesigner.Parent.Handle, rect.Location);
          rect.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
          rect.Size += FixedSizeGlyph.FixedSizeFrameSize;
          behaviorService.Invalidate(rect);
        }
      }
      this.AddDimensionHelper(glyph);
      return componentClientRectangle != newBounds;
    }

    protected Size GetSnapToLinesAdjustment(Glyph glyph, Size delta) => Size.Empty;

    protected virtual System.Drawing.PointF GetMovedCorner(RectangleF bounds) => bounds.Location;

    protected virtual bool AllowNegativeResize => false;

    /// <summary>
    /// Maps capabilities to the grip being dragged. Sizing along an axis that can also move means
    /// the leading edge (left or top) is dragged; otherwise the trailing edge (right or bottom) is
    /// dragged. For example, CanSizeHorizontally, CanMoveHorizontally and CanSizeVertically give
    /// HitLeft and HitBottom, and no sizing gives HitNull.
    /// </summary>
    internal static HitTestPoints GetHitTestPointsForResize(SizeMoveCapabilities a)
    {
      HitTestPoints hitTestPoints = HitTestPoints.HitNull;
      if ((a & SizeMoveCapabilities.CanSizeHorizontally) == SizeMoveCapabilities.CanSizeHorizontally)
        hitTestPoints |= (a & SizeMoveCapabilities.CanMoveHorizontally) == SizeMoveCapabilities.CanMoveHorizontally ? HitTestPoints.HitLeft : HitTestPoints.HitRight;
      if ((a & SizeMoveCapabilities.CanSizeVertically) == SizeMoveCapabilities.CanSizeVertically)
        hitTestPoints |= (a & SizeMoveCapabilities.CanMoveVertically) == SizeMoveCapabilities.CanMoveVertically ? HitTestPoints.HitTop : HitTestPoints.HitBottom;
      return hitTestPoints;
    }

    /// <summary>
    /// Drops preview bounds by resynchronizing the designer, and each child designer when it is a
    /// container, from the component values, then resets any fixed-size glyph. Disposed designers
    /// are skipped.
    /// </summary>
    protected static void RevertComponentDesigner(Glyph glyph)
    {
      if (glyph == null || !(glyph.ComponentDesigner is Designers.ReportComponentDesigner componentDesigner) || componentDesigner.IsDisposed)
        return;
      componentDesigner.SynchronizeWithComponent();
      if (componentDesigner is Designers.IReportItemContainerDesigner itemContainerDesigner && itemContainerDesigner.Designers != null)
      {
        for (int index = 0; index < itemContainerDesigner.Designers.Count; ++index)
          itemContainerDesigner.Designers[index].SynchronizeWithComponent();
      }
      if (!(componentDesigner is Designers.IFixedSizeDesigner designer) || !(designer.FixedSizeGlyph is FixedSizeGlyph fixedSizeGlyph))
        return;
      fixedSizeGlyph.MainGlyphReset();
    }

    /// <summary>
    /// Forwards to the tracker, which raises change notifications for ancestors whose size changed
    /// during the resize.
    /// </summary>
    protected virtual void UpdateParentDesigners()
    {
      if (this.TrackingInfo == null)
        return;
      this.TrackingInfo.UpdateParentContainerSize();
    }

    /// <summary>
    /// Commits a resize inside one designer transaction that always ends in finally. The fixed-size
    /// glyph is prepared first using the left and top from before the commit. Next, ancestor size
    /// changes are reported and child designers are written to their components. Finally this
    /// designer is written and the glyph is moved by the committed left and top change.
    /// </summary>
    protected virtual void ResizeComponent(Glyph glyph)
    {
      if (glyph == null || !(glyph.ComponentDesigner is Designers.ReportComponentDesigner reportComponentDesigner) || (glyph.Component == null || glyph.Component.Site == null))
        return;
      Length componentLeft = reportComponentDesigner.ComponentLeft;
      Length componentTop = reportComponentDesigner.ComponentTop;
      reportComponentDesigner.StartTransaction();
      try
      {
        Designers.IFixedSizeDesigner designer = reportComponentDesigner as Designers.IFixedSizeDesigner;
        FixedSizeGlyph fixedSizeGlyph = designer != null ? designer.FixedSizeGlyph : null;
        if (fixedSizeGlyph != null)
        {
          DesignPoint currentLocation = designer.CurrentLocation;
          fixedSizeGlyph.MainGlyphUpdateBeforeResize(currentLocation.Left - componentLeft, currentLocation.Top - componentTop);
        }
        this.UpdateParentDesigners();
        if (reportComponentDesigner is Designers.IReportItemContainerDesigner itemContainerDesigner && itemContainerDesigner.Designers != null)
        {
          for (int index = 0; index < itemContainerDesigner.Designers.Count; ++index)
          {
            // Location validation is suppressed only for each child's own sync and is turned back
            // on right after.
            itemContainerDesigner.Designers[index].SuppressComponentLocationValidation = true;
            itemContainerDesigner.Designers[index].SynchronizeWithDesigner(false);
            itemContainerDesigner.Designers[index].SuppressComponentLocationValidation = false;
          }
        }
        if (reportComponentDesigner is Designers.ReportItemDesigner reportItemDesigner)
        {
          DesignSurfaceConstraintsService constraintsService = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(glyph.Component.Site, "Unable to retrieve IDesignSurfaceConstraintsService");
          // The flag passed is true only when the constraints service is not snapping to a line.
          reportItemDesigner.SynchronizeWithDesigner(!constraintsService.IsSnappingToLine);
        }
        else
          reportComponentDesigner.SynchronizeWithDesigner();
        if (fixedSizeGlyph != null)
          fixedSizeGlyph.MainGlyphUpdate(reportComponentDesigner.ComponentLeft - componentLeft, reportComponentDesigner.ComponentTop - componentTop);
      }
      finally
      {
        reportComponentDesigner.EndTransaction();
      }
    }

    /// <summary>
    /// Applies a drop in one of two branches. A data object without glyphs creates items from a
    /// library entry, the toolbox or a data field. Dragged glyphs are moved in place within the
    /// same container, or transferred to another container. Nothing happens unless a drag is
    /// active, the effect is not None and a behavior service was found.
    /// </summary>
    protected void MoveSelectedComponents()
    {
      if (!this.dragDropInfo.Dragging || this.dragDropInfo.Effects == DragDropEffects.None || this.dragDropInfo.BehaviorService == null)
        return;
      IReportItemCompositeDesigner itemCompositeDesigner = this.dragDropInfo.ContainerGlyph.ComponentDesigner as IReportItemCompositeDesigner;
      Designers.ReportComponentDesigner componentDesigner = this.dragDropInfo.ContainerGlyph.ComponentDesigner as Designers.ReportComponentDesigner;
      if (this.dragDropInfo.DataObjectNavigator != null && this.dragDropInfo.Glyphs == null && (this.dragDropInfo.ContainerGlyph != null && this.dragDropInfo.ContainerGlyph.ComponentDesigner != null))
      {
        // Only report data, report items and library items are handled; any other category is
        // ignored.
        if (this.dragDropInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData && this.dragDropInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportItem && this.dragDropInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportsLibraryReportItem)
          return;
        // Library items are deserialized, with each one passed to
        // ReportItemRenamer.RenameRecursively with the report and host container. The item is
        // placed at the constrained delta and its dependencies are added to the report. For a
        // remote entry, the server address is set only when the report is not already a server
        // report.
        if (this.dragDropInfo.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
        {
          if (itemCompositeDesigner == null || componentDesigner == null)
            return;
          ReportItemEntry serializedData = this.dragDropInfo.DataObjectNavigator.SerializedData as ReportItemEntry;
          if (serializedData == null)
            return;
          SerializedReportItem data = serializedData.Data;
          // The transaction is committed only when every step succeeded; an early return or an
          // exception inside the try ends it with commit false.
          bool commit = false;
          componentDesigner.StartTransaction();
          try
          {
            ISite site = this.dragDropInfo.ContainerGlyph.Component.Site;
            if (!(site.GetService<IDesignerHost>() is IDesignerHost designer1))
              return;
            PageReport pageReport = designer1.RootComponent as PageReport;
            if (pageReport == null)
              return;
            IContainer hostContainer = designer1.Container;
            ReportItem reportItem = data.Deserialize(designer1, (Action<ReportItem>) (a => ReportItemRenamer.RenameRecursively(a, pageReport, hostContainer)));
            ConversionService conversionService = ReportDesignHelpers.GetService<ConversionService>(site, "ConversionService");
            DesignSurfaceConstraintsService constraintsService = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(site, "IDesignSurfaceConstraintsService");
            Size size = conversionService.ToDisplaySize(constraintsService.ConstrainedDelta);
            Point point = new Point(size.Width, size.Height);
            DesignPoint location = conversionService.ToDesignPoint(point, conversionService.DefaultLengthUnit);
            itemCompositeDesigner.Add(reportItem, location);
            DependencyRenamingExtensions.AddDependencies(pageReport, serializedData, reportItem);
            if (serializedData.IsRemote && !ReportServerHelper.IsServerReport(pageReport.Report))
              ReportServerHelper.SetReportServerUriWithNotify(pageReport.Report, serializedData.ServerUri);
            commit = true;
          }
          finally
          {
            componentDesigner.EndTransaction(commit);
          }
        }
        // Toolbox items are placed at the constrained delta. When snapping to a line, that point
        // is used as converted; otherwise each coordinate is also adjusted to the snap-to-grid
        // length. An empty DesignSize is passed.
        if (this.dragDropInfo.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
        {
          if (itemCompositeDesigner == null || componentDesigner == null)
            return;
          ISite site = this.dragDropInfo.ContainerGlyph.Component.Site;
          ConversionService service = ReportDesignHelpers.GetService<ConversionService>(site, "ConversionService");
          DesignSurfaceConstraintsService service1 = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(site, "IDesignSurfaceConstraintsService");
          Size displaySize = service.ToDisplaySize(service1.ConstrainedDelta);
          Point point = new Point(displaySize.Width, displaySize.Height);
          DesignPoint location;
          if (service1.IsSnappingToLine)
          {
            location = service.ToDesignPoint(point, service.DefaultLengthUnit);
          }
          else
          {
            DesignPoint point1 = service.DisplayPointToDesignPointWithGridSpacing(point, service.DefaultLengthUnit);
            location = new DesignPoint(service.AdjustToSnapToGridLength(point1.Left), service.AdjustToSnapToGridLength(point1.Top));
          }
          itemCompositeDesigner.Add(this.dragDropInfo.DataObjectNavigator.ObjectType, location, new DesignSize());
        }
        if (this.dragDropInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
          return;
        // Data fields are not dropped onto a custom report item container.
        if (itemCompositeDesigner != null && itemCompositeDesigner.Component is PageReportModel.CustomReportItem)
          return;
        Designers.ReportItemDesigner serializationObject = (Designers.ReportItemDesigner) null;
        // When the target is not a composite container, the field is bound to the target item
        // itself; otherwise a new item is created at the drop point and bound instead.
        if (itemCompositeDesigner == null || componentDesigner == null)
        {
          serializationObject = this.dragDropInfo.ContainerGlyph.ComponentDesigner as Designers.ReportItemDesigner;
        }
        else
        {
          // An embedded image collection, or data the helper judges suitable for an image, creates
          // an Image; anything else creates a TextBox.
          Type type = this.DragDrop.DataObjectNavigator.GetObject() is EmbeddedImageCollection || ReportDesignHelpers.IsDataSuitableForImage(this.DragDrop.DataObjectNavigator) ? typeof (PageReportModel.Image) : typeof (PageReportModel.TextBox);
          DesignPoint gridPoint = componentDesigner.ConversionService.ToGridPoint(this.dragDropInfo.PointInClient());
          ReportItem reportItem = itemCompositeDesigner.Add(type, gridPoint, new DesignSize());
          if (reportItem != null && reportItem.Site != null && reportItem.Site.GetService(typeof (IDesignerHost)) is IDesignerHost service)
            serializationObject = service.GetDesigner((IComponent) reportItem) as Designers.ReportItemDesigner;
        }
        ReportDesignHelpers.AdjustDataBinding(serializationObject, this.dragDropInfo.DataObjectNavigator);
      }
      else
      {
        // Glyph drags need a first glyph with a site, since services are taken from that site.
        if (this.dragDropInfo.Glyphs == null || this.dragDropInfo.Glyphs.Count == 0 || (this.dragDropInfo.Glyphs[0].Component == null || this.dragDropInfo.Glyphs[0].Component.Site == null))
          return;
        ISite site = this.dragDropInfo.Glyphs[0].Component.Site;
        DesignSurfaceConstraintsService constraintsService = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(site, "Unable to retrieve IDesignSurfaceConstraintsService");
        Size size1 = ReportDesignHelpers.GetService<ConversionService>(site, "Unable to retrieve ConversionService").ToDisplaySize(constraintsService.ConstrainedDelta);
        Size size2 = new Size(this.dragDropInfo.Location.X - this.TrackingInfo.Point.X, this.dragDropInfo.Location.Y - this.TrackingInfo.Point.Y);
        // Per axis, the offset uses whichever of the constrained delta and the raw pointer
        // displacement has the smaller magnitude. For example, constrained (12,−8) and raw
        // (10,−20) give (10,−8).
        Size size3 = new Size(Math.Abs(size1.Width) > Math.Abs(size2.Width) ? size2.Width : size1.Width, Math.Abs(size1.Height) > Math.Abs(size2.Height) ? size2.Height : size1.Height);
        // A Move within the same container shifts each designer in place; the early return inside
        // try still ends the transaction in finally.
        if (this.dragDropInfo.IsInSameContainer && this.dragDropInfo.MoveOrCopy)
        {
          if (itemCompositeDesigner == null || componentDesigner == null)
            return;
          componentDesigner.StartTransaction();
          try
          {
            Point point = new Point(size3.Width, size3.Height);
            foreach (Glyph glyph in this.dragDropInfo.Glyphs)
            {
              if (glyph != null && glyph.ComponentDesigner is Designers.ReportComponentDesigner componentDesigner1)
              {
                // Rectangle is a value type, so offsetting this copy leaves the designer untouched
                // until SetLocation is called.
                Rectangle clientRectangle = componentDesigner1.Bounds;
                Rectangle rectangle1 = ReportDesignHelpers.GetOuterClientRectangle(componentDesigner1);
                rectangle1 = Rectangle.Union(rectangle1, glyph.Bounds);
                // The old area, including the selection and fixed-size frames, is invalidated
                // before the move and the new area after it, so both get repainted.
                rectangle1.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
                rectangle1.Size += FixedSizeGlyph.FixedSizeFrameSize;
                if (this.dragDropInfo.BehaviorService != null)
                  this.dragDropInfo.BehaviorService.Invalidate(rectangle1);
                clientRectangle.Offset(point);
                componentDesigner1.SetLocation(clientRectangle.Location);
                if (componentDesigner1 is Designers.ReportItemDesigner reportItemDesigner)
                {
                  reportItemDesigner.SynchronizeWithDesigner(!constraintsService.IsSnappingToLine);
                }
                else
                  componentDesigner1.SynchronizeWithDesigner();
                rectangle1 = componentDesigner1.ControlGlyph.Bounds;
                rectangle1.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
                rectangle1.Size += FixedSizeGlyph.FixedSizeFrameSize;
                if (this.dragDropInfo.BehaviorService != null)
                  this.dragDropInfo.BehaviorService.Invalidate(rectangle1);
              }
            }
            // After all items have moved, the container checks its children's bounds once.
            itemCompositeDesigner.ValidateBounds();
            return;
          }
          finally
          {
            componentDesigner.EndTransaction();
          }
        }
        if (this.dragDropInfo.ContainerGlyph == null)
          return;
        // Copies, and moves into another container, go through TransferItems, which receives the
        // container glyph's origin minus the offset and whether the effect is Move.
        if (itemCompositeDesigner != null && componentDesigner != null && itemCompositeDesigner.CanAccept((object) this.dragDropInfo.DataObjectNavigator))
        {
          ReportItemCollection componentsArray = new ReportItemCollection();
          foreach (object obj in this.dragDropInfo.Glyphs)
          {
            // Glyphs whose component is not a ReportItem are left out of the transfer.
            if (((Glyph) obj).Component is PageReportModel.ReportItem component1)
              componentsArray.Add(component1);
          }
          Point point = new Point(this.dragDropInfo.ContainerGlyph.Bounds.Left - size3.Width, this.dragDropInfo.ContainerGlyph.Bounds.Top - size3.Height);
          componentDesigner.StartTransaction();
          try
          {
            itemCompositeDesigner.TransferItems(componentsArray, point, this.dragDropInfo.MoveOrCopy);
          }
          finally
          {
            componentDesigner.EndTransaction();
          }
        }
      }
    }

    /// <summary>
    /// Clears ruler shadows with force, whatever the current selection.
    /// </summary>
    protected static void ClearDraggedGlyphs(Glyph glyphContainer) => DefaultControlBehavior.ClearShadows(glyphContainer.Component, true);

    /// <summary>
    /// Does nothing when the component has no site or the site has no DecorationManager.
    /// </summary>
    internal static void ClearDecorationLayer(IComponent a)
    {
      if (!(a.Site?.GetService(typeof (DecorationManager)) is DecorationManager service))
        return;
      service.Clear();
    }

    /// <summary>
    /// Clears the ruler's shadows. Without force, it returns early when a selection tracking
    /// service exists and the component is not its primary selection, so only the primary item's
    /// moves erase shadows. It also does nothing when no Ruler service is found.
    /// </summary>
    protected static void ClearShadows(IComponent component, bool force)
    {
      if (!force)
      {
        if (!(!(component.Site?.GetService(typeof (ICoreSelectionTrackService)) is ICoreSelectionTrackService service) || component == service.PrimarySelection))
          return;
      }
      if (!(component.Site?.GetService(typeof (Designers.ReportDefinitionDesigner.Ruler)) is Designers.ReportDefinitionDesigner.Ruler service1))
        return;
      service1.ClearShadows();
    }

    /// <summary>
    /// Redraws drag previews at each drag-over. The target is resolved to the drag target glyph,
    /// and nothing is drawn when no drag is active or a drop is being applied. Old previews are
    /// cleared first.
    /// </summary>
    protected void DrawDraggedGlyphs(Glyph glyphContainer, Point mouseLocation)
    {
      glyphContainer = ReportDesignHelpers.GetDragTargetGlyph(glyphContainer);
      if (!this.dragDropInfo.Dragging || glyphContainer == null || this.ProcessingMove)
        return;
      this.EnsureDimensionLinesController(glyphContainer);
      ISite site = glyphContainer.Component.Site;
      DecorationManager decorationManager = ReportDesignHelpers.GetService<DecorationManager>(site, "DecorationLayer");
      ConversionService conversionService = ReportDesignHelpers.GetService<ConversionService>(site, "Unable to retrieve ConversionService");
      DesignSurfaceConstraintsService constraintsService = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(site, "Unable to retrieve IDesignSurfaceConstraintsService");
      DefaultControlBehavior.ClearDraggedGlyphs(glyphContainer);
      IReportItemCompositeDesigner itemCompositeDesigner = this.dragDropInfo.ContainerGlyph.ComponentDesigner as IReportItemCompositeDesigner;
      Designers.ReportComponentDesigner componentDesigner = this.dragDropInfo.ContainerGlyph.ComponentDesigner as Designers.ReportComponentDesigner;
      if (this.dragDropInfo.DataObjectNavigator != null && this.dragDropInfo.Glyphs == null && (this.dragDropInfo.ContainerGlyph != null && this.dragDropInfo.ContainerGlyph.ComponentDesigner != null))
      {
        // Among data objects, only toolbox report items get a preview, and only over a composite
        // container.
        if (this.dragDropInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportItem || itemCompositeDesigner == null || componentDesigner == null)
          return;
        DesignSize preferableSize = DefaultControlBehavior.GetPreferableSize(this.dragDropInfo.DataObjectNavigator.ObjectType, componentDesigner);
        Size preferredDisplaySize = componentDesigner.ConversionService.ToDisplaySize(preferableSize.Width, preferableSize.Height);
        Size dragOffset = conversionService.ToDisplaySize(constraintsService.ConstrainedDelta);
        // The preview's origin is the container glyph location plus the constrained delta, and its
        // size is the type's preferable size in display units.
        Rectangle draggedBounds = new Rectangle(glyphContainer.Bounds.Location + dragOffset, preferredDisplaySize);
        ReportDesignHelpers.DrawDraggedDataObject(glyphContainer.Component, draggedBounds, this.dragDropInfo.DataObjectNavigator.ObjectType, componentDesigner.GetDesignerBackColor());
        Length.Unit defaultLengthUnit = conversionService.DefaultLengthUnit;
        DesignSize draggedSize = conversionService.DisplaySizeToDesignSizeWithGridSpacing(draggedBounds.Size, defaultLengthUnit);
        DesignSize containerSize = conversionService.DisplaySizeToDesignSizeWithGridSpacing(glyphContainer.Bounds.Size, defaultLengthUnit);
        conversionService.DisplayPointToDesignPointWithGridSpacing(glyphContainer.Bounds.Location, defaultLengthUnit);
        int offsetX = draggedBounds.Left - glyphContainer.Bounds.Left;
        int offsetY = draggedBounds.Top - glyphContainer.Bounds.Top;
        DesignSize draggedOffset = conversionService.DisplaySizeToDesignSizeWithGridSpacing(new Size(offsetX, offsetY), defaultLengthUnit);
        Color designerBackColor = componentDesigner.GetDesignerBackColor();
        // A Line gets guides from its top-left to its bottom-right corner. Other types get a guide
        // rectangle in inches, relative to a container rectangle placed at (0,0).
        if (this.dragDropInfo.DataObjectNavigator.ObjectType == typeof (Line))
        {
          Point location = draggedBounds.Location;
          Point rightBottomInWindow = new Point(location.X + draggedBounds.Width, location.Y + draggedBounds.Height);
          this.DimensionLinesController.AddDimensionHelperLines(HitTestPoints.HitMove, glyphContainer.Bounds, location, rightBottomInWindow, designerBackColor);
        }
        else
          this.DimensionLinesController.AddDimensionHelper(new RectangleF(draggedOffset.Width.ToInches(), draggedOffset.Height.ToInches(), draggedSize.Width.ToInches(), draggedSize.Height.ToInches()), draggedBounds, new RectangleF(0.0f, 0.0f, containerSize.Width.ToInches(), containerSize.Height.ToInches()), glyphContainer.Bounds, HitTestPoints.HitMove, designerBackColor);
      }
      else
      {
        // Glyph previews are drawn only for a non-empty glyph set moving within the same composite
        // container that accepts them at the pointer location.
        if (this.dragDropInfo.Glyphs == null || this.dragDropInfo.Glyphs.Count == 0 || (!this.dragDropInfo.CanContainerAccept(true) || itemCompositeDesigner == null || componentDesigner == null) || !this.dragDropInfo.IsInSameContainer || this.dragDropInfo.BehaviorService == null)
          return;
        Size size = conversionService.ToDisplaySize(constraintsService.ConstrainedDelta);
        Point point = new Point(size.Width, size.Height);
        foreach (Glyph glyph in this.dragDropInfo.Glyphs)
        {
          Rectangle glyphBounds = glyph.Bounds;
          glyphBounds.Offset(point);
          glyph.DrawDragged(glyphBounds);
        }
        this.DrawDimensionLines(site, point);
      }
    }

    /// <summary>
    /// Adds guides for the primary selected report item, with its glyph bounds shifted by the
    /// offset after that offset is snapped to the grid as a zero-size rectangle.
    /// </summary>
    private void DrawDimensionLines(IServiceProvider a, Point b)
    {
      PageReportModel.ReportItem reportItem = ReportDesignHelpers.GetService<ISelectionService>(a, "ISelectionService").PrimarySelection as PageReportModel.ReportItem;
      if (reportItem == null)
        return;
      Glyph glyph = ReportDesignHelpers.GetGlyph(reportItem);
      if (glyph == null)
        return;
      Rectangle glyphBounds = glyph.Bounds;
      Point point = ReportDesignHelpers.GetService<ConversionService>(a, "ConversionService").SnapToGrid(new Rectangle(b, new Size()), false).Location;
      glyphBounds.Offset(point);
      this.DimensionLinesController.AddDimensionHelper(glyph.Component as PageReportModel.ReportItem, glyphBounds, Point.Empty, HitTestPoints.HitMove);
    }

    /// <summary>
    /// Finds the designer type for objectType. It first reads the designer registry's attributes,
    /// then, when the type is not already a ReportItemDesigner subclass, its TypeDescriptor
    /// DesignerAttribute. The culture service supplies the preferable size. A zero width or height
    /// falls back to the container's size, except for LineDesigner, which keeps zero. For example,
    /// (0, 0.25in) for a text box becomes (container width, 0.25in).
    /// </summary>
    protected static DesignSize GetPreferableSize(
      System.Type objectType,
      Designers.ReportComponentDesigner containerDesigner)
    {
      Attribute[] source;
      if (Designers.ComponentsDesigners.Attributes.TryGetValue(objectType, out source))
      {
        if (source.FirstOrDefault<Attribute>((Func<Attribute, bool>) (a => a is DesignerAttribute)) is DesignerAttribute designerAttribute)
          objectType = System.Type.GetType(designerAttribute.DesignerTypeName);
      }
      if (!objectType.IsSubclassOf(typeof (Designers.ReportItemDesigner)) && TypeDescriptor.GetAttributes(objectType)[typeof (DesignerAttribute)] is DesignerAttribute typeDesignerAttribute)
        objectType = System.Type.GetType(typeDesignerAttribute.DesignerTypeName);
      DesignSize preferableComponentSize = containerDesigner.DesignerCultureService.GetPreferableComponentSize(objectType);
      bool flag = objectType == typeof (Designers.LineDesigner);
      Length width = (double) preferableComponentSize.Width.ToTwips() == 0.0 && !flag ? containerDesigner.ComponentWidth : preferableComponentSize.Width;
      Length height = (double) preferableComponentSize.Height.ToTwips() == 0.0 && !flag ? containerDesigner.ComponentHeight : preferableComponentSize.Height;
      return new DesignSize(width, height);
    }

    /// <summary>
    /// Returns null when the glyph, its component or its site is missing, or when the site has no
    /// DecorationManager.
    /// </summary>
    internal DecorationManager GetDecorationLayer(Glyph a)
    {
      return a == null || a.Component == null || a.Component.Site == null ? (DecorationManager) null : a.Component.Site.GetService(typeof (DecorationManager)) as DecorationManager;
    }

    /// <summary>
    /// Null until EnsureDimensionLinesController first runs, from a mouse down, a resize or a drag
    /// preview.
    /// </summary>
    internal DimensionGuides DimensionLinesController { get; set; }

    private SnapSurface SurfaceConstraints { get; set; }

    /// <summary>
    /// Shows guides for the primary selection, using this glyph's outer rectangle and the edges
    /// recorded at mouse down.
    /// </summary>
    protected void AddDimensionHelper(Glyph glyph)
    {
      this.EnsureDimensionLinesController(glyph);
      if (!(ReportDesignHelpers.GetService<ISelectionService>(glyph.Component.Site, "ISelectionService").PrimarySelection is PageReportModel.ReportItem primarySelection))
        return;
      this.DimensionLinesController.AddDimensionHelper(primarySelection, ReportDesignHelpers.GetOuterClientRectangle(glyph.ComponentDesigner as Designers.ReportComponentDesigner), Point.Empty, this._hitTestPoints);
    }

    /// <summary>
    /// Converts twips measured from the report origin into a display point inside one section. The
    /// section's report offset is subtracted, the result is converted to display units, and the
    /// section glyph's location is added. Without a report definition designer, or when that
    /// control is not a component designer, the twips are converted relative to (0,0). sectionIndex
    /// must be a valid index into the sections panel.
    /// </summary>
    internal static Point ConvertSnapCoordinates(
      PointF snapCoordinates,
      int sectionIndex,
      Glyph glyph,
      ConversionService conversionService)
    {
      Design.DdrDesigner.Designers.ReportDefinitionDesigner definitionDesigner = ReportDesignHelpers.GetReportDefinitionDesigner(glyph.Component);
      Point point = Point.Empty;
      if (definitionDesigner != null)
      {
        if (definitionDesigner.SectionsPanel.Controls[sectionIndex] is Designers.ReportComponentDesigner controlAt)
        {
          snapCoordinates -= controlAt.GetReportOffset();
          point = controlAt.ControlGlyph.Bounds.Location;
        }
      }
      return new Point(conversionService.HorizontalTwipsToDisplayUnits(snapCoordinates.X) + point.X, conversionService.VerticalTwipsToDisplayUnits(snapCoordinates.Y) + point.Y);
    }

    /// <summary>
    /// Captures each ancestor designer's ComponentSize shadow value when a resize starts.
    /// ForceParentUpdate later raises ComponentChanged for every ancestor whose size differs from
    /// that snapshot.
    /// </summary>
    private sealed class ParentSizeTracker
    {
      private readonly Glyph _glyph;
      /// <summary>
      /// Ordered outermost ancestor first, because GetParentInfo recurses before adding.
      /// </summary>
      private readonly List<DefaultControlBehavior.ParentSizeTracker.ParentSizeEntry> _parentInfos = new List<DefaultControlBehavior.ParentSizeTracker.ParentSizeEntry>();

      public ParentSizeTracker(Glyph glyph)
      {
        this._glyph = glyph;
        if (glyph == null)
          return;
        // Only a sited ReportComponent with a parent is tracked, starting from the parent's
        // designer; otherwise the list stays empty.
        if (glyph.Component is PageReportModel.ReportComponent component1 && component1.Site != null && component1.Parent != null)
        {
          if (component1.Site.GetService(typeof (IDesignerHost)) is IDesignerHost service && service.GetDesigner((IComponent) component1.Parent) is Designers.ReportComponentDesigner parentComponentDesigner)
            DefaultControlBehavior.ParentSizeTracker.GetParentInfo((ICollection<DefaultControlBehavior.ParentSizeTracker.ParentSizeEntry>) this._parentInfos, parentComponentDesigner);
        }
      }

      /// <summary>
      /// Nothing is raised without a component change service. Each change is reported with the
      /// captured size as the old value and the current shadow size as the new one.
      /// </summary>
      public void ForceParentUpdate()
      {
        if (this._parentInfos == null || this._glyph == null || (this._glyph.Component == null || this._glyph.Component.Site == null) || !(this._glyph.Component.Site.GetService(typeof (IComponentChangeService)) is IComponentChangeService service))
          return;
        foreach (DefaultControlBehavior.ParentSizeTracker.ParentSizeEntry parentInfo in this._parentInfos)
        {
          if (parentInfo.Component != null && parentInfo.OriginalSize != parentInfo.NewSize)
          {
            PropertyDescriptor sizePropertyDescriptor = parentInfo.SizePropertyDescriptor;
            if (sizePropertyDescriptor != null)
              service.OnComponentChanged((object) parentInfo.Component, (MemberDescriptor) sizePropertyDescriptor, (object) parentInfo.OriginalSize, (object) parentInfo.NewSize);
          }
        }
      }

      /// <summary>
      /// Walks up through designer.Parent until it reaches null, adding the current designer after
      /// its ancestors.
      /// </summary>
      private static void GetParentInfo(
        ICollection<DefaultControlBehavior.ParentSizeTracker.ParentSizeEntry> parentInfos,
        Designers.ReportComponentDesigner designer)
      {
        if (parentInfos == null || designer == null)
          return;
        DefaultControlBehavior.ParentSizeTracker.GetParentInfo(parentInfos, designer.Parent);
        parentInfos.Add(new DefaultControlBehavior.ParentSizeTracker.ParentSizeEntry(designer));
      }

      /// <summary>
      /// Pairs a designer with the ComponentSize value it had at construction; NewSize reads the
      /// current value each time it is accessed.
      /// </summary>
      internal struct ParentSizeEntry
      {
        private readonly Designers.ReportComponentDesigner designer;
        private readonly DesignSize size;

        public ParentSizeEntry(Designers.ReportComponentDesigner designer)
        {
          this.designer = designer;
          this.size = (DesignSize) designer.GetShadowProperty("ComponentSize");
        }

        public DesignSize NewSize
        {
          get
          {
            // A default struct has no designer and reports an empty size, a null component and a
            // null descriptor.
            return this.designer == null ? new DesignSize() : (DesignSize) this.designer.GetShadowProperty("ComponentSize");
          }
        }

        public DesignSize OriginalSize => this.size;

        public IComponent Component => this.designer == null ? (IComponent) null : this.designer.Component;

        public PropertyDescriptor SizePropertyDescriptor
        {
          get => this.designer == null ? (PropertyDescriptor) null : this.designer.ShadowProperties["ComponentSize"];
        }
      }
    }

    /// <summary>
    /// State for one mouse gesture. Capabilities decide whether it is a resize or a move, Point is
    /// the start position, and LastLocation is the most recent pointer position seen.
    /// </summary>
    protected internal class MouseTrackingInfo
    {
      private readonly DefaultControlBehavior.ParentSizeTracker parentSizeInfo;

      /// <summary>
      /// An empty gesture: both TrackSize and TrackMove are false.
      /// </summary>
      public MouseTrackingInfo() => this.Capabilities = SizeMoveCapabilities.None;

      /// <summary>
      /// Used when a drag enters; it allows moving only.
      /// </summary>
      public MouseTrackingInfo(Point newPoint)
      {
        this.Capabilities = SizeMoveCapabilities.CanMove;
        this.Point = newPoint;
        this.LastLocation = newPoint;
      }

      /// <summary>
      /// A parent size snapshot is taken only when the capture allows sizing.
      /// </summary>
      internal MouseTrackingInfo(Glyph glyph, SizeMoveEventArgs e)
      {
        this.Capabilities = e.Capabilities;
        this.Point = e.Point;
        this.LastLocation = this.Point;
        if (glyph == null || !this.TrackSize)
          return;
        this.parentSizeInfo = new DefaultControlBehavior.ParentSizeTracker(glyph);
      }

      internal SizeMoveCapabilities Capabilities { get; private set; }

      public Point Point { get; private set; }

      public Point LastLocation { get; set; }

      public bool TrackSize => (this.Capabilities & SizeMoveCapabilities.CanSize) != 0;

      public bool TrackMove => (this.Capabilities & SizeMoveCapabilities.CanMove) != 0;

      /// <summary>
      /// Computes the new display bounds for a resize from the starting bounds and a delta. When an
      /// axis can move, its leading edge shifts while the trailing edge stays fixed. Otherwise the
      /// trailing edge shifts by the delta. Results are limited by a minimum size, by a parent that
      /// cannot move, and by the parent's drag bounds. Returns an empty rectangle for a
      /// non-component designer.
      /// </summary>
      public virtual Rectangle GetNewBounds(Glyph glyph, Size delta)
      {
        if (glyph == null || !(glyph.ComponentDesigner is Designers.ReportComponentDesigner compDesigner))
          return new Rectangle();
        // Lines have no minimum sizing increment.
        Length length = compDesigner.ReportDesigner.MinimalSizingIncrement;
        if (glyph.Component is PageReportModel.Line)
          length = Length.Empty;
        DesignSize designSize = DesignSize.Empty;
        // A container's minimal size, which comes from its children, replaces the usual minimum
        // when there is one.
        if (glyph.Component is ReportItem component && component.Site != null && component.Site.GetService(typeof (IDesignerHost)) is IDesignerHost service && service.GetDesigner((IComponent) component) is Designers.IReportItemContainerDesigner itemContainerDesigner && itemContainerDesigner.Designers != null)
          designSize = itemContainerDesigner.Designers.GetMinimalContainerSize();
        Point oldBoundsOrigin;
        Rectangle oldBounds = DefaultControlBehavior.MouseTrackingInfo.GetOldBounds(compDesigner, out oldBoundsOrigin);
        Rectangle newBounds = oldBounds;
        int width = delta.Width;
        int height = delta.Height;
        DesignSize minimalSize = compDesigner.MinimalSize;
        Size displaySize = compDesigner.ConversionService.ToDisplaySize(minimalSize.Width, minimalSize.Height);
        Size size = compDesigner.ConversionService.ToDisplaySize(length, length);
        int minWidth = designSize == DesignSize.Empty ? Math.Max(size.Width, displaySize.Width) : compDesigner.ConversionService.ToDisplayWidth(designSize.Width);
        int minHeight = designSize == DesignSize.Empty ? Math.Max(size.Height, displaySize.Height) : compDesigner.ConversionService.ToDisplayWidth(designSize.Height);
        bool leftFixed = false;
        bool leftMoves = false;
        bool topFixed = false;
        bool topMoves = false;
        // Dragging the left edge right by a positive delta never leaves less than the minimum
        // width. For example, X 100, width 80, minimum 20 and delta 70 pins X at 180 − 20 = 160
        // and gives a width of 20. A negative delta moves the left edge out but not past the
        // origin X, so delta −150 with origin 0 gives X 0 and width 180.
        if ((this.Capabilities & SizeMoveCapabilities.CanMoveHorizontally) == SizeMoveCapabilities.CanMoveHorizontally)
        {
          if (width > 0)
          {
            if (oldBounds.Width - width < minWidth)
              newBounds.X = oldBounds.Right - minWidth;
            else
              newBounds.X = Math.Min(oldBounds.Right, oldBounds.Left + width);
          }
          else
            newBounds.X = Math.Max(oldBoundsOrigin.X, oldBounds.Left + width);
          newBounds.Width += oldBounds.Left - newBounds.Left;
          leftMoves = true;
        }
        else
        {
          // Without a movable left edge, the right edge follows the delta.
          newBounds.Width += width;
          leftFixed = true;
        }
        if ((this.Capabilities & SizeMoveCapabilities.CanMoveVertically) == SizeMoveCapabilities.CanMoveVertically)
        {
          if (height > 0)
          {
            if (oldBounds.Height - height < minHeight)
              newBounds.Y = oldBounds.Bottom - minHeight;
            else
              newBounds.Y = Math.Min(oldBounds.Bottom, oldBounds.Top + height);
          }
          else
            newBounds.Y = Math.Max(oldBoundsOrigin.Y, oldBounds.Top + height);
          newBounds.Height += oldBounds.Top - newBounds.Top;
          topMoves = true;
        }
        else
        {
          newBounds.Height += height;
          topFixed = true;
        }
        // The minimum is enforced only on an axis that actually received a nonzero delta.
        newBounds.Width = width == 0 ? newBounds.Width : Math.Max(minWidth, newBounds.Width);
        newBounds.Height = height == 0 ? newBounds.Height : Math.Max(minHeight, newBounds.Height);
        // Inside a parent that cannot move, the item may not reach past the parent's width or
        // height measured from the item's own left or top.
        if (compDesigner.Parent is Designers.ReportItemDesigner parent && parent.ControlGlyph != null && !parent.ControlGlyph.Behavior.CanMoveGlyph(parent.ControlGlyph))
        {
          newBounds.Width = Math.Min(newBounds.Width, compDesigner.ConversionService.ToDisplayWidth(parent.ComponentWidth - compDesigner.ComponentLeft));
          newBounds.Height = Math.Min(newBounds.Height, compDesigner.ConversionService.ToDisplayHeight(parent.ComponentHeight - compDesigner.ComponentTop));
        }
        if (glyph.Component != null)
        {
          newBounds.Offset(-oldBoundsOrigin.X, -oldBoundsOrigin.Y);
          Rectangle sizedBounds = newBounds;
          if ((this.Capabilities & SizeMoveCapabilities.CanSizeHorizontally) == SizeMoveCapabilities.CanSizeHorizontally)
          {
            newBounds.X = sizedBounds.X;
            newBounds.Width = sizedBounds.Width;
          }
          if ((this.Capabilities & SizeMoveCapabilities.CanSizeVertically) == SizeMoveCapabilities.CanSizeVertically)
          {
            newBounds.Y = sizedBounds.Y;
            newBounds.Height = sizedBounds.Height;
          }
          newBounds.Offset(oldBoundsOrigin.X, oldBoundsOrigin.Y);
          // When the left edge moves, the right edge is kept at its old position. The exception is
          // when the width has hit the minimum and the edge was pushed past the origin; then X is
          // pinned at the old right minus the minimum, but not below zero.
          if (leftFixed)
          {
            newBounds.Width = newBounds.Right - oldBounds.Left;
            newBounds.X = oldBounds.Left;
          }
          else if (leftMoves)
          {
            if (newBounds.Width == minWidth && oldBounds.Left + width > oldBoundsOrigin.X)
              newBounds.X = Math.Max(0, oldBounds.Right - minWidth);
            else
              newBounds.Width = oldBounds.Right - newBounds.Left;
          }
          if (topFixed)
          {
            newBounds.Height = newBounds.Bottom - oldBounds.Top;
            newBounds.Y = oldBounds.Top;
          }
          else if (topMoves)
          {
            if (newBounds.Height == minHeight && oldBounds.Top + height > oldBoundsOrigin.Y)
              newBounds.Y = Math.Max(0, oldBounds.Bottom - minHeight);
            else
              newBounds.Height = oldBounds.Bottom - newBounds.Top;
          }
        }
        // A parent that does not grow to fit its children clips the right and bottom edges to its
        // drag bounds.
        if (!ReportDesignHelpers.ShouldAccommodateChildren(compDesigner.Parent))
        {
          Rectangle dragBounds = ReportDesignHelpers.GetDragBounds(compDesigner.Parent);
          newBounds.Width = Math.Min(newBounds.Width, dragBounds.Right - newBounds.Left);
          newBounds.Height = Math.Min(newBounds.Height, dragBounds.Bottom - newBounds.Top);
        }
        return newBounds;
      }

      /// <summary>
      /// Reads the committed component Left, Top, Width and Height rather than the designer's live
      /// Bounds. A composite parent supplies the position and pageOffset; otherwise the offset is
      /// zero.
      /// </summary>
      internal static Rectangle GetOldBounds(
        Designers.ReportComponentDesigner reportComponentDesigner,
        out Point pageOffset)
      {
        pageOffset = Point.Empty;
        Point point;
        if (reportComponentDesigner.Parent is Designers.IReportItemCompositeDesigner parent)
          point = parent.GetComponentPosition(reportComponentDesigner.Component as ReportItem, out pageOffset);
        else
          point = reportComponentDesigner.ConversionService.ToDisplayPoint(reportComponentDesigner.ComponentLeft, reportComponentDesigner.ComponentTop);
        return new Rectangle(point, reportComponentDesigner.ConversionService.ToDisplaySize(reportComponentDesigner.ComponentWidth, reportComponentDesigner.ComponentHeight));
      }

      /// <summary>
      /// Horizontal pointer movement since the start, or 0 when the gesture cannot size
      /// horizontally; for example, a start X of 100 and a point X of 130 give 30.
      /// </summary>
      internal int GetHorizontalSizeChange(Point point)
      {
        return (this.Capabilities & SizeMoveCapabilities.CanSizeHorizontally) != SizeMoveCapabilities.CanSizeHorizontally ? 0 : point.X - this.Point.X;
      }

      internal int GetVerticalSizeChange(Point point)
      {
        return (this.Capabilities & SizeMoveCapabilities.CanSizeVertically) != SizeMoveCapabilities.CanSizeVertically ? 0 : point.Y - this.Point.Y;
      }

      /// <summary>
      /// Does nothing when the capture was not a resize, since no tracker was created then.
      /// </summary>
      internal void UpdateParentContainerSize()
      {
        if (this.parentSizeInfo == null)
          return;
        this.parentSizeInfo.ForceParentUpdate();
      }

      /// <summary>
      /// True only when sizing and the pointer differs from the last processed location.
      /// </summary>
      internal bool TrackSizeChanged(Point point) => this.TrackSize && this.LastLocation != point;
    }

    /// <summary>
    /// Snapshot of one drag event. The default value has Dragging false and no target; a
    /// constructed value may have its location adjusted to keep the dragged items inside the
    /// container.
    /// </summary>
    protected internal struct DragDropInfo
    {
      private Point location;
      private readonly bool dragging;
      private DragDropEffects effects;
      private readonly bool _altState;
      private readonly GlyphCollection glyphs;
      private readonly DataObjectNavigator dataObjectNavigator;
      private readonly BehaviorService behaviorService;
      private readonly CoreNotificationService notificationService;
      private readonly Glyph containerGlyph;
      private readonly DefaultControlBehavior behavior;

      /// <summary>
      /// Throws ArgumentNullException for a null e. Services are taken from the owner glyph's site,
      /// while the drop target is resolved separately. Without a navigator service or navigator,
      /// the snapshot keeps e.Effect and skips position and effect validation. A BLOB navigator of
      /// GlyphCollection type marks a drag of existing glyphs.
      /// </summary>
      public DragDropInfo(
        DefaultControlBehavior ownerBehavior,
        Glyph ownerContainerGlyph,
        DragEventArgs e,
        bool skipValidationDragPosition = false)
      {
        if (e == null)
          throw new ArgumentNullException(nameof (e));
        this.dataObjectNavigator = (DataObjectNavigator) null;
        this.glyphs = (GlyphCollection) null;
        this.location = new Point(e.X, e.Y);
        this.behavior = ownerBehavior;
        this.containerGlyph = ReportDesignHelpers.GetDragTargetGlyph(ownerContainerGlyph, e);
        this.dragging = true;
        this.effects = e.Effect;
        // Bit 32 of the Windows Forms key state is the Alt key.
        this._altState = (e.KeyState & 32) == 32;
        ISite site = ownerContainerGlyph != null && ownerContainerGlyph.Component != null ? ownerContainerGlyph.Component.Site : (ISite) null;
        this.behaviorService = site == null ? (BehaviorService) null : site.GetService(typeof (BehaviorService)) as BehaviorService;
        this.notificationService = site == null ? (CoreNotificationService) null : site.GetService(typeof (CoreNotificationService)) as CoreNotificationService;
        DataObjectNavigatorService2 service = site == null ? (DataObjectNavigatorService2) null : site.GetService(typeof (DataObjectNavigatorService2)) as DataObjectNavigatorService2;
        if (service == null)
          return;
        this.dataObjectNavigator = service.GetDataObjectNavigator(e.Data);
        if (this.dataObjectNavigator == null)
          return;
        if (this.dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.BLOB && this.dataObjectNavigator.ObjectType == typeof (GlyphCollection))
          this.glyphs = this.dataObjectNavigator.GetObject() as GlyphCollection;
        if (!skipValidationDragPosition)
          this.ValidateDragPosition();
        this.effects = this.ValidateDragEffects(e.AllowedEffect, e.KeyState);
      }

      public Point Location => this.location;

      /// <summary>
      /// Drop point relative to the container's origin; for example, location (250,140) with a
      /// container at (200,100) gives (50,40).
      /// </summary>
      public Point PointInClient()
      {
        Point location = this.location;
        if (this.containerGlyph != null)
          location.Offset(-this.containerGlyph.Bounds.Left, -this.containerGlyph.Bounds.Top);
        return location;
      }

      public bool Dragging => this.dragging;

      public DragDropEffects Effects => this.effects;

      public bool AltState => this._altState;

      public GlyphCollection Glyphs => this.glyphs;

      internal DataObjectNavigator DataObjectNavigator => this.dataObjectNavigator;

      public IDataFieldValueResolver DataFieldValueResolver => (IDataFieldValueResolver) this.dataObjectNavigator;

      public BehaviorService BehaviorService => this.behaviorService;

      public CoreNotificationService NotificationService => this.notificationService;

      public Glyph ContainerGlyph => this.containerGlyph;

      public bool CanContainerAccept(bool checkLocation)
      {
        return this.containerGlyph != null && ReportDesignHelpers.CanContainerAccept(this.containerGlyph, this.dataObjectNavigator, this.Location, checkLocation);
      }

      /// <summary>
      /// True when a single glyph is being dragged over its own designer.
      /// </summary>
      private bool IsTheSame
      {
        get
        {
          return this.containerGlyph != null && this.Glyphs != null && this.Glyphs.Count == 1 && this.containerGlyph.ComponentDesigner == this.Glyphs[0].ComponentDesigner;
        }
      }

      /// <summary>
      /// Only the first dragged glyph is checked: the target is its composite container, or the
      /// glyph is over itself.
      /// </summary>
      public bool IsInSameContainer
      {
        get
        {
          if (this.Glyphs == null || this.Glyphs.Count == 0 || this.containerGlyph == null)
            return false;
          Design.DdrDesigner.Designers.IReportItemCompositeDesigner itemCompositeDesigner = this.containerGlyph.ComponentDesigner as Design.DdrDesigner.Designers.IReportItemCompositeDesigner;
          Design.DdrDesigner.Designers.ReportItemDesigner componentDesigner = this.Glyphs[0].ComponentDesigner as Design.DdrDesigner.Designers.ReportItemDesigner;
          return itemCompositeDesigner != null && itemCompositeDesigner.Contains(componentDesigner) || this.IsTheSame;
        }
      }

      /// <summary>
      /// True when the effect includes Move; false means copy or none.
      /// </summary>
      public bool MoveOrCopy => (this.effects & DragDropEffects.Move) == DragDropEffects.Move;

      /// <summary>
      /// Shifts the drop location so every dragged glyph stays inside the container. Overshoot past
      /// the left or top moves the location right or down, and, unless the container grows to fit
      /// its children, overshoot past the right or bottom moves it back. Starting the extremes at
      /// zero means only overshoot counts. For example, a glyph ending 15 pixels left of the
      /// container shifts the location 15 pixels right.
      /// </summary>
      private void ValidateDragPosition()
      {
        if (this.containerGlyph == null || this.behavior == null || !this.behavior.TrackingInfo.TrackMove || this.Glyphs == null || this.Glyphs.Count == 0)
          return;
        int minLeft = 0;
        int minTop = 0;
        int maxRight = 0;
        int maxBottom = 0;
        bool flag = ReportDesignHelpers.ShouldAccommodateChildren(this.containerGlyph.ComponentDesigner as Design.DdrDesigner.Designers.ReportComponentDesigner);
        foreach (Glyph glyph in this.Glyphs)
        {
          if (glyph != null)
          {
            Rectangle bounds = glyph.Bounds;
            bounds.Offset(this.location.X - this.behavior.TrackingInfo.Point.X, this.location.Y - this.behavior.TrackingInfo.Point.Y);
            minLeft = Math.Min(minLeft, bounds.Left - this.containerGlyph.Bounds.Left);
            minTop = Math.Min(minTop, bounds.Top - this.containerGlyph.Bounds.Top);
            if (!flag)
            {
              maxRight = Math.Max(maxRight, bounds.Right - this.containerGlyph.Bounds.Right);
              maxBottom = Math.Max(maxBottom, bounds.Bottom - this.containerGlyph.Bounds.Bottom);
            }
          }
        }
        if (minLeft < 0 || minTop < 0)
          this.location.Offset(Math.Max(0, -minLeft), Math.Max(0, -minTop));
        if (maxRight <= 0 && maxBottom <= 0)
          return;
        this.location.Offset(Math.Min(0, -maxRight), Math.Min(0, -maxBottom));
      }

      /// <summary>
      /// Data fields, toolbox items and library items always copy. Glyph drags give None when there
      /// are no glyphs, no composite target, or the target refuses. Otherwise the result is Copy
      /// when Ctrl (key state bit 8) is held and copy is allowed, else Move when allowed, else
      /// None.
      /// </summary>
      private DragDropEffects ValidateDragEffects(DragDropEffects allowed, int keyState)
      {
        if (this.DataObjectNavigator != null && (this.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData || this.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem || this.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem))
          return DragDropEffects.Copy;
        return this.Glyphs == null || this.Glyphs.Count == 0 || (this.containerGlyph == null || !(this.containerGlyph.ComponentDesigner is Design.DdrDesigner.Designers.IReportItemCompositeDesigner)) || !this.CanContainerAccept(true) ? DragDropEffects.None : (keyState & 8) == 8 && (allowed & DragDropEffects.Copy) == DragDropEffects.Copy ? DragDropEffects.Copy : (allowed & DragDropEffects.Move) == DragDropEffects.Move ? DragDropEffects.Move : DragDropEffects.None;
      }

      /// <summary>
      /// True for an outside data object with no glyphs that the container accepts regardless of
      /// location, provided a notification service exists.
      /// </summary>
      public bool IsNonSurfaceDragDrop
      {
        get
        {
          return this.DataObjectNavigator != null && this.NotificationService != null && this.Glyphs == null && this.CanContainerAccept(false);
        }
      }
    }
  }
}
