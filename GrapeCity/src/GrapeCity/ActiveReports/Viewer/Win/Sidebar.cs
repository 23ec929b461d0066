using System;
using GrapeCity.Viewer.Common.ViewModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// The Sidebar class contains properties and methods of the Viewer sidebar.
    /// </summary>
    [TypeConverter(typeof(LabelStubConverter<Sidebar>))]
    [ToolboxItem(false)]
    public sealed class Sidebar : Component
    {
        private readonly ViewerViewModel _viewerViewModel;
        private readonly SplitContainer _sidebarSplitContainer;

        /// <summary>
        /// The four panels share the view model and take the viewer only to read its design-mode
        /// flag, so each one reads and writes the same model state the sidebar does.
        /// </summary>
        internal Sidebar(ViewerViewModel viewModel, Component viewer, SplitContainer splitContainer)
        {
            TocPanel = new TocPanel(viewModel, viewer);
            SearchPanel = new SearchPanel(viewModel, viewer);
            ParametersPanel = new ParametersPanel(viewModel, viewer);
            ThumbnailsPanel = new ThumbnailsPanel(viewModel, viewer);

            _viewerViewModel = viewModel;
            _sidebarSplitContainer = splitContainer;
        }

        /// <summary>
        /// Gets a table of contents panel.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionRes("Desc_Viewer_Sidebar_TocPanel")]
        public TocPanel TocPanel { get; private set; }

        /// <summary>
        /// Gets a search panel.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionRes("Desc_Viewer_Sidebar_SearchPanel")]
        public SearchPanel SearchPanel { get; private set; }

        /// <summary>
        /// Gets a parameter panel.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionRes("Desc_Viewer_Sidebar_ParametersPanel")]
        public ParametersPanel ParametersPanel { get; private set; }

        /// <summary>
        /// Gets a thumbnails panel.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionRes("Desc_Viewer_Sidebar_ThumbnailsPanel")]
        public ThumbnailsPanel ThumbnailsPanel { get; private set; }

        /// <summary>
        /// Gets or sets the selected sidebar tab.
        /// </summary>
        [DefaultValue(0)]
        [DescriptionRes("Desc_Viewer_Sidebar_SelectedIndex")]
        public int SelectedIndex
        {
            get => _viewerViewModel.Sidebar.ActiveTabIndex;
            set => _viewerViewModel.Sidebar.ActiveTabIndex = value;
        }

        /// <summary>
        /// Gets or sets the width of sidebar.
        /// </summary>
        public int Width
        {
            get => _viewerViewModel.SidebarWidth;
            set
            {
                // Values below the range are clamped to the split container's Panel1MinSize, not
                // rejected. The limits are read live, so resizing the container moves the upper
                // bound.
                if (value < MinSidebarWidth)
                {
                    _viewerViewModel.SidebarWidth = MinSidebarWidth;
                    return;
                }

                // If the container is narrower than its minimum sizes allow, the maximum can fall
                // below the minimum. The minimum check runs first and therefore wins.
                if (value > MaxSidebarWidth)
                {
                    _viewerViewModel.SidebarWidth = MaxSidebarWidth;
                    return;
                }

                _viewerViewModel.SidebarWidth = value;
            }
        }

        private int MinSidebarWidth => _sidebarSplitContainer.Panel1MinSize;

        /// <summary>
        /// Largest width that still leaves the splitter and the right pane at its minimum size. For
        /// example, 800 - 4 - 100 gives 696.
        /// </summary>
        private int MaxSidebarWidth => _sidebarSplitContainer.Width - _sidebarSplitContainer.SplitterWidth - _sidebarSplitContainer.Panel2MinSize;

        /// <summary>
        /// Gets or sets a value indicating whether the sidebar is collapsed or expanded.
        /// </summary>
        [DescriptionRes("Desc_SidebarVisible")]
        [DefaultValue(false)]
        public bool Visible
        {
            // The model stores the inverse flag, so Visible is true exactly when the sidebar is
            // not collapsed.
            get => !_viewerViewModel.SidebarCollapsed;
            set => _viewerViewModel.SidebarCollapsed = !value;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        [Obsolete("Please use property Visible instead.")]
        public void ToggleVisibility()
        {
            // This flips the same collapsed flag that Visible reads.
            _viewerViewModel.SidebarCollapsed = !_viewerViewModel.SidebarCollapsed;
        }

        /// <summary>
        /// Occurs when SelectedIndex property has been changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// The sender is passed through as given, so handlers may receive the viewer or a
        /// view-model object rather than this sidebar.
        /// </summary>
        internal void RaiseSelectedIndexChanged(object sender)
        {
            SelectedIndexChanged?.Invoke(sender, System.EventArgs.Empty);
        }
    }
}
