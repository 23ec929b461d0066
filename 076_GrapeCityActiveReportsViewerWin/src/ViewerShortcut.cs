using System;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Represents a set of shortcut information.
    /// </summary>
    public sealed class ViewerShortcut
    {
        /// <summary>
        /// Only the lookup by key skips a disabled shortcut; the lookup by command still returns
        /// it.
        /// </summary>
        internal bool Enable;
        /// <summary>
        /// Invoked when the key matches; null when the command has no mapping.
        /// </summary>
        internal Action Action;

        internal ViewerShortcut(Keys keys, ViewerCommand viewerCommand, Action action, bool enable = true)
        {
            ViewerCommand = viewerCommand;
            Keys = keys;
            Enable = enable;
            Action = action;
        }

        /// <summary>
        /// Commands of the Viewer
        /// </summary>
        public ViewerCommand ViewerCommand { get; }

        /// <summary>
        /// Shortcut key of the Viewer. To update this value, can use "GetViewerShortcut" to remove and re-add the shortcut of toolbar button.
        /// </summary>
        public Keys Keys { get; }
    }

}
