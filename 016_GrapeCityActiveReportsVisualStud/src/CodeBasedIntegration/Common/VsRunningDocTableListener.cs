/*
 * Watches the running document table for a single file, compared case-insensitively by moniker. It
 * raises OnSaved after that file is saved and OnShowing before its window is shown, and ignores
 * the other table events. Subscription happens in the constructor and ends in Dispose.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common
{
  public class VsRunningDocTableListener : IVsRunningDocTableEvents, IDisposable
  {
    private readonly string _fileName;
    private readonly IVsRunningDocumentTable? _runningDocTable;
    private readonly uint _rdtCookie;

    public VsRunningDocTableListener(string fileName)
    {
      _fileName = fileName;
      // If the global service is missing, nothing is subscribed, the cookie stays 0 and neither
      // event fires.
      _runningDocTable = (IVsRunningDocumentTable?)Package.GetGlobalService(typeof(SVsRunningDocumentTable));
      _runningDocTable?.AdviseRunningDocTableEvents(this, out _rdtCookie);
    }

    private bool IsOurDocument(uint docCookie)
    {
      // Called only from table callbacks, which arrive only after a successful advise, so the
      // table is non-null here.
      _runningDocTable!.GetDocumentInfo(docCookie, out _, out _, out _, out string? moniker, out _, out _, out _);
      return StringComparer.OrdinalIgnoreCase.Equals(moniker, _fileName);
    }

    public int OnAfterFirstDocumentLock(uint docCookie, uint dwRdtLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) => 0;

    public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRdtLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) => 0;

    public int OnAfterAttributeChange(uint docCookie, uint grfAttribs) => 0;

    public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame) => 0;

    public int OnAfterSave(uint docCookie)
    {
      if (IsOurDocument(docCookie))
      {
        OnSaved?.Invoke();
      }
      return 0;
    }

    public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
    {
      if (IsOurDocument(docCookie))
      {
        OnShowing?.Invoke();
      }
      return 0;
    }

    public event Action? OnSaved;
    public event Action? OnShowing;

    public void Dispose()
    {
      // Unsubscribes only when a subscription was made, so Dispose on an unsubscribed listener
      // does nothing.
      if (_runningDocTable != null && _rdtCookie != 0)
      {
        _runningDocTable.UnadviseRunningDocTableEvents(_rdtCookie);
      }
    }
  }
}
