/*
 * Stacks visible child controls top to bottom. The panel's size estimate and its layout engine
 * follow matching rules: each child's margins are added around it, and hidden children are
 * skipped. The single shared engine instance carries no state between calls, and the panel reports
 * a height equal to the sum of its visible children's heights plus their vertical margins.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class VerticalStackPanel : PanelEx
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VerticalStackPanel"/> class.
    /// </summary>
    public VerticalStackPanel()
    {
        Padding = Padding.Empty;
        Dock = DockStyle.Top;
    }

	/// <inheritdoc />
	public override LayoutEngine LayoutEngine => VerticalStackLayout.Instance;

	/// <inheritdoc />
	public override Size GetPreferredSize(Size proposedSize)
	{
		int width = 0;
		int height = 0;

		foreach (Control control in Controls)
		{
			if (!control.Visible)
				continue;

			var preferredSize = control.Size;
			// Children that are neither auto-sized nor docked keep their current Size. Others are
			// measured against the offered width minus their horizontal margins. For example, a
			// width of 200 with margins of 5 and 5 measures at 190, and the height is left
			// unbounded.
			if (control.AutoSize || control.Dock != DockStyle.None)
			{
				var maxSize = new Size(proposedSize.Width - control.Margin.Horizontal, int.MaxValue);
				preferredSize = control is ILayoutElement layoutElement
					? layoutElement.GetDesiredSize(maxSize)
					: control.GetPreferredSize(maxSize);
			}

			var controlWidth = preferredSize.Width + control.Margin.Horizontal;
			width = Math.Max(width, controlWidth);

			var controlHeight = preferredSize.Height + control.Margin.Vertical;
			height += controlHeight;
		}

		return new Size(width, height);
	}
}

/// <summary>
/// Specifies layout engine for the <see cref="VerticalStackPanel"/> class.
/// </summary>
internal sealed class VerticalStackLayout : LayoutEngine
{
    public static readonly VerticalStackLayout Instance = new();

	private VerticalStackLayout() {}

	/// <inheritdoc />
	public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
    {
		var content = (Control)container;
		var clientRectangle = content.DisplayRectangle;
		var location = clientRectangle.Location;

		foreach (Control control in content.Controls)
		{
			if (!control.Visible)
				continue;

			var newBounds = control.Size;
			var newAvailableWidth = clientRectangle.Size.Width - control.Margin.Horizontal;
			// This is the height left below the current position after this control's vertical
			// margins.
			var newAvailableHeight = clientRectangle.Size.Height - control.Margin.Vertical - location.Y;

			location.Offset(control.Margin.Left, control.Margin.Top);
			var newProposedSize = new Size(newAvailableWidth, newAvailableHeight);
			Size preferredSize;

			if (control is ILayoutElement layoutElement)
				preferredSize = layoutElement.GetDesiredSize(newProposedSize);
			else
				preferredSize = control.GetPreferredSize(newProposedSize);

			// Top-docked controls stretch to the full width; their height is the preferred height,
			// clamped to the remaining height unless AutoSize is set. Fill takes all the remaining
			// space. An undocked auto-size control gets its preferred size, and any other control
			// keeps its current size.
			if (control.Dock == DockStyle.Top)
			{
				var availableH = control.AutoSize
					? preferredSize.Height
					: Math.Min(preferredSize.Height, newAvailableHeight);
				newBounds = new Size(newAvailableWidth, availableH);
			}
			else if (control.Dock == DockStyle.Fill)
			{
				// newAvailableHeight already accounts for location.Y.
				newBounds = new Size(newAvailableWidth, newAvailableHeight);
			}
			else if (control.AutoSize)
			{
				newBounds = new Size(preferredSize.Width, preferredSize.Height);
			}

			control.SetBounds(location.X, location.Y, newBounds.Width, newBounds.Height);

			location.X = clientRectangle.X;
			// X returns to the left edge, and the next control starts below this one's actual
			// Height plus its bottom margin.
			location.Y += control.Height + control.Margin.Bottom;
		}

		// Returning false tells the parent container it does not need to lay itself out again.
		return false;
    }
}
