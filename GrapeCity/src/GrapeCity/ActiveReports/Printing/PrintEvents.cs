using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides data for the BeginPrint, EndPrint events.
    /// </summary>
    public class PrintEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintEventArgs"/> class.
        /// </summary>
        public PrintEventArgs()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintEventArgs"/> class.
        /// </summary>
        /// <param name="printAction">
        /// Indicates whether this print event occurs before printing begins, or after the printing process has already completed.
        /// </param>
        public PrintEventArgs(PrintAction printAction)
        {
            // PrintAction is read-only and can only be set through this constructor. The
            // parameterless constructor leaves it at the enum's default value.
            this.PrintAction = printAction;
        }

        /// <summary>
        /// Gets a value indicating whether this print event occurs before printing begins, or after the printing process has already completed.
        /// </summary>
        public PrintAction PrintAction { get; }
    }

    /// <summary>
    /// Provides data for the PrintPage event.
    /// </summary>
    public class PrintPageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPageEventArgs"/> class.
        /// </summary>
        public PrintPageEventArgs(object graphics, Rectangle marginBounds, Rectangle pageBounds, IPageSettings pageSettings)
        {
            // Graphics is typed as object so that these arguments do not depend on
            // System.Drawing.Graphics. Handlers must cast it to the surface type the printer
            // supplies.
            this.Graphics = graphics;
            this.MarginBounds = marginBounds;
            this.PageBounds = pageBounds;
            this.PageSettings = pageSettings;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the print job.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the graphics used to paint the document page.
        /// </summary>
        public object Graphics { get; }

        /// <summary>
        /// Gets or sets a value indicating whether an additional page should be printed.
        /// </summary>
        public bool HasMorePages { get; set; }

        /// <summary>
        /// Gets the area within the margins of the page used for controlling the print area.
        /// </summary>
        public Rectangle MarginBounds { get; }

        /// <summary>
        /// Gets the entire page used for controlling the print area.
        /// </summary>
        public Rectangle PageBounds { get; }

        /// <summary>
        /// Gets the page settings for the page to print.
        /// </summary>
        public IPageSettings PageSettings { get; }
    }

    /// <summary>
    /// Provides data for the <see cref="Printer.QueryPageSettings"/> event.
    /// </summary>
    public class QueryPageSettingsEventArgs : PrintEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryPageSettingsEventArgs"/> class.
        /// </summary>
        /// <param name="pageSettings">The page settings.</param>
        public QueryPageSettingsEventArgs(IPageSettings pageSettings)
        {
            // This constructor leaves PrintAction at its default value, because the base
            // parameterless constructor is chained implicitly.
            this.PageSettings = pageSettings;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryPageSettingsEventArgs"/> class with the
        /// specified print action.
        /// </summary>
        /// <param name="pageSettings">The page settings.</param>
        /// <param name="printAction">The print action.</param>
        public QueryPageSettingsEventArgs(IPageSettings pageSettings, PrintAction printAction) : base(printAction)
        {
            this.PageSettings = pageSettings;
        }

        /// <summary>
        /// Returns or sets the printer's page settings.
        /// </summary>
        public IPageSettings PageSettings
        {
            // Unlike the base class properties, this one is settable, so a handler can replace the
            // page settings object as a whole.
            get;
            set;
        }
    }
}
