/*
 * Converts a document-side PaddingEx into the RText padding type by copying its left, top, right
 * and bottom values in that order.
 */
using RTextPadding = GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text.RText.PaddingEx;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document
{
    public static  class PaddingExtension
    {
        public static RTextPadding ToGdiPadding(this PaddingEx padding)
        {
            return new RTextPadding(padding.Left, padding.Top, padding.Right, padding.Bottom);
        }
    }
}
