using IServiceProvider = System.IServiceProvider;
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    /// <summary>
    /// Interceptor for a standard rebuild command. Save all documents before starting rebuild.
    /// </summary>
    public class RebuildInterceptor : IOleCommandTarget
    {
        /// <summary>
        /// Build commands constants.
        /// </summary>
        private static readonly HashSet<uint> BuildCommands = new HashSet<uint>
        {
            (uint) VSConstants.VSStd97CmdID.BuildSel,
            (uint) VSConstants.VSStd97CmdID.RebuildSel,
            (uint) VSConstants.VSStd97CmdID.BuildCtx,
            (uint) VSConstants.VSStd97CmdID.RebuildCtx,
            (uint) VSConstants.VSStd97CmdID.BuildSln,
            (uint) VSConstants.VSStd97CmdID.RebuildSln,
            1019u,
            1020u
        };

        /// <summary>
        /// Held for the lifetime of the interceptor and used on every intercepted build to find the
        /// command dispatcher.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="RebuildInterceptor"/> class.
        /// </summary>
        /// <param name="serviceProvider">Microsoft VS service provider.</param>
        public RebuildInterceptor(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <inheritdoc />
        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(Exec));

            // Both the command group and the ID must match, because IDs repeat across groups; 1019
            // and 1020 are matched as raw numbers.
            if (pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97 && BuildCommands.Contains(nCmdID))
            {
                // Saving happens first, so the build that follows reads the current contents of
                // open documents.
                SaveAllDocuments();
            }

            // Let the command go on to its regular handler.
            return unchecked((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED);
        }

        /// <inheritdoc />
        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // This interceptor can't change a status of any command. If it would, QueryStatus would be called.
            return unchecked((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED);
        }

        /// <summary>
        /// The save is sent through the shell dispatcher so it behaves like the user choosing Save
        /// All.
        /// </summary>
        private void SaveAllDocuments()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SaveAllDocuments));

            // Execute "Save All"
            var commandTarget = _serviceProvider.GetService(typeof(SUIHostCommandDispatcher)) as IOleCommandTarget;
            var commandGroup = VSConstants.GUID_VSStandardCommandSet97;
            // With no dispatcher available, nothing is saved and the build still goes ahead
            // unchanged.
            commandTarget?.Exec(ref commandGroup,
                                (uint)VSConstants.VSStd97CmdID.SaveSolution,
                                0,
                                IntPtr.Zero,
                                IntPtr.Zero);
        }
    }
}
