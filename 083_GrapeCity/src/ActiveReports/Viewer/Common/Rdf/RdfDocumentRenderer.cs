/*
 * Serves section document pages to the viewer as page views, building each view on demand from a
 * page index through a stored delegate. The factory builds regular views from the document's pages
 * and settings, while CreateAnno builds anchored views from the model's section pages.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdf
{
	internal sealed class RdfDocumentRenderer : IDocumentRenderer
	{
		public static IDocumentRenderer CreateAnnoRenderer(SectionDocumentModel model)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));
			return new RdfDocumentRenderer(index => SectionPageView.CreateAnno(model.GetSectionPage(index)));
		}

		private RdfDocumentRenderer(Func<int, PageView> render)
		{
			_render = render;
		}

		/// <summary>
		/// No page count is reported, so null is returned.
		/// </summary>
		public int? PageCount => null;

		/// <summary>
		/// Each call builds a new page view, and nothing is cached.
		/// </summary>
		public PageView RenderPage(int index) => _render(index);

		public sealed class Factory : IDocumentRendererFactory
		{
			public IDocumentRenderer Create(IApplicationContext context, GrapeCity.Viewer.Common.Model.DocumentModel document)
			{
				if (document == null)
					throw new ArgumentNullException(nameof(document));
				// Any other model type is rejected with an ArgumentException.
				if (!(document is SectionDocumentModel model))
					throw new ArgumentException("Expected RdfDocumentModel document");
				var doc = model.Document;
				return new RdfDocumentRenderer(index => SectionPageView.Create(doc.Pages[index], doc.CompatibilityMode, doc.LineBreaking, model.FontsFactory));
			}

			/// <summary>
			/// The device kind is ignored.
			/// </summary>
			public IDocumentRenderer Create(IApplicationContext context, GrapeCity.Viewer.Common.Model.DocumentModel document, DeviceKind device)
				=> Create(context, document);
		}

		private readonly Func<int, PageView> _render;
	}
}
