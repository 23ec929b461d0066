
/*
 * Renderer contract for the extended toolbar: it paints the background, buttons and separators and
 * gives the spacing between items.
 */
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
