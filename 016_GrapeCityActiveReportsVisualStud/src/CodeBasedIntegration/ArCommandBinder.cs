/*
 * Routes Visual Studio editor commands to the report designer on the root component. Undo and redo
 * come from the designer's action state and undo manager, and font, colour and alignment commands
 * report not-supported. Every command outside that set goes to the fallback target captured at
 * construction. Both entry points must run on the UI thread.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Designer = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
  internal class ArCommandBinder : IOleCommandTarget
  {
    /// <summary>
    /// Command group compared with pguidCmdGroup. The command IDs in the switches are interpreted
    /// only within this group.
    /// </summary>
    private static readonly Guid GuidVsStd97 = new Guid("{5efc7975-14bc-11cf-9b2b-00aa00573819}");

    private IDesignerHost _host;
    private IOleCommandTarget? _fallback;

    public ArCommandBinder(IDesignerHost host, IOleCommandTarget? fallback)
    {
      _host = host;
      _fallback = fallback;
    }

    /// <summary>
    /// Looked up on every access, so it follows the host's current root component. The cast throws
    /// if that designer is not a ReportDesigner.
    /// </summary>
    private Designer Designer => (Designer)_host.GetDesigner(_host.RootComponent)!;

    private Design.Win.Internal.UndoManager UndoManager => Designer.UndoManager;

    private bool QueryActionEnabled(Design.DesignerAction action)
    {
      return Designer.QueryActionEnabled(action);
    }

    private void ExecuteAction(Design.DesignerAction action)
    {
      Designer.ExecuteAction(action, null); // Copy/Paste could have some args, but key-bindings don't have args
    }

    int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      ThreadHelper.ThrowIfNotOnUIThread(nameof(IOleCommandTarget.QueryStatus));

      // Only prgCmds[0] is inspected, even when cCmds is greater than one.
      if (pguidCmdGroup == GuidVsStd97)
      {
        switch ((VSConstants.VSStd97CmdID)prgCmds[0].cmdID)
        {
          case VSConstants.VSStd97CmdID.FontName:
          case VSConstants.VSStd97CmdID.FontSize:

          case VSConstants.VSStd97CmdID.BackColor:
          case VSConstants.VSStd97CmdID.Bold:

          case VSConstants.VSStd97CmdID.ForeColor:
          case VSConstants.VSStd97CmdID.Italic:

          case VSConstants.VSStd97CmdID.JustifyGeneral:
          case VSConstants.VSStd97CmdID.JustifyCenter:
          case VSConstants.VSStd97CmdID.JustifyLeft:
          case VSConstants.VSStd97CmdID.JustifyRight:

          case VSConstants.VSStd97CmdID.Underline:
            // These formatting commands return not-supported directly and are never passed to the
            // fallback.
            return unchecked((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED);

          case VSConstants.VSStd97CmdID.MultiLevelRedo:
          case VSConstants.VSStd97CmdID.MultiLevelRedoList:
            // Redo stays visible as supported and is enabled only when the designer allows
            // EditRedo.
            prgCmds[0].cmdf = (uint)(QueryActionEnabled(Design.DesignerAction.EditRedo) ? OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED : OLECMDF.OLECMDF_SUPPORTED);
            return VSConstants.S_OK;

          case VSConstants.VSStd97CmdID.MultiLevelUndo:
          case VSConstants.VSStd97CmdID.MultiLevelUndoList:
            prgCmds[0].cmdf = (uint)(QueryActionEnabled(Design.DesignerAction.EditUndo) ? OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED : OLECMDF.OLECMDF_SUPPORTED);
            return VSConstants.S_OK;
        }
      }

      // Any other group or command is answered by the fallback, or by S_OK when no fallback
      // exists.
      return _fallback?.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText) ?? VSConstants.S_OK;
    }

    int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint cmdId, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      ThreadHelper.ThrowIfNotOnUIThread(nameof(IOleCommandTarget.Exec));

      if (pguidCmdGroup == GuidVsStd97)
      {
        switch ((VSConstants.VSStd97CmdID)cmdId)
        {
          case VSConstants.VSStd97CmdID.MultiLevelUndoList:
            {
              // Names are read by index and then reversed before being marshalled into pvaOut as a
              // VARIANT array. For example, with UndoCount 3, indices 0, 1 and 2 come out in the
              // order 2, 1, 0.
              var items = new string[UndoManager.UndoCount];
              for (int i = 0; i < UndoManager.UndoCount; i++)
              {
                items[i] = UndoManager.GetUndoName(i);
              }
              Array.Reverse(items);
              Marshal.GetNativeVariantForObject(items, pvaOut);
              break;
            }

          case VSConstants.VSStd97CmdID.MultiLevelRedoList:
            {
              var items = new string[UndoManager.RedoCount];
              for (int i = 0; i < UndoManager.RedoCount; i++)
              {
                items[i] = UndoManager.GetRedoName(i);
              }
              Array.Reverse(items);
              Marshal.GetNativeVariantForObject(items, pvaOut);
              break;
            }

          case VSConstants.VSStd97CmdID.MultiLevelUndo:
            {
              // The step count defaults to 1. When pvaIn holds a VARIANT, its value replaces the
              // default, so a VARIANT of 3 undoes three times.
              int num = 1;
              if (pvaIn != IntPtr.Zero)
              {
                num = (int)Marshal.GetObjectForNativeVariant(pvaIn)!;
              }
              // A count of zero or less runs no action. Inside this case the ternary always picks
              // EditUndo.
              while (num-- > 0)
              {
                ExecuteAction(VSConstants.VSStd97CmdID.MultiLevelUndo == (VSConstants.VSStd97CmdID)cmdId ? Design.DesignerAction.EditUndo : Design.DesignerAction.EditRedo);
              }
              break;
            }

          case VSConstants.VSStd97CmdID.MultiLevelRedo:
            {
              int num = 1;
              if (pvaIn != IntPtr.Zero)
              {
                num = (int)Marshal.GetObjectForNativeVariant(pvaIn)!;
              }
              while (num-- > 0)
              {
                // Inside this case cmdId is MultiLevelRedo, so the ternary always picks EditRedo.
                ExecuteAction(VSConstants.VSStd97CmdID.MultiLevelUndo == (VSConstants.VSStd97CmdID)cmdId ? Design.DesignerAction.EditUndo : Design.DesignerAction.EditRedo);
              }
              break;
            }

          case VSConstants.VSStd97CmdID.Redo:
            ExecuteAction(Design.DesignerAction.EditRedo);
            break;
          case VSConstants.VSStd97CmdID.Undo:
            ExecuteAction(Design.DesignerAction.EditUndo);
            break;
        }
      }

      // Exec forwards every call to the fallback afterwards, including commands already handled
      // above, and returns S_OK when no fallback exists.
      return _fallback?.Exec(ref pguidCmdGroup, cmdId, nCmdexecopt, pvaIn, pvaOut) ?? VSConstants.S_OK;
    }
  }
}
