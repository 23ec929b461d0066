/*
 * Abstract paper provider that a printer delegates to for the default and current paper size, the
 * available sizes, and paper width and height; subclasses may keep _defaultPaperSize.
 */
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal abstract  class PrinterImplBase
    {
        protected PaperSize _defaultPaperSize;

        public abstract PaperSize DefaultPaperSize { get; }
        public abstract PrinterSettings.PaperSizeCollection PaperSizes { get; }

        public abstract float PaperWidth { get; }
        public abstract float PaperHeight { get; }

        public abstract PaperSize PaperSize { get; set; }
    }

}
