/*
 * Drops a toolbox item onto a section, previewing it while dragging. OnDragEnter accepts data the
 * toolbox service recognises, builds a hidden preview control of the item's type and starts a move
 * with it. It then captures the behaviors group. OnDragOver snaps the position, draws the
 * preview's move decorations and highlights the rulers. OnDragDrop asks the section to invoke the
 * toolbox item at the last snapped rectangle, and Cleanup releases the capture and undoes the drag
 * display.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
    using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
    using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
    using GrapeCity.ActiveReports.SectionReportModel;
    using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

    internal sealed class DropFromToolboxBehavior : SectionBehaviorBase
    {
        /// <summary>
        /// Shifts the pointer 8 units left and 6 up before conversion to report coordinates, as the
        /// reports-library drop does.
        /// </summary>
        private static readonly Size ControlOriginOffset = new Size(-8, -6);
        /// <summary>
        /// Deserialized item being dragged; cleared by Cleanup after every leave or drop.
        /// </summary>
        private ToolboxItem _toolboxItem;
        private bool _captured;
        private IDecorationLayer _decorationLayer;
        private PointF _targetPoint;
        private SizeF _size;
        /// <summary>
        /// Preview control's item and view; they stay null when the dragged item has no resolvable
        /// type.
        /// </summary>
        private IControlItemView _fakeControlView;
        private IControlItem _fakeControlItem;

        public DropFromToolboxBehavior(SectionSurface surface)
            : base(surface)
        {
        }

        public override void OnDragEnter(BehaviorDragEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            IDesignerHost designerHost = DesignerHost;

            _ = HostControl;
            SectionSurface surfaceItem = (SectionSurface)SurfaceItem;
            IToolboxService toolboxService = designerHost.GetService(typeof(IToolboxService)) as IToolboxService;

            // Data that is not a toolbox item leaves the drag unhandled for other behaviors.
            if (toolboxService == null || !toolboxService.IsToolboxItem(e.Data, designerHost))
            {
                return;
            }

            e.Effect = DragDropEffects.Copy;
            _toolboxItem = toolboxService.DeserializeToolboxItem(e.Data, designerHost);

            IDecorationLayerSite decorationLayerSite = HostControl;

            if (decorationLayerSite == null)
            {
                throw new InvalidOperationException("Host control must implement IDecorationLayerSite");
            }

            _decorationLayer = decorationLayerSite.CreateDecorationLayer();
            // Default size for this item, used for the preview bounds, ruler highlight and drop
            // rectangle.
            _size = BehaviorsImpl.GetDefaultControlSize(_toolboxItem);

            if (_toolboxItem != null)
            {
                var type = BehaviorsImpl.GetToolboxItemType(_toolboxItem, designerHost);

                // If the section rejects the type, the method returns before capturing, so
                // _captured stays false and the drag-over and drop handlers ignore this drag.
                if (!BehaviorsImpl.AcceptItem((ISectionItem)surfaceItem, type))
                {
                    return;
                }

                if (type != null)
                {
                    ARControl control;
                    // Types derived from ARControl are previewed as themselves; any other type is
                    // previewed as a text box.
                    if (type.IsSubclassOf(typeof(ARControl)))
                    {
                        control = (ARControl)Activator.CreateInstance(type);
                    }
                    else
                    {
                        control = (ARControl)Activator.CreateInstance(typeof(TextBox));
                    }

                    control.Visible = false;
                    control.Bounds = new RectangleF(PointF.Empty, _size);

                    _fakeControlItem = surfaceItem.GetControlItem(control);
                    _fakeControlView = surfaceItem.GetControlView(_fakeControlItem);

                    // A line preview runs diagonally from the origin to the default width and
                    // height.
                    if (control is Line line)
                    {
                        line.X1 = line.Y1 = 0;
                        line.X2 = _size.Width;
                        line.Y2 = _size.Height;
                    }

                    // A cross-section box preview starts at the origin and spans the default
                    // width, keeping its own end Y.
                    if (control is CrossSectionBox csBox)
                    {
                        csBox.Start = PointF.Empty;
                        csBox.End = new PointF(_size.Width, csBox.End.Y);
                    }

                    // For a cross-section control item the height comes from the item's own bounds
                    // instead of the default size.
                    if (_fakeControlItem is CrossSectionControlItem)
                    {
                        _size.Height = _fakeControlItem.Bounds.Height;
                    }

                    HostControl.ContainerSurface.BeginMove(
                        new List<IControlItemView>(HostControl.CreateControlViews(_fakeControlItem, surfaceItem)), HitTestPoints.HitMove);
                }
            }

            // Capture also happens when the item or its type is null; then no move was begun and
            // no preview view exists.
            Group.Capture(this, false);
            _captured = true;
            e.Handled = true;
        }

        public override void OnDragOver(BehaviorDragEventArgs drgevent)
        {
            if (_captured)
            {
                drgevent.Effect = DragDropEffects.Copy;

                var surface = (SectionSurface)SurfaceItem;
                PointF point = surface.LocalToReport(drgevent.Location + ControlOriginOffset);

                MoveControlsOptions options = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) ? MoveControlsOptions.AlignToNeighbor : MoveControlsOptions.None;
                // As in the library drop, the absolute point is passed as the delta and the
                // snapped result becomes the target point.
                SizeF snappedDelta = HostControl.ContainerSurface.MoveControls(new SizeF(point), options);
                _targetPoint = (PointF)snappedDelta;
                RectangleF rect = new RectangleF(_targetPoint, _size);

                _decorationLayer.Clear();

                if (_fakeControlView != null)
                {
                    // Decorations are taken from the preview view at the snapped offset and
                    // replace the previous frame's items.
                    IEnumerable<DecorationItem> decorationItems = _fakeControlView.GetDecorations(HitTestPoints.HitMove, snappedDelta, DecorationViewOptions.All);
                    foreach (DecorationItem decorationItem in decorationItems)
                    {
                        _decorationLayer.Add(decorationItem);
                    }
                }

                HostControl.ContainerSurface.PaintDecoration(snappedDelta, options);
                BehaviorsImpl.ShowRulersHighlight(surface, rect);
                drgevent.Handled = true;
            }
        }

        public override void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e)
        {
            // do nothing
        }

        public override void OnDragLeave(BehaviorEventArgs e)
        {
            if (_captured)
            {
                Cleanup();
                e.Handled = true;
            }
        }

        public override void OnDragDrop(BehaviorDragEventArgs e)
        {
            // A drag rejected or never entered by this behavior is left alone.
            if (!_captured)
            {
                return;
            }

            DesignSurfaceView view = HostControl;
            SectionSurface surfaceItem = (SectionSurface)SurfaceItem;
            IDesignerHost host = DesignerHost;

            bool addControl = false;

            if (_toolboxItem != null)
            {
                Type itemType = BehaviorsImpl.GetToolboxItemType(_toolboxItem, host);

                // Ensure that the type is from same context. We'll get assembly load errors othwerwise.
                try
                {
                    // The type is looked up again by assembly-qualified name; a null lookup keeps
                    // the original type, and any exception is ignored, also keeping it.
                    itemType = itemType == null ? null : (Type.GetType(itemType.AssemblyQualifiedName) ?? itemType);
                }
                catch
                {
                }

                // addControl only decides whether the designer is activated and focused;
                // InvokeToolboxItem below runs for any non-null toolbox item.
                addControl = itemType != null && (itemType.IsSubclassOf(typeof(Control)) || itemType.IsSubclassOf(typeof(ARControl)));

                RectangleF rect = new RectangleF(_targetPoint, _size);
                // The snapped report rectangle is converted to local coordinates before the
                // section invokes the item.
                surfaceItem.InvokeToolboxItem(_toolboxItem, SurfaceItem.ReportToLocalNoRound(rect));
                view.Parent.Invalidate();
            }

            if (addControl)
            {
                host.Activate();
                view.Focus();
            }

            Cleanup();
            e.Handled = true;
        }

        private void Cleanup()
        {
            // Teardown happens only while captured; _toolboxItem is cleared in every case.
            if (_captured)
            {
                // Give control back and clean up any other steps we took in OnDragEnter
                Group.Release(this);
                _captured = false;
                HostControl.RemoveDecorationLayer(_decorationLayer);
                BehaviorsImpl.HideRulersHighlight(HostControl);
                HostControl.ContainerSurface.EndMove();
            }

            _toolboxItem = null;
        }
    }
}
