using System.ComponentModel;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Printing
{

    /// <summary>
    /// Exposes the members used to report printing progress.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IStatusDialogController
    {
        /// <summary>
        /// Performs operations preceding printing.
        /// </summary>
        /// <param name="printerSettings">The printer settings that are used for printing during this printing operation.</param>
        /// <param name="documentName">The name to display to the user for the print document during this printing operation, Set as Print by default</param>
        void OnStartPrint(PrinterSettings printerSettings, string documentName);

        /// <summary>
        /// Performs operations that follow printing.
        /// </summary>
        void OnEndPrint();

        /// <summary>
        /// Performs operations preceding page printing.
        /// </summary>
        void OnStartPage();

        /// <summary>
        /// Performs operations that follow page printing.
        /// </summary>
        void OnEndPage();

        /// <summary>
        /// Indicates whether printing has been canceled.
        /// </summary>
        bool IsCanceled { get; }

    }

}
