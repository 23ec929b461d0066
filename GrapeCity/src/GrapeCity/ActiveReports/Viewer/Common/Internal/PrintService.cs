using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// The print service.
	/// </summary>
	public class PrintService : IPrintService
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PrintService"/> class.
		/// </summary>
		public PrintService()
		{
		}

		/// <summary>
		/// Prints the document.
		/// </summary>
		/// <param name="documentModel">The document model.</param>
		/// <param name="reportModel">The report model.</param>
		/// <param name="context">The application context.</param>
		/// <param name="showPrintDialog">If set to <c>true</c> show print dialog.</param>
		/// <param name="showPrintProgressDialog">If set to <c>true</c> show print progress dialog.</param>
		/// <param name="usePrintingThread">If set to <c>true</c> use separate thread for rendering.</param>
		public bool Print(DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
		{
			return GrapeCity.ActiveReports.Viewer.Common.Internal.ReportPrintHelpers.Print(documentModel, reportModel, context, showPrintDialog, showPrintProgressDialog, usePrintingThread);
		}
        public bool Print(DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context, PrintingSettings settings)
        {
            return GrapeCity.ActiveReports.Viewer.Common.Internal.ReportPrintHelpers.Print(documentModel, reportModel, context, settings);
        }

        /// <summary>
        /// Gets a value indicating whether to can print.
        /// </summary>
        public bool CanPrint
		{
			get
            {
                try
                {
					// Enumerating installed printers can throw when the print spooler is
					// unavailable; this is reported as unable to print instead of propagating.
					return PrinterSettings.InstalledPrinters.Count > 0;
				}
                catch 
                {
                }
				return false;
            }
		}
	}
}
