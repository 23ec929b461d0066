namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	/// <summary>
	/// A page's body, header or footer as the flow of its items.
	/// </summary>
	internal static class SectionRenderer
	{
		public static IEnumerable<OpenXmlElement> RenderBody(IBody body, PageRenderContext context, PageSetup page)
		{
			return LayoutRenderer.Render(FlowLayout.LayoutAsFlow(body.ReportItems, context.Cancel), context);
		}

		/// <summary>
		/// A header or footer; it ends with a paragraph, as Word needs.
		/// </summary>
		public static IEnumerable<OpenXmlElement> RenderSection(IEnumerable<IReportItem> items, PageRenderContext context, PageBase page, PageSetup pageSetup)
		{
			var elements = LayoutRenderer.Render(FlowLayout.LayoutAsFlow(items, context.Cancel), context).ToList();
			if (!(elements.LastOrDefault() is Paragraph))
				elements.Add(ParagraphFactory.EmptyParagraph("1"));
			return elements;
		}

		/// <summary>
		/// The elements, ending the export (OperationCanceledException) as soon as the token is cancelled.
		/// </summary>
		public static IEnumerable<OpenXmlElement> WithCancellation(this IEnumerable<OpenXmlElement> elements, CancellationToken cancel)
		{
			foreach (var element in elements)
			{
				cancel.ThrowIfCancellationRequested();
				yield return element;
			}
		}
	}
}
