namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

/// <summary>Behavior for manipulating controls on the design surface.</summary>
internal class NonSurfaceDropBehavior : DefaultControlBehavior
{
    /// <summary>Called one time per drag of the mouse going across a design surface.</summary>
    /// <param name="glyph">Glyph that was dragged over and that is using this behavior.</param>
    /// <param name="e">More information about the drag and drop operation.</param>
    public override void OnDragEnter(Glyph glyph, DragEventArgs e)
    {
        // The base handling runs first, so the drag state it sets up is in place before the
        // non-surface check below.
        base.OnDragEnter(glyph, e);
        // The trailing false is passed as the last argument to DragDropInfo. Its
        // IsNonSurfaceDragDrop result alone decides whether the container is reselected.
        DragDropInfo c = new(this, glyph, e, false);
        if (c.IsNonSurfaceDragDrop)
        {
            // This is needed for the situation where the user keeps dragging
            // the control off the form and we select the parent control.  Keep
            // making sure the parent control is selected since the user may only
            // be dragging the mouse around a bit and we get into a state where
            // no Glyph is receiving events but we don't want any control to be
            // selected, just the container.
            c.NotificationService.SetLogicalSelection(c.ContainerGlyph.Component);
        }
    }
}

/// <summary>A specialization of the DefaultControlBehavior for the report controls.</summary>
internal class LayerItemCursorBehavior : DefaultControlBehavior
{
    /// <summary>Holds the reference to the designer.</summary>
    private readonly ReportItemDesigner _designer;

    /// <summary>Creates a new report control behavior.</summary>
    /// <param name="designer">Specify the reportItemDesigner object.</param>
    public LayerItemCursorBehavior(ReportItemDesigner designer)
    {
        // The designer's ControlGlyph is read on every cursor request and never cached, so the
        // cursor follows the glyph's current state.
        _designer = designer;
    }

    /// <summary>Gets the appropriate cursor to show for the mouse.</summary>
    /// <returns>The appropriate cursor to show for this control when the mouse is over it.</returns>
    public override Cursor Cursor
    {
        get
        {
            // Both checks must pass for the move cursor: the item's glyph must be movable and the
            // item must be on the active layer. Items on other layers fall back to the default
            // cursor even when they could be moved.
            return CanMoveGlyph(_designer.ControlGlyph) && DesignerUtilities.IsActiveLayerItem(_designer.ControlGlyph) ? Cursors.SizeAll : base.Cursor;
        }
    }
}
