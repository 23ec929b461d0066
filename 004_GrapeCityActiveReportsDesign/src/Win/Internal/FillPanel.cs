/*
 * A top-docked panel whose children are arranged by EqualWidthLayout. Its preferred height is the
 * height of its tallest visible child, and it takes whatever width it is offered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class FillPanel : PanelEx
{
    public FillPanel()
    {
        Padding = Padding.Empty;
        Dock = DockStyle.Top;
    }

    override public LayoutEngine LayoutEngine => EqualWidthLayout.Instance;

    public override Size GetPreferredSize(Size proposedSize)
    {
        var width = proposedSize.Width;
        var height = 0;

        foreach (Control control in Controls)
        {
            var isVisible = control.Visible;

            if (isVisible)
            {
                var preferredSize = control.GetPreferredSize(proposedSize);
                // A child's current Height is used when it is larger than its preferred height.
                // For example, a child preferring 20 but 24 high, with margins 3 and 3, makes this
                // panel 30 high. Hidden children add nothing, so with none visible the height is
                // 0.
                preferredSize.Height = Math.Max(preferredSize.Height, control.Height);
                height = Math.Max(height, preferredSize.Height + control.Margin.Vertical);
            }
        }

        return new Size(width, height);
    }
}
