using GrapeCity.ActiveReports.Blazor.Designer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DesignerHost
{
    /// <summary>The host page: the report designer component filling the window.</summary>
    public class DesignerPage : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Report designer</title></head>\n<body style=\"margin:0\">\n");
            builder.OpenComponent<ReportDesigner>(1);
            builder.AddComponentParameter(2, nameof(ReportDesigner.Height), "100vh");
            builder.AddComponentParameter(3, nameof(ReportDesigner.Width), "100%");
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\n</body></html>\n");
        }
    }
}
