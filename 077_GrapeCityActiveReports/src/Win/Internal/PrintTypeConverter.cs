/*
 * Converts printing enums and value types between System.Drawing.Printing and the common
 * GrapeCity.ActiveReports.Printing model, as extension methods named ToCommon (GDI to common) and
 * ToGdi (common to GDI). Enum conversions are plain casts that keep the underlying number, so a
 * value maps to whichever member of the other enum has that number. The paper size, paper source
 * and margin converters copy names, sizes, kinds and margins into a new object of the other type.
 * Paper sizes pass Kind through the enum converter on the way in and carry RawKind on the way out.
 */
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class PrintTypeConverter
    {

        internal static PaperKind ToCommon(this System.Drawing.Printing.PaperKind kind)
        {
            return (PaperKind)kind;
        }

        internal static System.Drawing.Printing.PaperKind ToGdi(this PaperKind kind)
        {
            return (System.Drawing.Printing.PaperKind)kind;
        }

        internal static PaperSourceKind ToCommon(this System.Drawing.Printing.PaperSourceKind kind)
        {
            return (PaperSourceKind)kind;
        }

        internal static System.Drawing.Printing.Duplex ToGdi(this Duplex kind)
        {
            return (System.Drawing.Printing.Duplex)kind;
        }

        internal static PaperSize ToCommon(this System.Drawing.Printing.PaperSize paperSize)
        {
            return new PaperSize(paperSize.Kind.ToCommon(), paperSize.PaperName, paperSize.Width, paperSize.Height);
        }

        internal static System.Drawing.Printing.PaperSize ToGdi(this PaperSize paperSize)
        {
            return new System.Drawing.Printing.PaperSize(paperSize.PaperName, paperSize.Width, paperSize.Height) { RawKind = paperSize.RawKind };
        }

        internal static PaperSource ToCommon(this System.Drawing.Printing.PaperSource paperSource)
        {
            // The common kind is cast from RawKind rather than Kind, so raw source numbers that no
            // named member covers still pass through unchanged.
            return new PaperSource((PaperSourceKind)paperSource.RawKind, paperSource.SourceName);
        }

        internal static System.Drawing.Printing.PaperSource ToGdi(this PaperSource paperSource)
        {
            return new System.Drawing.Printing.PaperSource() { RawKind = paperSource.RawKind, SourceName = paperSource.SourceName };
        }

        internal static Margins ToCommon(this System.Drawing.Printing.Margins margins)
        {
            return new Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
        }

        internal static System.Drawing.Printing.Margins ToGdi(this Margins margins)
        {
            return new System.Drawing.Printing.Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
        }
    }
}
