using System.Windows.Forms;
using GrapeCity.Viewer.Common.ViewModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// The SidebarPanel is a base class for classes that represent a sidebar panel.
    /// </summary>
    public abstract class SidebarPanel : Component
    {
        private readonly Component _viewer;
        private bool _visible = true;
        private bool _enabled = true;

        /// <summary>
        /// The model of the viewer provides internal data and logic.
        /// </summary>
        protected ViewerViewModel ViewerViewModel;

        internal SidebarPanel(ViewerViewModel viewModel, Component viewer)
        {
            ViewerViewModel = viewModel;

            _viewer = viewer;
        }

        /// <summary>
        /// This follows the hosting viewer's site, because the panel itself is never sited. Without
        /// a site it counts as run time.
        /// </summary>
        private bool DesignMode => _viewer.Site?.DesignMode == true;

        /// <summary>
        /// Gets or sets a value indicating whether the panel is displayed.
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            // At design time the value is kept only in a local field so the designer can serialize
            // it without touching the live model. At run time it is read from the derived panel's
            // model flag.
            get => DesignMode ? _visible : VisibleRuntime;
            set
            {
                if (DesignMode)
                    _visible = value;
                else
                    VisibleRuntime = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is available to the end-user.
        /// </summary>
        [DefaultValue(true)]
        public bool Enabled
        {
            // This uses the same split as Visible: a local field at design time and the model at
            // run time.
            get => DesignMode ? _enabled : EnabledRuntime;
            set
            {
                if (DesignMode)
                    _enabled = value;
                else
                    EnabledRuntime = value;
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        [Browsable(false)]
        public int Width
        {
            // Every panel shares the single sidebar width in the model, so setting it here changes
            // the whole sidebar. Unlike Sidebar.Width, it applies no clamping.
            get => ViewerViewModel.SidebarWidth;
            set => ViewerViewModel.SidebarWidth = value;
        }

        /// <summary>
        /// Refreshes this panel.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Clears this panel.
        /// </summary>
        public virtual void Clear()
        {
        }

        /// <summary>
        /// Gets or sets the ContextMenuStrip that is accessible from this panel. The default value is null
        /// </summary>
        public virtual ContextMenuStrip ContextMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Specifies the text of this panel.
        /// </summary>
        public virtual string Text
        {
            get;
            set;
        }

        /// <summary>
        /// When implemented in a derived class, gets or sets a value that indicates
        /// whether the panel is displayed at runtime.
        /// This property is called after the Visible property value is determined in the ActiveReports designer.
        /// </summary>
        protected abstract bool VisibleRuntime { get; set; }

        /// <summary>
        /// When implemented in a derived class, gets or sets a value that indicates
        /// whether the panel is available to the end-user at runtime.
        /// This property is called after the Enabled property value is determined in the ActiveReports designer.
        /// </summary>
        protected abstract bool EnabledRuntime { get; set; }
    }
}
