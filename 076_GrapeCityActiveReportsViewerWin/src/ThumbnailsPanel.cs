using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    /// <summary>
    /// Represents panel the display thumbnails.
    /// </summary>
    [TypeConverter(typeof(LabelStubConverter<ThumbnailsPanel>))]
    [ToolboxItem(false)]
    public sealed class ThumbnailsPanel : SidebarPanel
    {
        internal ThumbnailsPanel(ViewerViewModel viewerViewModel, Component viewer) : base(viewerViewModel, viewer)
        {
            // Default title from resources, stored in the view model.
            Text = Resources.ThumbnailsPage_Title;
        }

        /// <summary>
        /// Gets or sets whether the panel is visible at runtime.
        /// </summary>
        protected override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.ThumbnailPanelVisible;
            set => ViewerViewModel.Sidebar.ThumbnailPanelVisible = value;
        }

        /// <summary>
        /// Gets or sets whether the panel is enabled at runtime.
        /// </summary>
        protected override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.ThumbnailPanelEnabled;
            set => ViewerViewModel.Sidebar.ThumbnailPanelEnabled = value;
        }

        /// <summary>
        /// Sets or returns the panel text
        /// </summary>
        [DefaultValue("")]
        [LocalizedDescription("Desc_ThumbnailsPaneTitle")]
        public override string Text
        {
            // Reads and writes the view model, so the text is shared with the thumbnails pane.
            get { return ViewerViewModel.Sidebar.ThumbnailsPane.Text; }
            set { ViewerViewModel.Sidebar.ThumbnailsPane.Text = value; }
        }

        /// <summary>
        /// Sets or returns the zoom factor of the thumbnail.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("Desc_ThumbnailsZoom")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double Zoom
        {
            // Passed to the view model unchanged; any range limit is applied there.
            get => ViewerViewModel.Sidebar.ThumbnailsPane.ZoomValue;
            set => ViewerViewModel.Sidebar.ThumbnailsPane.ZoomValue = value;
        }

        /// <summary>
        /// The Zoom setting of the thumbnails view changed.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("Desc_ThumbnailsZoomChanged")]
        public event ZoomChangedEventHandler ZoomChanged;

        /// <summary>
        /// Raised with this panel as sender.
        /// </summary>
        internal void RaiseZoomChanged(double zoom)
        {
            ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(zoom));
        }
    }
}
