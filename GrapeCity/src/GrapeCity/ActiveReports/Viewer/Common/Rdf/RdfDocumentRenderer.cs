/*
 * Turns section-report pages into viewer page views on demand. Each renderer wraps a function from
 * page index to PageView, and RenderPage calls it. The nested Factory builds a renderer for
 * ordinary pages from a SectionDocumentModel. CreateAnnoRenderer builds one that draws a model's
 * annotation views instead. PageCount is null, so callers cannot learn the page count from a
 * renderer.
 */
using System;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdf
{
    internal sealed class RdfDocumentRenderer : IDocumentRenderer
    {
        public static IDocumentRenderer CreateAnnoRenderer(SectionDocumentModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            // Each call looks up the section page at render time and builds an annotation view
            // from it, so nothing is precomputed.
            return new RdfDocumentRenderer(index => SectionPageView.CreateAnno(model.GetSectionPage(index)));
        }

        private readonly Func<int, PageView> _render;
        private RdfDocumentRenderer(Func<int, PageView> render)
        {
            _render = render;
        }

        public int? PageCount => null;

        public PageView RenderPage(int index)
        {
            return _render(index);
        }

        public sealed class Factory : IDocumentRendererFactory
        {
            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
            {
                if (document == null)
                {
                    throw new ArgumentNullException(nameof(document));
                }

                // Only section document models are accepted; any other DocumentModel is rejected
                // before the cast below.
                if (!(document is SectionDocumentModel))
                {
                    throw new ArgumentException("Expected RdfDocumentModel document");
                }

                var model = (SectionDocumentModel)document;
                // The document is read once here and captured with the model, so every later
                // RenderPage uses its compatibility mode, its line-breaking setting and the
                // model's lazily built fonts factory.
                var doc = model.Document;

                return new RdfDocumentRenderer(index =>
                    SectionPageView.Create(doc.Pages[index], doc.CompatibilityMode, doc.LineBreaking, model.FontsFactory));
            }

            /// <summary>
            /// The device kind is ignored, so this renders exactly as the two-argument overload
            /// does.
            /// </summary>
            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device)
            {
                return Create(context, document);
            }
        }
    }
}
