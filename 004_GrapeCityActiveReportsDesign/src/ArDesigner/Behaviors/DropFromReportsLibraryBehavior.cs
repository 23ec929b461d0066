/*
 * Lets a report item dragged from the reports library be dropped into a section. OnDragEnter
 * accepts data holding a SectionReportItem and starts a move of a placeholder text box, so the
 * surface can snap the position. It also captures the behaviors group and sets _captured.
 * OnDragOver keeps the snapped target point, and OnDragDrop adds the item there inside a designer
 * transaction and selects it. Both OnDragLeave and OnDragDrop release the capture and clear
 * _captured.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.SectionReportModel;
    using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

    internal sealed class DropFromReportsLibraryBehavior : SectionBehaviorBase
    {
        /// <summary>
        /// Shifts the pointer 8 units left and 6 up before conversion, so a pointer at local (100,
        /// 50) is treated as (92, 44).
        /// </summary>
        private static readonly Size ControlOriginOffset = new Size(-8, -6);
        /// <summary>
        /// _captured marks that this behavior accepted the drag and holds the group capture; every
        /// later handler does nothing while it is false.
        /// </summary>
        private bool _captured;
        private PointF _targetPoint;

        public DropFromReportsLibraryBehavior(SectionSurface surfaceItem)
            : base(surfaceItem)
        {
        }

        public override void OnDragEnter(BehaviorDragEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            if (!e.Data.GetDataPresent(typeof(SectionReportItem)))
                return;

            var surface = (SectionSurface)SurfaceItem;
            // A plain text box stands in for the library item while dragging; it only feeds the
            // move and snap logic and is not added to the report.
            var control = (ARControl)Activator.CreateInstance(typeof(TextBox));

            HostControl.ContainerSurface.BeginMove(
                new List<IControlItemView>(HostControl.CreateControlViews(surface.GetControlItem(control), surface)), HitTestPoints.HitMove);

            e.Effect = DragDropEffects.Copy;
            // Capturing routes the rest of this drag to this behavior until Release is called on
            // leave or drop.
            Group.Capture(this, false);
            _captured = true;

            e.Handled = true;
        }

        public override void OnDragOver(BehaviorDragEventArgs drgevent)
        {
            if (_captured)
            {
                PointF reportPoint = (
                    (SectionSurface)SurfaceItem).LocalToReport(drgevent.Location + ControlOriginOffset);

                MoveControlsOptions options = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) ? MoveControlsOptions.AlignToNeighbor : MoveControlsOptions.None;
                // The absolute report point is passed as the move delta, and the snapped result is
                // kept as the absolute target point for the drop.
                SizeF snappedDelta = HostControl.ContainerSurface.MoveControls(new SizeF(reportPoint), options);
                _targetPoint = (PointF)snappedDelta;

                drgevent.Effect = DragDropEffects.Copy;
                drgevent.Handled = true;
            }
        }

        public override void OnDragLeave(BehaviorEventArgs e)
        {
            if (_captured)
            {
                Group.Release(this);
                _captured = false;
                e.Handled = true;
            }
        }

        public override void OnDragDrop(BehaviorDragEventArgs drgevent)
        {
            if (_captured)
            {
                var item = (SectionReportItem)drgevent.Data.GetData(typeof(SectionReportItem));
                var sectionSurface = (SectionSurface)SurfaceItem;
                ARControl newControl = null;

                // The first delegate adds the item at _targetPoint and records the control it
                // returns; the second then selects that control, replacing the previous selection.
                BehaviorsImpl.DoTransaction(
                    DesignerHost,
                    "Importing '" + item.Name + "' from library",
                    delegate(object o)
                    {
                        newControl = SectionReportItemExtensions.AddToReport(item, DesignerHost, sectionSurface, _targetPoint);
                    },
                    delegate(object o)
                    {
                        var selectionService = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;
                        if (selectionService != null)
                        {
                            selectionService.SetSelectedComponents(
                                new IComponent[] { newControl }, SelectionTypes.Replace);
                        }
                    });

                // Repaints the parent so the added control shows at once.
                HostControl.Parent.Invalidate();

                Group.Release(this);
                _captured = false;
                drgevent.Handled = true;
            }
        }
    }
}
