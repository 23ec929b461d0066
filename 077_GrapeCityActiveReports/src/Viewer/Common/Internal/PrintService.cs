/*
 * Exposes printing to the viewer. Both Print overloads pass their arguments straight to PrintImpl:
 * one takes separate dialog and thread flags, the other a PrintingSettings object. CanPrint
 * reports whether any printer is installed.
 */
using GrapeCity.ActiveReports.Viewer.Common.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// PrintService
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PrintService : IPrintService
    {
        /// <summary>
        /// Print
        /// </summary>
        /// <param name="documentModel"></param>
        /// <param name="reportModel"></param>
        /// <param name="context"></param>
        /// <param name="showPrintDialog"></param>
        /// <param name="showPrintProgressDialog"></param>
        /// <param name="usePrintingThread"></param>
        /// <returns></returns>
        public bool Print(DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
        {
            // PrintImpl's result is returned unchanged.
            return PrintImpl.Print(documentModel, reportModel, context, showPrintDialog,
            showPrintProgressDialog, usePrintingThread);
        }
        /// <summary>
        /// Print
        /// </summary>
        /// <param name="documentModel"></param>
        /// <param name="reportModel"></param>
        /// <param name="context"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool Print(DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context, PrintingSettings settings)
        {
            return PrintImpl.Print(documentModel, reportModel, context, settings);
        }
        /// <summary>
        /// CanPrint
        /// </summary>
        public bool CanPrint
        {
            get
            {
                try
                {
                    // True when the system lists at least one installed printer; any exception
                    // while reading the printer list yields false instead of propagating.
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
