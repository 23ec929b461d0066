/*
 * Decides whether a DesignPaperSize matches a width and height after rounding all of them to a
 * shared granularity. If the paper's width was entered in millimeters, values are compared as
 * whole millimeters; otherwise they are compared as hundredths of an inch, so 8.5 in and 8.504 in
 * both give 850. An empty name skips the name check.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class PaperSizeComparer
    {
        private static readonly System.Func<Length, int> MmComparable = (l) => (int)System.Math.Round(l.ToMillimeters());
        private static readonly System.Func<Length, int> InchComparable = (l) => (int)System.Math.Round(l.ToInches() * 100);

        public static bool CompareSizes(string designPaperSizeName, DesignPaperSize paperSize, Length width, Length height)
        {
            var sizeHasSameName = string.IsNullOrEmpty(designPaperSizeName) || paperSize.Name == designPaperSizeName;
            var unitsComparable = paperSize.Width.OriginalUnit == Length.Unit.Millimeters ? MmComparable : InchComparable;
            return unitsComparable(paperSize.Width) == unitsComparable(width) && unitsComparable(paperSize.Height) == unitsComparable(height) && sizeHasSameName;
        }
    }
}
