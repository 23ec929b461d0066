using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Provides the navigation panels for selecting and searching the report.
    /// </summary>
    [TypeConverter(typeof(LabelStubConverter<Sidebar>))]
    [ToolboxItem(false)]
    public sealed class Sidebar : Component
    {
        /// <summary>
        /// Selected index, width and visibility are all stored in the view model, not in this
        /// component.
        /// </summary>
        private readonly ViewerViewModel _viewerViewModel;
        private readonly SplitContainer _sidebarSplitContainer;

        /// <summary>
        /// Every panel shares the same view model and viewer component.
        /// </summary>
        internal Sidebar(ViewerViewModel viewerViewModel, Component viewer, SplitContainer sidebarSplitContainer)
        {
            TocPanel = new TocPanel(viewerViewModel, viewer);
            SearchPanel = new SearchPanel(viewerViewModel, viewer);
            ParametersPanel = new ParametersPanel(viewerViewModel, viewer);
            ThumbnailsPanel = new ThumbnailsPanel(viewerViewModel, viewer);
            InteractivityPanel = new InteractivityPanel(viewerViewModel, viewer);
            _viewerViewModel = viewerViewModel;
            _sidebarSplitContainer = sidebarSplitContainer;
        }

        /// <summary>
        /// The panel containing the ToC tree.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [LocalizedDescription("Desc_Viewer_Sidebar_TocPanel")]
        public TocPanel TocPanel { get; }

        /// <summary>
        /// The panel containing search controls.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [LocalizedDescription("Desc_Viewer_Sidebar_SearchPanel")]
        public SearchPanel SearchPanel { get; }

        /// <summary>
        /// The panel containing parameters controls.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [LocalizedDescription("Desc_Viewer_Sidebar_ParametersPanel")]
        public ParametersPanel ParametersPanel { get; }

        /// <summary>
        /// The panel containing thumbnails controls.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [LocalizedDescription("Desc_Viewer_Sidebar_ThumbnailsPanel")]
        public ThumbnailsPanel ThumbnailsPanel { get; }

        /// <summary>
        /// The panel containing Interactivity controls.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [LocalizedDescription("Desc_Viewer_Sidebar_InteractivityPanel")]
        public InteractivityPanel InteractivityPanel { get; }

        /// <summary>
        /// Gets or sets the index of the currently active panel.
        /// </summary>
        [DefaultValue(0)]
        [LocalizedDescription("Desc_Viewer_Sidebar_SelectedIndex")]
        public int SelectedIndex
        {
            get => _viewerViewModel.Sidebar.ActiveTabIndex;
            set => _viewerViewModel.Sidebar.ActiveTabIndex = value;
        }

        /// <summary>
        /// Gets and sets the Width of the sidebar component.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Width
        {
            get => _viewerViewModel.SidebarWidth;
            // Clamped to the split container's allowed range, so the stored width never hides the
            // viewer pane.
            set
            {
                if (value < MinSidebarWidth)
                {
                    _viewerViewModel.SidebarWidth = MinSidebarWidth;
                }
                else if (value > MaxSidebarWidth)
                {
                    _viewerViewModel.SidebarWidth = MaxSidebarWidth;
                }
                else
                {
                    _viewerViewModel.SidebarWidth = value;
                }
            }
        }

        private int MinSidebarWidth => _sidebarSplitContainer.Panel1MinSize;

        /// <summary>
        /// Example: a 1000 wide container with a 4 wide splitter and a 100 minimum for the second
        /// panel gives a maximum of 896.
        /// </summary>
        private int MaxSidebarWidth => _sidebarSplitContainer.Width - _sidebarSplitContainer.SplitterWidth - _sidebarSplitContainer.Panel2MinSize;

        /// <summary>
        /// Gets or sets whether the sidebar is visible.
        /// </summary>
        [LocalizedDescription("Desc_SidebarVisible")]
        [DefaultValue(false)]
        public bool Visible
        {
            // Visible is the inverse of the view model's collapsed flag.
            get => !_viewerViewModel.SidebarCollapsed;
            set => _viewerViewModel.SidebarCollapsed = !value;
        }

        /// <summary>
        /// Toggles the visibility of the sidebar.
        /// </summary>
        [Obsolete("Please use property Visible instead.")]
        public void ToggleVisibility()
        {
            _viewerViewModel.SidebarCollapsed = !_viewerViewModel.SidebarCollapsed;
        }

        /// <summary>
        /// Occurs when the active panel index changes.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// The sender is passed through, not replaced with this sidebar.
        /// </summary>
        internal void RaiseSelectedIndexChanged(object sender)
        {
            SelectedIndexChanged?.Invoke(sender, EventArgs.Empty);
        }
    }
}
