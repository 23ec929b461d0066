using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    /// <summary>
    /// Represents the tree view panel in side bar
    /// </summary>
    [TypeConverter(typeof(LabelStubConverter<TocPanel>))]
    [ToolboxItem(false)]
    public sealed class TocPanel : SidebarPanel
    {
        internal TocPanel(ViewerViewModel viewerViewModel, Component viewer) : base(viewerViewModel, viewer)
        {
            // Default title from resources, stored in the view model.
            Text = Resources.BookmarksPane_Title;
        }

        /// <summary>
        /// Gets or sets whether the panel is visible at runtime.
        /// </summary>
        protected override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.TocPanelVisible;
            set => ViewerViewModel.Sidebar.TocPanelVisible = value;
        }

        /// <summary>
        /// Gets or sets whether the panel is enabled at runtime.
        /// </summary>
        protected override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.TocPanelEnabled;
            set => ViewerViewModel.Sidebar.TocPanelEnabled = value;
        }

        /// <summary>
        /// Clears the content of panel.
        /// </summary>
        public override void Clear()
        {
            // Runs the view model command directly, without a CanExecute check.
            ViewerViewModel.Sidebar.Toc.ClearToc.Execute(null);
        }

        /// <summary>
        /// Updates the content of the panel.
        /// </summary>
        public override void Refresh()
        {
            ViewerViewModel.Sidebar.Toc.RefreshToc.Execute(null);
        }

        /// <summary>
        /// Gets or sets the popup menu of the TOC
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override ContextMenuStrip ContextMenu
        {
            get
            {
                // A direct cast, so a menu of another type stored in the view model throws here.
                return (ContextMenuStrip)ViewerViewModel.Sidebar.Toc.ContextMenu;
            }
            set
            {
                ViewerViewModel.Sidebar.Toc.ContextMenu = value;
            }
        }

        /// <summary>
        /// Returns or sets the TOC panel text
        /// </summary>
        [DefaultValue("")]
        [LocalizedDescription("Desc_BookmarksPaneTitle")]
        public override string Text
        {
            get { return ViewerViewModel.Sidebar.Toc.Text; }
            set { ViewerViewModel.Sidebar.Toc.Text = value; }
        }

        /// <summary>
        /// Returns or sets whether the tree panel is expanded
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Expanded
        {
            // Stored in the view model.
            get => ViewerViewModel.Sidebar.Toc.Expanded;
            set => ViewerViewModel.Sidebar.Toc.Expanded = value;
        }
    }
}
