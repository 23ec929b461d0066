using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.AR.Printing;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Win.Printing
{
    /// <summary>
    /// Provides a method for controlling aspects of printing using the Win Forms System.Drawing.Printing namespace.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class WinPrinterExtensions
    {
        /// <summary>
        /// Gets the Win Forms <see cref="IWinPrinter"/> instance associated with the <see cref="Printer"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IWinPrinter GetWinPrinter(this GrapeCity.ActiveReports.Printing.Printer printer) => printer.WinPrinter;
    }
}
