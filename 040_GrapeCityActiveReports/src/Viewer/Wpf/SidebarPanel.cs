using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    /// <summary>
    /// Base class for the Sidebar panels.
    /// </summary>
    [DesignTimeVisible(false)]
    public abstract class SidebarPanel : DependencyObject, IDisposable
    {
        /// <summary>
        /// Initializes an instance of the SidebarPanel.
        /// </summary>
        /// <param name="viewerViewModel">Viewer's view model to interact with the WPF part of the viewer component.</param>
        internal SidebarPanel(ViewerViewModel viewerViewModel)
        {
            // Subclasses read and write their state through this view model. It must be set before
            // any derived constructor registers listeners or sets Text.
            ViewerViewModel = viewerViewModel;
        }

        /// <inheritdoc/>
        public abstract void Dispose();

        /// <summary>
        /// Gets or sets a value indicating whether the panel is visible in the Sidebar at runtime.
        /// At design time, it always evaluates to true.
        /// </summary>
        protected internal abstract bool VisibleRuntime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is enabled in the Sidebar at runtime.
        /// At design time, it always evaluates to true.
        /// </summary>
        protected internal abstract bool EnabledRuntime { get; set; }

        /// <summary>
        /// This is a protected field, not a property. Derived panels reach the shared sidebar model
        /// through it.
        /// </summary>
        protected GrapeCity.Viewer.Common.ViewModel.ViewerViewModel ViewerViewModel;

        /// <summary>
        /// Gets or sets the text that is displayed in the panel's tab.
        /// </summary>
        public virtual string Text { get; set; }

        /// <summary>
        /// Refreshes the panel.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Clears the panel.
        /// </summary>
        public virtual void Clear()
        {
        }
    }
}
