/*
 * Gives the designer Save All and Build through Visual Studio: saving goes through the command
 * target and building goes through DTE. Both must run on the UI thread.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
  internal sealed class DteBuildService : IBuildService
  {
    private readonly EnvDTE._DTE _dte;
    private readonly IOleCommandTarget _cmdTarget;

    public DteBuildService(EnvDTE._DTE dte, IOleCommandTarget cmdTarget)
    {
      _dte = dte;
      _cmdTarget = cmdTarget;
    }

    public void SaveAll()
    {
      ThreadHelper.ThrowIfNotOnUIThread(nameof(SaveAll));
      ProjectHelper.SaveAllDocuments(_cmdTarget);
    }

    public bool BuildActiveProject()
    {
      ThreadHelper.ThrowIfNotOnUIThread(nameof(BuildActiveProject));
      // Returns the boolean from BuildProject unchanged.
      return _dte.BuildProject();
    }
  }
}
