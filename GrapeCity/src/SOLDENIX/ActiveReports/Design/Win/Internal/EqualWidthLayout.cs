/*
 * Provides two WinForms layout engines and a panel for each. EqualWidthLayout places the visible
 * children of a container in one row and gives each an equal share of the display width, though
 * auto-size children may take their preferred width instead. ColumnPanel uses that engine and
 * reports a preferred height equal to its tallest visible child plus margins. VerticalStackLayout
 * stacks visible children from top to bottom and stretches docked ones to the full width.
 * VerticalStackPanel uses that engine and reports the widest child and the sum of the child
 * heights. Both engines are shared singletons that keep no per-container state.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using Label = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class EqualWidthLayout : LayoutEngine
    {
        /// <summary>
        /// One instance serves every ColumnPanel, because the engine has no fields and reads
        /// everything from the container it is given.
        /// </summary>
        public static readonly EqualWidthLayout Instance = new EqualWidthLayout();
        private EqualWidthLayout()
        { }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            Control parent = (Control)container;
            var parentDisplayRectangle = parent.DisplayRectangle;
            Point next = parentDisplayRectangle.Location;
            // The visible children are collected once, so the count used for the share and the
            // loop below see the same set, and hidden children take no share of the width.
            var visibleControls = (from Control control in parent.Controls where control.Visible select control).ToArray();

            // Returning here also keeps the division on the next line from dividing by zero.
            if (!visibleControls.Any())
                return false;

            // Integer division drops the remainder. For example, 302 px over 3 children gives 100
            // px each and leaves 2 px unused at the right.
            int avgControlWidth = parentDisplayRectangle.Width / visibleControls.Count();
            // Despite its name, this is the total width the row would need if every auto-size
            // child took its preferred width plus margins and every other child took the equal
            // share. It decides below whether auto-size children may grow past their share.
            int autoSizeControlsAvgWidth = visibleControls.Sum(autoSizeControl =>
            {
                int result = avgControlWidth;
                if (autoSizeControl.AutoSize)
                    result = autoSizeControl.GetPreferredSize(parentDisplayRectangle.Size).Width + autoSizeControl.Margin.Horizontal;
                return result;
            });

            foreach (Control c in visibleControls)
            {
                // The cursor moves right by the left margin and down by the top margin. Y is reset
                // to the row top after each child, so top margins never accumulate.
                next.Offset(c.Margin.Left, c.Margin.Top);

                // The equal share includes the margins, so the control itself gets the share minus
                // its left and right margins.
                int availableWidth = avgControlWidth - c.Margin.Horizontal;
                int availableHeight = parentDisplayRectangle.Size.Height - c.Margin.Vertical;
                int preferredWidth = availableWidth;
                // If the whole row fits, an auto-size child is measured against the full row
                // width, so it may grow beyond its share. For example, a row of 300 has three
                // shares of 100; if the total is 260, an auto-size label is offered 300.
                if (c.AutoSize && autoSizeControlsAvgWidth < parentDisplayRectangle.Size.Width)
                    preferredWidth = parentDisplayRectangle.Size.Width;

                var preferredSize = c.GetPreferredSize(new Size(preferredWidth, availableHeight));

                // Only auto-size children take their preferred width, capped at the width offered.
                // Other children keep their full share, while the height is always capped at what
                // is available.
                if (c.AutoSize)
                    availableWidth = Math.Min(preferredSize.Width, preferredWidth);
                availableHeight = Math.Min(preferredSize.Height, availableHeight);

                Size size = new Size(availableWidth, availableHeight);
                c.SetBounds(next.X, next.Y, size.Width, size.Height);
                // The width is read back after SetBounds, so the cursor advances by the width the
                // control actually accepted.
                next.X += c.Width + c.Margin.Right;
                next.Y = parentDisplayRectangle.Y;
            }

            // Returning false means the container's parent is not asked to lay itself out again.
            return false;
        }
    }

    internal class ColumnPanel : PanelEx
    {
        public ColumnPanel()
            : base()
        {
            this.Padding = Padding.Empty;
            this.Dock = DockStyle.Top;
        }

        public override LayoutEngine LayoutEngine
        {
            get { return EqualWidthLayout.Instance; }
        }

        /// <summary>
        /// The width is passed through unchanged. The height is that of the tallest visible child,
        /// including its vertical margins.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            int width = proposedSize.Width;
            int height = 0;

            foreach (Control c in Controls)
            {
                if (!c.Visible)
                    continue;

                var result = c.GetPreferredSize(proposedSize);
                // A child's current height wins over its preferred height when it is taller, so
                // the panel never shrinks below a child that is already bigger.
                result.Height = Math.Max(result.Height, c.Height);
                height = Math.Max(height, result.Height + c.Margin.Vertical);
            }

            return new Size(width, height);
        }
    }

    internal sealed class VerticalStackLayout : LayoutEngine
    {
        /// <summary>
        /// This is a stateless singleton shared by every VerticalStackPanel.
        /// </summary>
        public static readonly VerticalStackLayout Instance = new VerticalStackLayout();

        private VerticalStackLayout()
        { }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            Control parent = (Control)container;
            var parentDisplayRectangle = parent.DisplayRectangle;
            Point next = parentDisplayRectangle.Location;

            foreach (Control c in parent.Controls)
            {
                if (c.Visible == false)
                    continue;

                var size = c.Size;
                int width = parentDisplayRectangle.Size.Width - c.Margin.Horizontal;
                // The remaining height is computed from the cursor before this child's top margin
                // is added, and it subtracts the cursor's absolute Y.
                int height = parentDisplayRectangle.Size.Height - c.Margin.Vertical - next.Y;
                next.Offset(c.Margin.Left, c.Margin.Top);
                var availableSize = new Size(width, height);
                // Children that implement ILayoutElement report their size through GetDesiredSize,
                // and all others through GetPreferredSize.
                Size preferredSize = c is ILayoutElement ? ((ILayoutElement)c).GetDesiredSize(availableSize) : c.GetPreferredSize(availableSize);

                if (c.Dock == DockStyle.Top)
                {
                    // A top-docked child always gets the full width. An auto-size one keeps its
                    // preferred height even past the remaining space, while the others are capped
                    // at it.
                    int availableHeight = c.AutoSize ? preferredSize.Height : Math.Min(preferredSize.Height, height);
                    size = new Size(width, availableHeight);
                }
                else if (c.Dock == DockStyle.Fill)
                {
                    var controlWidth = width;
                    // A fill-docked child takes all of the remaining width and height.
                    size = new Size(controlWidth, height);
                }
                else if (c.AutoSize)
                {
                    // An undocked auto-size child gets its preferred size. An undocked fixed child
                    // keeps the Size it already had.
                    size = new Size(preferredSize.Width, preferredSize.Height);
                }

                c.SetBounds(next.X, next.Y, size.Width, size.Height);
                next.X = parentDisplayRectangle.X;
                // The next child starts below this one's actual height plus its bottom margin,
                // back at the left edge.
                next.Y += c.Height + c.Margin.Bottom;
            }

            return false;
        }
    }

    internal class VerticalStackPanel : PanelEx
    {
        public VerticalStackPanel()
            : base()
        {
            this.Padding = Padding.Empty;
            this.Dock = DockStyle.Top;
        }

        public override LayoutEngine LayoutEngine
        {
            get { return VerticalStackLayout.Instance; }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            int width = 0;
            int height = 0;

            foreach (Control c in Controls)
            {
                if (!c.Visible)
                    continue;

                var size = c.Size;
                // Fixed, undocked children count at their current size. The others are measured
                // with unlimited height, so their full preferred height adds to the total.
                if (c.AutoSize || c.Dock != DockStyle.None)
                {
                    var availableSize = new Size(proposedSize.Width - c.Margin.Horizontal, int.MaxValue);
                    size = c is ILayoutElement ? ((ILayoutElement)c).GetDesiredSize(availableSize) : c.GetPreferredSize(availableSize);
                }

                // The width is that of the widest child, margins included, while the heights and
                // vertical margins are summed.
                int curWidth = size.Width + c.Margin.Horizontal;
                width = Math.Max(width, curWidth);
                int curHeight = size.Height + c.Margin.Vertical;
                height += curHeight;
            }

            return new Size(width, height);
        }
    }
}
