/*
 * Turns a report item into plain text by rendering it through an ITextRenderer into a
 * StringWriter, passing null as the third argument.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using System.IO;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;

	internal static class TextRendererExtensions
	{
		public static string RenderToString(this ITextRenderer renderer, IReportItem item)
		{
			var writer = new StringWriter();
			renderer.Render(writer, item, null);
			return writer.ToString();
		}
	}
}
