/*
 * Adds a helper that renders a report item through a text renderer into a StringWriter and returns
 * the collected text as a string.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.IO;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx;

internal static class TextRendererExtensions
{
    public static string RenderToString(this ITextRenderer renderer, IReportItem item)
    {
        var writer = new StringWriter();
        renderer.Render(writer, item, null);
        return writer.ToString();
    }
}
