/*
 * Exposes printing to the viewer. Both Print overloads forward their arguments unchanged to
 * ReportPrintHelpers. CanPrint reports whether any printer is installed and caches that answer in
 * static fields, so every instance shares it for five seconds.
 */
using System;
using System.Drawing.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class PrintService : IPrintService
  {
    /// <summary>
    /// Limits how often the list of installed printers is enumerated.
    /// </summary>
    private static readonly TimeSpan PrintersCacheTime = TimeSpan.FromSeconds(5.0);
    private static bool _hasPrinters;
    /// <summary>
    /// Starts at DateTime's default minimum, so the first check always queries the system.
    /// </summary>
    private static DateTime _hasPrintersExpirationUtc;

    public bool Print(
      DocumentModel documentModel,
      ReportModelBase reportModel,
      IApplicationContext context,
      bool showPrintDialog,
      bool showPrintProgressDialog,
      bool usePrintingThread)
    {
      return ReportPrintHelpers.Print(documentModel, reportModel, context, showPrintDialog, showPrintProgressDialog, usePrintingThread);
    }

    public bool Print(
      DocumentModel documentModel,
      ReportModelBase reportModel,
      IApplicationContext context,
      PrintingSettings settings)
    {
      return ReportPrintHelpers.Print(documentModel, reportModel, context, settings);
    }

    public bool CanPrint
    {
      get
      {
        try
        {
          return PrintService.HasInstalledPrinters();
        }
        catch
        {
          // An exception while checking for printers is treated as having none.
          return false;
        }
      }
    }

    private static bool HasInstalledPrinters()
    {
      DateTime utcNow = DateTime.UtcNow;
      // E.g. a check at time t caches the result until t plus 5 seconds, and calls before then
      // return that value even if printers were added or removed.
      if (utcNow >= PrintService._hasPrintersExpirationUtc)
      {
        PrintService._hasPrinters = System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0;
        PrintService._hasPrintersExpirationUtc = utcNow + PrintService.PrintersCacheTime;
      }
      return PrintService._hasPrinters;
    }
  }
}
