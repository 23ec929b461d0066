/*
 * Tests whether two document spans, given as offset and length, overlap.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class SpanIntersectionExtensions
    {
        internal static bool IsIntersected(this DocumentSpan firstSpan, DocumentSpan secondSpan)
        {
            if (firstSpan == null || secondSpan == null)
            {
                return false;
            }

            var firstSpanStart = firstSpan.Offset;
            var firstSpanEnd = firstSpan.Offset + firstSpan.Length;

            var secondSpanStart = secondSpan.Offset;
            var secondSpanEnd = secondSpan.Offset + secondSpan.Length;

            // Both ends are inclusive, so spans that only touch count as intersecting. For
            // example, offset 0 length 5 and offset 5 length 3 give 5 <= 5, which is true. A null
            // span is never intersecting.
            return firstSpanStart <= secondSpanEnd && secondSpanStart <= firstSpanEnd;
        }
    }

}
