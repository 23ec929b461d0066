/*
 * Writes point-unit padding strings onto a Style's four sides; the one-value overload passes its
 * number to all four, so 2 gives "2pt" on each side.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class PaddingExtensions
    {
        /// <summary>
        /// The order is left, right, top, bottom, so (2, 2, 4, 2) gives a 4pt top.
        /// </summary>
        public static void SetPaddings(this Style style, int left, int right, int top, int bottom)
        {
            style.PaddingLeft = $"{left}pt";
            style.PaddingRight = $"{right}pt";
            style.PaddingTop = $"{top}pt";
            style.PaddingBottom = $"{bottom}pt";
        }

        public static void SetPaddings(this Style style, int padding)
        {
            SetPaddings(style, padding, padding, padding, padding);
        }
    }
}
