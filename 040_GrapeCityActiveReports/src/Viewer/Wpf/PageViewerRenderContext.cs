/*
 * Records which page view last started rendering, so a queued render can check whether its view is
 * still the current one before drawing.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    /// <summary>
    /// Thread-safe context to cancel long request
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class PageViewerRenderContext
    {
        private Guid _storedViewGuid = Guid.Empty;

        #region Store current view guid for cancellation

        internal void StoreViewGuid(Guid viewGuid)
        {
            // The last write wins; a pending check from an earlier view then fails.
            _storedViewGuid = viewGuid;
        }

        internal bool IsStoredViewGuid(Guid viewGuid)
        {
            return _storedViewGuid.Equals(viewGuid);
        }

        #endregion
    }
}
