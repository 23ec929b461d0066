/*
 * Disables a design surface's undo engine when the solution or any project is about to close. The
 * constructor subscribes to solution events, keeping the cookie in _cookie, and unsubscribes when
 * the surface is disposed. Only OnBeforeCloseSolution and OnBeforeCloseProject act; every other
 * event returns S_OK and does nothing.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common
{
    internal class UndoEngineManager : IVsSolutionEvents
    {
        private readonly UndoEngine _undoEngine;
        private readonly IVsSolution _solution;
        /// <summary>
        /// Zero means not subscribed; Unadvise resets it, so a second call does nothing.
        /// </summary>
        private uint _cookie;

        public UndoEngineManager(IServiceProvider sp, UndoEngine undoEngine, DesignSurface surface)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            _undoEngine = undoEngine;
            _solution= sp.GetService(typeof(SVsSolution)) as IVsSolution;
            // If the solution service is unavailable, no subscription is made and _cookie stays
            // zero.
            _solution?.AdviseSolutionEvents(this, out _cookie);
            // The lambda keeps this object reachable through the surface's Disposed event until
            // the surface is disposed.
            surface.Disposed += (s, e) =>
            {
                Unadvise();
            };
        }

        private void Unadvise()
        {
	        ThreadHelper.ThrowIfNotOnUIThread();
            if (_cookie != 0 && _solution != null)
            {
                _solution.UnadviseSolutionEvents(_cookie);
                _cookie = 0;
            }
        }

        #region IVsSolutionEvents Members

        /// <summary>
        /// Undo is switched off for the closing solution and is never switched back on by this
        /// class.
        /// </summary>
        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            if (_undoEngine != null)
            {
                _undoEngine.Enabled = false;
            }
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        /// <summary>
        /// pHierarchy is not checked, so closing any project disables this engine.
        /// </summary>
        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            if (_undoEngine != null)
            {
                _undoEngine.Enabled = false;
            }
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        #endregion
    }
}
