/*
 * Reports whether a document moniker is currently in the running document table, which means it is
 * already open.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
  internal class ReportWindowStateService : IReportWindowStateService
  {
    private readonly IServiceProvider _serviceProvider;
    public ReportWindowStateService(IServiceProvider serviceProvider)
    {
      _serviceProvider = serviceProvider;
    }

    public bool IsAlreadyOpen(string pszMkDocument)
    {
      ThreadHelper.ThrowIfNotOnUIThread(nameof(IsAlreadyOpen));

      // Returns false when the table service is unavailable or the moniker is null or empty.
      if (!(_serviceProvider.GetService(typeof(SVsRunningDocumentTable)) is IVsRunningDocumentTable runningDocTable) || string.IsNullOrEmpty(pszMkDocument))
      {
        return false;
      }

      // RDT_NoLock takes no document lock, but the returned doc-data pointer still carries a
      // reference.
      var hr = runningDocTable.FindAndLockDocument(
        (uint)_VSRDTFLAGS.RDT_NoLock,
        pszMkDocument,
        out _,
        out _,
        out var ppunkDocData,
        out _);

      if (hr == VSConstants.S_OK && ppunkDocData != IntPtr.Zero)
      {
        // That reference is released here so the document data is not kept alive.
        Marshal.Release(ppunkDocData);
        return true;
      }

      return false;
    }
  }
}
