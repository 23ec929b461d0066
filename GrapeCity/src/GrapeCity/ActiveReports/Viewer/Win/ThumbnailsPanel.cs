using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// The ThumbnailsPanel class contains properties and methods of the Viewer thumbnails panel.
    /// Use it to configure the pane at design-time.
    /// </summary>
    [TypeConverter(typeof(LabelStubConverter<ThumbnailsPanel>))]
    [ToolboxItem(false)]
    public sealed class ThumbnailsPanel : SidebarPanel
    {
        internal ThumbnailsPanel(ViewerViewModel viewModel, Component viewer) : base(viewModel, viewer)
        {
            // The base Text property is virtual, so this assignment writes the localized default
            // title into the model's thumbnails pane.
            Text = Properties.Resources.ThumbnailsPage_Title;
        }

        /// <summary>
        /// Gets or sets the visibility of the thumbnails panel at runtime.
        /// </summary>
        protected override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.ThumbnailPanelVisible;
            set => ViewerViewModel.Sidebar.ThumbnailPanelVisible = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable the thumbnails panel at runtime.
        /// If the Enabled property is set to false, the thumbnails panel is disabled.
        /// </summary>
        protected override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.ThumbnailPanelEnabled;
            set => ViewerViewModel.Sidebar.ThumbnailPanelEnabled = value;
        }

        /// <summary>
        /// Gets or sets the thumbnails panel title.
        /// </summary>
        [DefaultValue("")]
        [DescriptionRes("Desc_ThumbnailsPaneTitle")]
        public override string Text
        {
            get => ViewerViewModel.Sidebar.ThumbnailsPane.Text;
            set => ViewerViewModel.Sidebar.ThumbnailsPane.Text = value;
        }

        /// <summary>
        /// Gets or sets the zoom factor for thumbnails.
        /// </summary>
        [Browsable(true)]
        [DescriptionRes("Desc_ThumbnailsZoom")]
        public double Zoom
        {
            // The value is passed straight to the model with no range check here.
            get => ViewerViewModel.Sidebar.ThumbnailsPane.ZoomValue;
            set => ViewerViewModel.Sidebar.ThumbnailsPane.ZoomValue = value;
        }

        /// <summary>
        /// Occurs when the zoom factor of the thumbnail images has been changed.
        /// </summary>
        [Browsable(true)]
        [DescriptionRes("Desc_ThumbnailsZoomChanged")]
        public event ZoomChangedEventHandler ZoomChanged;

        /// <summary>
        /// The sender is always this panel, whichever code raised the change.
        /// </summary>
        internal void RaiseZoomChanged(double tNewValue)
        {
            ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(tNewValue));
        }
    }
}
