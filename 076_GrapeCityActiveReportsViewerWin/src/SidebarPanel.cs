using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Represents the base of sidebar panel.
    /// </summary>
    public abstract class SidebarPanel : Component
    {
        /// <summary>
        /// Its Site decides design mode for all panels.
        /// </summary>
        private readonly Component _viewer;
        private bool _visible = true;
        private bool _enabled = true;
        private protected ViewerViewModel ViewerViewModel;

        internal SidebarPanel(ViewerViewModel viewerViewModel, Component viewer)
        {
            ViewerViewModel = viewerViewModel;
            _viewer = viewer;
        }

        /// <summary>
        /// True only when the viewer is sited in a designer.
        /// </summary>
        private bool DesignMode
        {
            get
            {
                var s = _viewer.Site;
                return s != null && s.DesignMode;
            }
        }

        /// <summary>
        /// Gets or sets whether the panel is visible.
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                // In the designer the value is kept locally, so design-time edits do not change
                // the running view model.
                return DesignMode ? _visible : VisibleRuntime;
            }

            set
            {
                if (DesignMode)
                {
                    _visible = value;
                }
                else
                {
                    VisibleRuntime = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the panel is enabled.
        /// </summary>
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                // Same split as Visible: local field in the designer, view model at runtime.
                return DesignMode ? _enabled : EnabledRuntime;
            }

            set
            {
                if (DesignMode)
                {
                    _enabled = value;
                }
                else
                {
                    EnabledRuntime = value;
                }
            }
        }

        /// <summary>
        /// Gets the width of panel.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Width
        {
            // Shares the sidebar width, so setting it on one panel resizes all panels and skips
            // the Sidebar clamping.
            get
            {
                return ViewerViewModel.SidebarWidth;
            }

            set
            {
                ViewerViewModel.SidebarWidth = value;
            }
        }

        /// <summary>
        /// Updates the content of panel.
        /// </summary>
        public virtual void Refresh()
        { }

        /// <summary>
        /// Clears the content of panel.
        /// </summary>
        public virtual void Clear() { }

        /// <summary>
        /// Sets or returns the popup menu
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual ContextMenuStrip ContextMenu { get; set; }

        /// <summary>
        /// Sets or returns the panel text
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual string Text { get; set; }

        /// <summary>
        /// Gets or sets whether the panel is visible at runtime.
        /// </summary>
        protected abstract bool VisibleRuntime { get; set; }

        /// <summary>
        /// Gets or sets whether the panel is enabled at runtime.
        /// </summary>
        protected abstract bool EnabledRuntime { get; set; }
    }
}
