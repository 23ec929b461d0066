using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// The TocPanel class contains properties and methods of the Viewer table of contents panel.
    /// </summary>
    [TypeConverter(typeof(LabelStubConverter<TocPanel>))]
    [ToolboxItem(false)]
    public sealed class TocPanel : SidebarPanel
    {
        internal TocPanel(ViewerViewModel model, Component viewer) : base(model, viewer)
        {
            // This writes the localized default title into the model's table of contents through
            // the overridden Text property.
            Text = Properties.Resources.BookmarksPane_Title;
        }

        /// <summary>
        /// Gets or sets the visibility of the table of contents panel at runtime.
        /// </summary>
        protected override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.TocPanelVisible;
            set => ViewerViewModel.Sidebar.TocPanelVisible = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the table of contents panel is available to the end-user at runtime.
        /// If the Enabled property is set to false, the table of contents panel is not available to the end-user.
        /// </summary>
        protected override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.TocPanelEnabled;
            set => ViewerViewModel.Sidebar.TocPanelEnabled = value;
        }

        /// <summary>
        /// Clears the toc panel.
        /// </summary>
        public override void Clear()
        {
            // The command receives a null parameter, so it must not depend on one.
            ViewerViewModel.Sidebar.Toc.ClearToc.Execute(null);
        }

        /// <summary>
        /// Refreshes the panel.
        /// </summary>
        public override void Refresh()
        {
            ViewerViewModel.Sidebar.Toc.RefreshToc.Execute(null);
        }

        /// <summary>
        /// Gets or sets the ContextMenuStrip that is accessible from this panel.
        /// </summary>
        public override ContextMenuStrip ContextMenu
        {
            get
            {
                // This direct cast throws if the model holds a menu that is not a
                // ContextMenuStrip. A null value passes through as null.
                return (ContextMenuStrip)ViewerViewModel.Sidebar.Toc.ContextMenu;
            }

            set
            {
                ViewerViewModel.Sidebar.Toc.ContextMenu = value;
            }
        }

        /// <summary>
        /// Gets or sets the title of the table of contents panel.
        /// </summary>
        [DefaultValue("")]
        [DescriptionRes("Desc_BookmarksPaneTitle")]
        public override string Text
        {
            get => ViewerViewModel.Sidebar.Toc.Text;
            set => ViewerViewModel.Sidebar.Toc.Text = value;
        }

        /// <summary>
        /// Gets or sets a value that determines whether all top-level nodes should be expanded automatically.
        /// If True, TOC will be expanded automatically whenever newly update with new items.
        /// </summary>
        public bool Expanded
        {
            get => ViewerViewModel.Sidebar.Toc.Expanded;
            set => ViewerViewModel.Sidebar.Toc.Expanded = value;
        }
    }
}
