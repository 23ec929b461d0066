/*
 * Renders a report item through a text renderer into a StringWriter and returns the collected
 * text; GetPageData uses it to capture page text.
 */
using System.IO;

using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class TextRendererExtensions
	{
		public static string RenderToString(this ITextRenderer renderer, IReportItem item)
		{
			var sw = new StringWriter();
			renderer.Render(sw, item, null);
			return sw.ToString();
		}
	}
}
