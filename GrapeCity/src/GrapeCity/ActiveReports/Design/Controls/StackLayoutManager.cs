/*
 * Positions the children of a scrollable container in a vertical stack each time the container
 * raises Layout. The constructor subscribes to that event, and Dispose unsubscribes. The handler
 * walks the children in collection order. For each child it takes the desired size, adds the gap
 * from the previous child and the indentation from LayoutUtils, then advances by the height the
 * child ends up with. Only the vertical direction lays anything out.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class StackLayoutManager : Component
    {
        public StackLayoutManager(ScrollableControl layoutContainer, IServiceProvider serviceProvider)
        {
            ControlRendering = new ControlRendering(serviceProvider, null);
            // A null container throws here, before any event is attached.
            LayoutContainer = (layoutContainer ?? throw new ArgumentNullException("layoutContainer"));
            Direction = StackLayoutDirection.Vertical;
            AttachEvents();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DetachEvents();
            }
            base.Dispose(disposing);
        }
        private void AttachEvents()
        {
            if (LayoutContainer != null)
            {
                LayoutContainer.Layout += OnLayoutContainer_LayoutHandler;
            }
        }
        private void DetachEvents()
        {
            if (LayoutContainer != null)
            {
                LayoutContainer.Layout -= OnLayoutContainer_LayoutHandler;
            }
        }
        public ScrollableControl LayoutContainer { get; }
        public StackLayoutDirection Direction { get; set; }
        public IControlRendering ControlRendering { get; }
        private void OnLayoutContainer_LayoutHandler(object sender, LayoutEventArgs eventArgs)
        {
            // The container's layout is suspended for the whole pass and resumed with a layout
            // pass on exit, including on the early return below when the direction is not
            // vertical.
            using (new SuspendLayoutTransaction(LayoutContainer, true))
            {
                int num = LayoutContainer.ClientRectangle.Width;
                if (Direction != StackLayoutDirection.Vertical)
                {
                    return;
                }
                // Starting at minus the scroll offset places children in scrolled coordinates:
                // with the view scrolled down by 30, the first child's top is -30.
                int num2 = -LayoutContainer.VerticalScroll.Value;
                Control.ControlCollection controls = LayoutContainer.Controls;
                Control control = null;
                foreach (Control control2 in controls)
                {
                    using (new SuspendLayoutTransaction(control2, true))
                    {
                        Size desiredSize = GetDesiredSize(control2);
                        // The gap is 0 for the first child, because the previous control is still
                        // null.
                        int gap = LayoutUtils.GetGap(ControlRendering, control, control2);
                        num2 += gap;
                        int indention = LayoutUtils.GetIndention(ControlRendering, control2);
                        // Each child spans from its indent to the right edge, so an indent of 24
                        // in a client area 300 wide gives a width of 276; the height comes from
                        // GetDesiredSize.
                        control2.SetBounds(indention, num2, num - indention, desiredSize.Height);
                        TableLayoutContainer tableLayoutContainer = control2 as TableLayoutContainer;
                        if (tableLayoutContainer != null)
                        {
                            tableLayoutContainer.Dock = DockStyle.None;
                        }
                    }
                    // GetHeight is called after the child's own suspended layout has been resumed,
                    // so a child that resized itself is measured at its final height.
                    num2 += GetHeight(control2);
                    control = control2;
                }
            }
        }
        /// <summary>
        /// For an ILayoutElement, the desired size is queried again against the container's size
        /// and the height is corrected if it differs; other controls are measured as they stand.
        /// </summary>
        private int GetHeight(Control control)
        {
            if (control is ILayoutElement layoutElement)
            {
                var val = layoutElement.GetDesiredSize(LayoutContainer.Size);
                if (val.Height != control.Height)
                {
                    control.SetBounds(control.Left, control.Top, control.Width, val.Height, BoundsSpecified.Height);
                }
            }
            return control.Height;
        }
        /// <summary>
        /// A control that is not an ILayoutElement but has children keeps its width and is sized to
        /// reach the bottom edge, plus bottom margin, of the last child in its Controls collection;
        /// a control with no children keeps its current size.
        /// </summary>
        private Size GetDesiredSize(Control control)
        {
            Size result;
            if (control is ILayoutElement layoutElement)
            {
                result = layoutElement.GetDesiredSize(LayoutContainer.Size);
            }
            else if (control.Controls.Count > 0)
            {
                Control control2 = control.Controls[control.Controls.Count - 1];
                result = new Size(control.Width, control2.Top + control2.Height + control2.Margin.Bottom);
            }
            else
            {
                result = control.Size;
            }
            return result;
        }
    }
}
