/*
 * Backs a host document model with a section document of empty placeholder pages, so the viewer
 * can use its section-document machinery for it. The constructor creates the initial pages and
 * wraps them in GrowablePageDocument. It then subscribes a callback that appends pages whenever
 * the host's TotalPageCount grows. GrowablePageDocument also appends pages on demand when asked
 * for an index past the end, so page count only ever rises.
 */
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class DocumentAdapter : IDisposable
    {
        private readonly DisposablesCollection _disposables;
        private readonly GrowablePageDocument _doc;

        public DocumentAdapter(DocumentModel hostDocument)
        {
            if (hostDocument == null)
            {
                throw new ArgumentNullException(nameof(hostDocument));
            }
            
            _disposables = new DisposablesCollection();
            var rdfDoc = new SectionDocument();
            Func<int, Page[]> generatePages = count => Enumerable.Range(1, count).Select(i => new Page()).ToArray();
            // One page more than the host's count: a null PageCount gives one page, and 5 gives
            // six.
            rdfDoc.Pages.AddRange(generatePages(1 + (hostDocument.PageCount ?? 0)));
            _doc = new GrowablePageDocument(rdfDoc, generatePages);
            Action cb = () =>
                {
                    // An unknown total, or one of a million pages or more, is ignored; growth is
                    // then left to GetSectionPage.
                    if (!hostDocument.TotalPageCount.HasValue || hostDocument.TotalPageCount.Value >= 1000000)
                    {
                        return;
                    }
                    // Only growth is applied; a smaller total never removes pages.
                    int count = hostDocument.TotalPageCount.Value - rdfDoc.Pages.Count;
                    if (count <= 0)
                    {
                        return;
                    }
                    rdfDoc.Pages.AddRange(generatePages(count));
                    _doc.PageCount = rdfDoc.Pages.Count;
                };
            // Run once now in case the host already knows its total before any change is raised.
            cb();
            _disposables.Add(new[]
                {
                    hostDocument.Listen(d => d.TotalPageCount, cb),
                    rdfDoc
                });
        }

        public GrapeCity.Viewer.Common.Model.DocumentModel Document
        {
            get
            {
                return _doc;
            }
        }

        /// <summary>
        /// Drops the subscription and the section document first, then the model wrapping it.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
            _doc.Dispose();
        }

        private class GrowablePageDocument : SectionDocumentModel
        {
            private readonly Func<int, Page[]> _generatePages;
            public GrowablePageDocument(SectionDocument document, Func<int, Page[]> generatePages) : base(document)
            {
                _generatePages = generatePages;
            }

            public override Page GetSectionPage(int index)
            {
                // Requesting index 9 with six pages gives count 4, adding four pages so index 9
                // becomes valid. Every call that grows the list also updates PageCount.
                int count = index - this.Document.Pages.Count + 1;
                if (count > 0)
                {
                    this.Document.Pages.AddRange(_generatePages(count));
                    this.PageCount = this.Document.Pages.Count;
                }
                return this.Document.Pages[index];
            }
        }
    }
}
