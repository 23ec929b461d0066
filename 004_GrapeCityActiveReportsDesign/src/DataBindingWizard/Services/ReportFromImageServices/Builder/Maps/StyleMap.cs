using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Maps
{
    /// <summary>
    /// Finds the recognised style of a piece of text (written from its caller, OcrBuilderBase.ApplyStyle):
    /// each style of the result lists the spans of the document text it covers; a span takes the style
    /// whose span range holds its start, the most confident one where several do.
    /// </summary>
    internal sealed class StyleMap
    {
        private readonly IList<DocumentStyle> _styles;

        public StyleMap(ReportImageOcrResult reportImageOcrResult)
        {
            _styles = reportImageOcrResult?.Styles ?? (IList<DocumentStyle>)new List<DocumentStyle>();
        }

        /// <summary>
        /// The style of the text at the span, or null when no style covers it.
        /// </summary>
        public DocumentStyle GetValue(DocumentSpan span)
        {
            if (span == null)
            {
                return null;
            }

            return _styles
                .Where(style => style.Spans.Any(s => span.Offset >= s.Offset && span.Offset < s.Offset + s.Length))
                .OrderByDescending(style => style.Confidence)
                .FirstOrDefault();
        }
    }
}
