/*
 * Provides two top-docked panels for designer forms that stack child controls: RowPanel lays
 * children out with EqualWidthLayout, and StackPanel stacks them vertically with
 * VerticalStackLayout. Each reports a preferred size that matches its layout, so auto-sizing
 * parents can fit the panel around its visible children.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1403:FileMayOnlyContainASingleNamespace",
		Justification = "stylecop.json is configured, but it seems that SA1403 doesn't respect it.",
		Scope = "namespaceanddescendants", Target = "GrapeCity.ActiveReports.Design.Win.Internal")]
	internal class RowPanel : PanelEx
	{
		public RowPanel()
		{
			Padding = Padding.Empty;
			Dock = DockStyle.Top;
		}

		public override LayoutEngine LayoutEngine => EqualWidthLayout.Instance;

		public override Size GetPreferredSize(Size proposedSize)
		{
			// The row takes whatever width it is offered; only the height depends on the children.
			int totalWidth = proposedSize.Width;
			int totalHeight = 0;
			foreach (Control child in Controls)
			{
				if (child.Visible)
				{
					var cs = child.GetPreferredSize(proposedSize);
					// The larger of preferred and actual height is used; e.g. children of 20 px
					// with 3+3 margins and 24 px with no margin give 26.
					cs.Height = System.Math.Max(cs.Height, child.Height);
					totalHeight = System.Math.Max(totalHeight, cs.Height + child.Margin.Vertical);
				}
			}

			return new Size(totalWidth, totalHeight);
		}
	}

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1403:FileMayOnlyContainASingleNamespace",
		Justification = "stylecop.json is configured, but it seems that SA1403 doesn't respect it.",
		Scope = "namespaceanddescendants", Target = "GrapeCity.ActiveReports.Design.Win.Internal")]
	internal class StackPanel : PanelEx
	{
		public StackPanel()
		{
			Padding = Padding.Empty;
			Dock = DockStyle.Top;
		}

		public override LayoutEngine LayoutEngine => VerticalStackLayout.Instance;

		public override Size GetPreferredSize(Size proposedSize)
		{
			int totalWidth = 0;
			int totalHeight = 0;
			foreach (Control child in Controls)
			{
				if (child.Visible)
				{
					Size size = child.Size;
					// Auto-sized or docked children are measured against the offered width minus
					// their margins, with unlimited height; other children keep their current
					// Size.
					if (child.AutoSize || (child.Dock != DockStyle.None))
					{
						var requiredSize = new Size(proposedSize.Width - child.Margin.Horizontal, int.MaxValue);
						size = (child is DdrDesigner.ReportViewerWinForms.UI.ILayoutElement le) ? le.GetDesiredSize(requiredSize) : child.GetPreferredSize(requiredSize);
					}

					int width = size.Width + child.Margin.Horizontal;
					totalWidth = System.Math.Max(totalWidth, width);

					int height = size.Height + child.Margin.Vertical;
					// Heights add up while the width is that of the widest child, margins included
					// in both.
					totalHeight += height;
				}
			}

			return new Size(totalWidth, totalHeight);
		}
	}
}
