using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Control behavior that selects the container when a drag from outside the design surface enters
    /// </summary>
    internal class NonSurfaceDragDropBehavior : DefaultControlBehavior
    {
        public override void OnDragEnter(Glyph g, DragEventArgs e)
        {
            // Runs the default drag-enter handling before checking the drag source, so the
            // container is selected only after the base behavior has processed the event.
            base.OnDragEnter(g, e);
            var dragDropInfo = new DragDropInfo(this, g, e, false);
            if (dragDropInfo.IsNonSurfaceDragDrop)
            {
                // Selection goes to the container's component rather than the hovered control, so
                // an item dragged in from outside the surface is targeted at the container.
                dragDropInfo.NotificationService.SetLogicalSelection(dragDropInfo.ContainerGlyph.Component);
            }
        }
    }
}
