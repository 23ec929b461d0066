using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides additional event data for the <see cref="ActiveReports.Printing.Printer.PrintPage"/> event.
    /// </summary>
    public class PrintPageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPageEventArgs"/> class.
        /// </summary>
        /// <param name="graphics">The graphics which page will be printed on.</param>
        /// <param name="marginBounds">The rectangle inside margins where content is printed.</param>
        /// <param name="pageBounds">The rectangle of a page to print.</param>
        /// <param name="pageSettings">The page settings.</param>
        public PrintPageEventArgs(
            object graphics, Rectangle marginBounds, Rectangle pageBounds, IPageSettings pageSettings)
        {
            // Graphics is typed as object, so handlers must cast it to the drawing surface the
            // device supplies.
            Graphics = graphics;
            MarginBounds = marginBounds;
            PageBounds = pageBounds;
            PageSettings = pageSettings;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the print job.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets graphics used to paint a page.
        /// </summary>
        public object Graphics { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the rendered page is not the last one.
        /// </summary>
        public bool HasMorePages { get; set; }

        /// <summary>
        /// Gets the rectangle in which the margins are set.
        /// </summary>
        public Rectangle MarginBounds { get; }

        /// <summary>
        /// Gets the rectangle of a page to print.
        /// </summary>
        public Rectangle PageBounds { get; }

        /// <summary>
        /// Gets the page settings.
        /// </summary>
        public IPageSettings PageSettings { get; }
    }
}
