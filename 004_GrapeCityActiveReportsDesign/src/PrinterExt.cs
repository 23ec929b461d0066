/*
 * Extension methods convert paper kind, duplex and paper source values in both directions between
 * the GrapeCity printing enums and the System.Drawing.Printing enums. Each method is a plain
 * numeric cast, so the result is correct only if both enums use the same underlying numbers. No
 * range check is made, so an unmatched number passes through as an undefined member.
 */
using GCPrinting = GrapeCity.ActiveReports.Printing;
using GdiPrinting = System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Design
{
    internal static class PrinterExt
    {
        internal static GCPrinting.PaperKind ToCommon(this GdiPrinting.PaperKind paperKind)
        {
            return (GCPrinting.PaperKind)paperKind;
        }

        internal static GdiPrinting.PaperKind ToGdi(this GCPrinting.PaperKind paperKind)
        {
            return (GdiPrinting.PaperKind)paperKind;
        }

        /// <summary>
        /// Because the conversion goes by number, ToGdi followed by ToCommon always returns the
        /// starting value.
        /// </summary>
        internal static GdiPrinting.Duplex ToGdi(this GCPrinting.Duplex duplex)
        {
            return (GdiPrinting.Duplex)duplex;
        }

        internal static GCPrinting.Duplex ToCommon(this GdiPrinting.Duplex duplex)
        {
            return (GCPrinting.Duplex)duplex;
        }
        internal static GdiPrinting.PaperSourceKind ToGdi(this GCPrinting.PaperSourceKind paperSourceKind)
        {
            return (GdiPrinting.PaperSourceKind)paperSourceKind;
        }

        internal static GCPrinting.PaperSourceKind ToCommon(this GdiPrinting.PaperSourceKind paperSourceKind)
        {
            return (GCPrinting.PaperSourceKind)paperSourceKind;
        }
    }
}
