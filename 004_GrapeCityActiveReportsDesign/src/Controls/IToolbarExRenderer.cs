/*
 * Draws a toolbar's background, buttons and separators, and reports the spacing placed between
 * items.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal interface IToolbarExRenderer
	{
		void RenderToolbarBackground(ToolbarExRenderArgs e);
		void RenderToolbarButton(ToolbarExItemRenderArgs e);
		void RenderSeparator(ToolbarExItemRenderArgs e);

		int ItemSpacing { get; }
	}
}
