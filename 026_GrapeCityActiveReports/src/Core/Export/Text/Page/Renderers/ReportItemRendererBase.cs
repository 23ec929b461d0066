using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
    internal abstract class ReportItemRendererBase
        : IXmlDataRenderer, IRenderer
    {
        public abstract DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem);

        /// <summary>
        /// Finds the result by rendering into a throwaway string writer, so the real output stays
        /// untouched; this costs a full render of the item.
        /// </summary>
        public virtual DataElementOutputResults GetRenderResultHint(XmlExportContext context, IReportItem reportItem)
        {
            // Stub implementation to simulate rendering
            var stringWriter = new StringWriter();
            var textWriter = new TextXmlWriter(stringWriter, false);

            // We need to make a "stub" context to simulate rendering and get a result for output.
            var contextStub = new XmlExportContext(textWriter, context.XmlExportSettings, context.Cancel);

            return Render(contextStub, reportItem);
        }
    }
}
