/*
 * Reports whether two text spans, each given as an offset plus a length, overlap; a null span
 * never overlaps anything.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Tools;

internal static class OcrSpanExtensions
{
    internal static bool IsIntersected(this DocumentSpan firstSpan, DocumentSpan secondSpan)
    {
        if (firstSpan == null || secondSpan == null)
            return false;

        var firstSpanStart = firstSpan.Offset;
        var firstSpanEnd = firstSpan.Offset + firstSpan.Length;
        var secondSpanStart = secondSpan.Offset;
        var secondSpanEnd = secondSpan.Offset + secondSpan.Length;

        // Span ends are compared as inclusive, so spans that only touch, such as offset 0 length 5
        // and offset 5 length 3, count as intersected.
        var notIntersects = firstSpanStart > secondSpanEnd || secondSpanStart > firstSpanEnd;
        return !notIntersects;
    }
}
