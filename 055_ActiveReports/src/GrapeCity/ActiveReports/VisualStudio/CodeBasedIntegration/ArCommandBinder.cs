/*
 * Sits in Visual Studio's command chain in front of another command target. For the standard VS97
 * command group it reports text-formatting commands as unsupported and answers undo and redo
 * status and execution from the report designer's undo manager. Every other command goes to the
 * fallback target, or succeeds with no action when there is none. The designer is looked up from
 * the host's root component on each call, so the binder keeps no designer state of its own, and
 * both entry points must run on the UI thread.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
    /// <summary>
    /// Handles undo and redo commands and disables text formatting commands.
    /// </summary>
    internal class ArCommandBinder : Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget
    {
        /// <summary>
        /// Only commands whose group GUID equals this one are handled here; all others go to the
        /// fallback.
        /// </summary>
        private static readonly Guid GuidVsStd97 = new Guid("{5efc7975-14bc-11cf-9b2b-00aa00573819}");
        /// <summary>
        /// The OLE command "not supported" error; returning it from QueryStatus tells the shell
        /// this target does not offer the command.
        /// </summary>
        private const int OleCmdErrNotSupported = unchecked((int)0x80040100);

        /// <summary>
        /// Host whose root component's designer serves every action; it is read afresh through
        /// Designer on each call.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IDesignerHost hostDesigner;

        /// <summary>
        /// Next target in the chain; may be null, in which case unhandled commands report S_OK
        /// without doing anything.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget fallback;

        public ArCommandBinder(IDesignerHost host, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget fallback)
        {
            this.hostDesigner = host;
            this.fallback = fallback;
        }

        /// <summary>
        /// Hard cast: a root designer of another type raises InvalidCastException at the first
        /// command that reaches it.
        /// </summary>
        private Design.ArDesigner.ReportDesigner.ReportDesigner Designer => (Design.ArDesigner.ReportDesigner.ReportDesigner)hostDesigner.GetDesigner(hostDesigner.RootComponent);

        private GrapeCity.ActiveReports.Design.UndoManager UndoManager => Designer.UndoManager;

        /// <summary>
        /// Thin wrappers that pass through to the current ReportDesigner.
        /// </summary>
        private bool QueryActionEnabled(DesignerAction action)
        {
            return Designer.QueryActionEnabled(action);
        }

        private void ExecuteAction(DesignerAction action)
        {
            Designer.ExecuteAction(action);
        }

        int Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, System.IntPtr pCmdText)
        {
            ThreadHelper.ThrowIfNotOnUIThread("QueryStatus");
            // Only the first entry of prgCmds is read; the assertions run in debug builds only.
            Debug.Assert(cCmds == 1, "Multiple commands");
            Debug.Assert(prgCmds != null, "NULL argument");

            if (pguidCmdGroup == GuidVsStd97)
            {
                var cmd = (Microsoft.VisualStudio.VSConstants.VSStd97CmdID)prgCmds[0].cmdID;
                switch (cmd)
                {
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.FontName:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.FontSize:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.BackColor:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Bold:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.ForeColor:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Italic:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.JustifyCenter:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.JustifyGeneral:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.JustifyLeft:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.JustifyRight:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Underline:
                        // Returning here keeps the fallback from ever seeing these formatting
                        // commands.
                        return OleCmdErrNotSupported;
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelUndo:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelUndoList:
                        // With an undo step available the flags are ENABLED|SUPPORTED; with none
                        // only SUPPORTED, so the command shows but is disabled. The list variant
                        // shares the same state.
                        prgCmds[0].cmdf = (uint)(QueryActionEnabled(DesignerAction.Undo) ? Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED : Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED);
                        return Microsoft.VisualStudio.VSConstants.S_OK;
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelRedo:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelRedoList:
                        prgCmds[0].cmdf = (uint)(QueryActionEnabled(DesignerAction.Redo) ? Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED : Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED);
                        return Microsoft.VisualStudio.VSConstants.S_OK;
                }
            }
            return fallback != null ? fallback.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText) : Microsoft.VisualStudio.VSConstants.S_OK;
        }

        int Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint cmdId, uint nCmdexecopt, System.IntPtr pvaIn, System.IntPtr pvaOut)
        {
            ThreadHelper.ThrowIfNotOnUIThread("Exec");
            if (pguidCmdGroup == GuidVsStd97)
            {
                var cmd = (Microsoft.VisualStudio.VSConstants.VSStd97CmdID)cmdId;
                switch (cmd)
                {
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelUndoList:
                        // Collects every undo description, then reverses the array before writing
                        // it as a VARIANT into pvaOut; with UndoCount 3, indexes 0, 1, 2 are
                        // delivered in the order 2, 1, 0.
                        var undoList = new string[UndoManager.UndoCount];
                        for (int i = 0; i < UndoManager.UndoCount; i++)
                        {
                            undoList[i] = UndoManager.UndoDescription(i);
                        }
                        Array.Reverse(undoList);
                        System.Runtime.InteropServices.Marshal.GetNativeVariantForObject(undoList, pvaOut);
                        return Microsoft.VisualStudio.VSConstants.S_OK;
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelRedoList:
                        // Same as the undo list, built from the redo side.
                        var redoList = new string[UndoManager.RedoCount];
                        for (int i = 0; i < UndoManager.RedoCount; i++)
                        {
                            redoList[i] = UndoManager.RedoDescription(i);
                        }
                        Array.Reverse(redoList);
                        System.Runtime.InteropServices.Marshal.GetNativeVariantForObject(redoList, pvaOut);
                        return Microsoft.VisualStudio.VSConstants.S_OK;
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Undo:
                        ExecuteAction(DesignerAction.Undo);
                        return Microsoft.VisualStudio.VSConstants.S_OK;
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Redo:
                        ExecuteAction(DesignerAction.Redo);
                        return Microsoft.VisualStudio.VSConstants.S_OK;
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelRedo:
                    case Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelUndo:
                        // With no argument one step runs; when the shell passes one, it is read as
                        // the step count, so 3 runs the action three times and zero or less runs
                        // nothing.
                        var count = 1;
                        if (pvaIn != System.IntPtr.Zero)
                        {
                            count = (int)System.Runtime.InteropServices.Marshal.GetObjectForNativeVariant(pvaIn);
                        }
                        while (count-- > 0)
                        {
                            // MultiLevelUndo maps to Undo; MultiLevelRedo maps to Redo.
                            ExecuteAction(Microsoft.VisualStudio.VSConstants.VSStd97CmdID.MultiLevelUndo == cmd ? DesignerAction.Undo : DesignerAction.Redo);
                        }
                        return Microsoft.VisualStudio.VSConstants.S_OK;
                }
            }
            // Commands outside the handled set, including unlisted VS97 commands, fall through to
            // the next target.
            return fallback != null ? fallback.Exec(ref pguidCmdGroup, cmdId, nCmdexecopt, pvaIn, pvaOut) : Microsoft.VisualStudio.VSConstants.S_OK;
        }
    }
}
