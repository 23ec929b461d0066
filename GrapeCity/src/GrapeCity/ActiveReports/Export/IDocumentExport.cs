using System.IO;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export.Html;

namespace GrapeCity.ActiveReports.Export
{
    /// <summary>
    /// An export of a section document (PDF, Excel, text, TIFF, RTF ...) to a file, a stream or an HTML output;
    /// a page range such as "1-3,5" limits the pages exported.
    /// </summary>
    public interface IDocumentExport
    {
        void Export(SectionDocument document, string filePath);
        void Export(SectionDocument document, string filePath, string pageRange);
        void Export(SectionDocument document, Stream stream);
        void Export(SectionDocument document, Stream stream, string pageRange);
        void Export(SectionDocument document, IOutputHtml outputHandler, string pageRange);
    }
}
