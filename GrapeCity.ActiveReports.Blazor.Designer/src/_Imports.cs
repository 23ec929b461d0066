/*
 * Imports Blazor, JS interop and the designer and viewer namespaces, and declares a component that
 * renders nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using GrapeCity.ActiveReports.Blazor.Designer;
using GrapeCity.ActiveReports.Blazor.Viewer;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  public class _Imports: ComponentBase
  {
    /// <summary>
    /// Adds no frames to the builder, so any instance of this component renders no markup.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }
  }
}
