using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// LayoutManager is responsible for laying out a series of editor controls.
    /// It takes responsibility for its sizing and layout using the layout container mechanism provided
    /// by WinForms.
    /// </summary>
    /// <remarks>
    /// Controls are layed out in the Z-Order, top to bottom.
    /// </remarks>
    internal sealed class StackLayoutManager : Component
    {
        #region Constructors

        public StackLayoutManager(ScrollableControl layoutContainer, IServiceProvider serviceProvider)
        {
            ControlRendering = new ControlRendering(serviceProvider, null);
            LayoutContainer = layoutContainer ?? throw new ArgumentNullException(nameof(layoutContainer));
            Direction = StackLayoutDirection.Vertical;

            AttachEvents();
        }
        #endregion

        #region Cleanup

        /// <summary>
        /// Detaching stops the container from invoking this manager after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DetachEvents();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Event handling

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

        #endregion

        #region Public properties

        public ScrollableControl LayoutContainer { get; }

        public StackLayoutDirection Direction { get; set; }

        public IControlRendering ControlRendering { get; }

        #endregion

        #region Layout Container

        /// <summary>
        /// Layout container - each of the ILayoutElements in the series duly
        /// implements ILayoutElement and responds appropriately.
        /// </summary>
        /// <remarks>
        /// Layout - moves and sizes the controls in their required positions.
        /// </remarks>
        private void OnLayoutContainer_LayoutHandler(object sender, LayoutEventArgs e)
        {
            // Layout of the container is suspended while the children move, and it is performed
            // once when suspension ends.
            using (new SuspendLayoutTransaction(LayoutContainer, true))
            {
                int width = LayoutContainer.ClientRectangle.Width;
                // Only vertical stacking is laid out; any other direction leaves the children
                // where they are.
                if (Direction != StackLayoutDirection.Vertical)
                {
                    return;
                }
                // Starting at minus the scroll offset shifts every child up by the scrolled
                // amount.
                int top = -LayoutContainer.VerticalScroll.Value;
                Control.ControlCollection collection = LayoutContainer.Controls;
                Control previous = null;
                foreach (Control ctl in collection)
                {
                    using (new SuspendLayoutTransaction(ctl, true))
                    {
                        Size desiredSize = GetDesiredSize(ctl);
                        int gap = LayoutUtils.GetGap(ControlRendering, previous, ctl);
                        top += gap;
                        int indention = LayoutUtils.GetIndention(ControlRendering, ctl);
                        // Every control spans the rest of the client width after its indent.
                        ctl.SetBounds(indention, top, width - indention, desiredSize.Height);
                        var tableLayout = ctl as TableLayoutContainer;
                        if (tableLayout is not null)
                        {
                            // A docked control would be resized by the parent's dock layout,
                            // overriding the bounds set here.
                            tableLayout.Dock = DockStyle.None;
                        }
                    }

                    // The height is measured again after SetBounds, because a layout element may
                    // need a different height at its new width.
                    top += GetHeight(ctl);
                    previous = ctl;
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Return the height of the control.
        /// </summary>
        /// <param name="ctl">Control from which to return the height.</param>
        /// <returns>The control height.</returns>
        private int GetHeight(Control ctl)
        {
            // Only the height is adjusted, so the position and width already set are kept.
            if (ctl is ILayoutElement element)
            {
                Size desiredSize = element.GetDesiredSize(LayoutContainer.Size);
                if (desiredSize.Height != ctl.Height)
                {
                    ctl.SetBounds(ctl.Left, ctl.Top, ctl.Width, desiredSize.Height, BoundsSpecified.Height);
                }
            }

            return ctl.Height;
        }

        /// <summary>
        /// Returns the desired size for the control.
        /// </summary>
        /// <param name="ctl">Control for which to return the desired size.</param>
        /// <returns>The control size.</returns>
        private Size GetDesiredSize(Control ctl)
        {
            Size desiredSize;
            if (ctl is ILayoutElement layoutElement)
            {
                desiredSize = layoutElement.GetDesiredSize(LayoutContainer.Size);
            }
            else if (ctl.Controls.Count > 0)
            {
                // Assumes the last child in the collection is the lowest. Example: Top 40, Height
                // 20 and Margin.Bottom 3 give a height of 63.
                Control child = ctl.Controls[ctl.Controls.Count - 1];
                desiredSize = new Size(ctl.Width, child.Top + child.Height + child.Margin.Bottom);
            }
            else
            {
                desiredSize = ctl.Size;
            }

            return desiredSize;
        }
        #endregion
    }
}
