using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Extension methods for the <see cref="ILayoutPage"/>.
    /// </summary>
    public static class LayoutPageExtensions
    {
        /// <summary>
        /// Computes bounding rectangle for a layout area on a page by the specific evaluation point (page top or bottom).
        /// This bounding area available for evaluation of page header/footer report item.
        /// </summary>
        /// <param name="page">Laid out page.</param>
        /// <param name="evalPosition">Evaluation position of page header/footer report item(top or bottom).</param>
        /// <param name="excludeMargins">Return area without margins.</param>
        public static RectangleF CalculateEvaluationBounds(this ILayoutPage page, EvalPosition evalPosition = EvalPosition.Bottom, bool excludeMargins = false)
        {
            // This method only works for pages of the concrete internal LayoutPage type. Any other
            // ILayoutPage throws InvalidCastException.
            var currentPage = (GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutPage)page;
            // The lengths here are constants in the same units as the page size. Bottom evaluation
            // starts 1440 above the page height, while top evaluation starts at 360 plus rowIndex.
            var y = evalPosition == EvalPosition.Bottom
                ? currentPage.Height - 1440f
                : 360f + currentPage.rowIndex;
            var x = currentPage.columnIndex;
            // The width is the page width less the columnIndex and sectionIndex offsets, and it is
            // not reduced when margins are excluded.
            var width = currentPage.Width - currentPage.columnIndex - currentPage.sectionIndex;

            // Only x and y move when margins are excluded. A bottom position also subtracts
            // layoutIndex.
            if (excludeMargins)
            {
                y -= currentPage.rowIndex;
                if (evalPosition == EvalPosition.Bottom)
                {
                    y -= currentPage.layoutIndex;
                }

                x = 0;
            }

            // The y value is clamped so that a small page can never produce a negative origin.
            if (y <= 0)
            {
                y = 0;
            }

            // The band height is always 720, whatever the page size.
            return new RectangleF(x, y, width, 720f);
        }
    }
}
