/*
 * Renderer contract for an extended toolbar that draws the background, buttons and separators and
 * reports item spacing as an int.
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
