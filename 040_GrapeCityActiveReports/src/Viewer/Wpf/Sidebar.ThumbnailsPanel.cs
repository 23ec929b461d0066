using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    /// <summary>
    /// Provides options for the Sidebar's thumbnails panel.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class ThumbnailsPanel : SidebarPanel
    {
        private readonly DisposablesCollection _listeners = new DisposablesCollection();

        /// <summary>
        /// Initializes an instance of the thumbnails panel.
        /// </summary>
        /// <param name="viewerViewModel">Viewer's view model to interact with the WPF part of the viewer component.</param>
        /// <param name="context">Information on the current synchronization context.</param>
        internal ThumbnailsPanel(GrapeCity.Viewer.Common.ViewModel.ViewerViewModel viewerViewModel, SynchronizationContext context)
            : base(viewerViewModel)
        {
            // View-model changes are mirrored into the dependency property on the context's
            // thread. The inequality check stops OnVisible from re-entering with a value that is
            // already equal.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.ThumbnailPanelVisible, () =>
                {
                    context.Send(_ => { if (viewerViewModel.Sidebar.ThumbnailPanelVisible != Visible)
                        Visible = viewerViewModel.Sidebar.ThumbnailPanelVisible; }, null);
                })
            );
            // Same pattern as above, for the enabled state.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.ThumbnailPanelEnabled, () =>
            {
                context.Send(_ => { if (viewerViewModel.Sidebar.ThumbnailPanelEnabled != Enabled)
                    Enabled = viewerViewModel.Sidebar.ThumbnailPanelEnabled; }, null);
            }));

            // Text writes through to the view model's thumbnails pane, so this sets the pane title
            // directly.
            Text = WpfResources.ThumbnailsPanel_Title;
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Only the listeners are released here. The panel holds nothing else that needs
            // disposing.
            _listeners.Dispose();
        }

        #region Visibility

        /// <summary>
        /// Identifies the <see cref="Visible" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(nameof(Visible), typeof (bool), typeof (ThumbnailsPanel), new PropertyMetadata(true, OnVisible));

        /// <inheritdoc/>
        protected internal override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.ThumbnailPanelVisible;
            set => ViewerViewModel.Sidebar.ThumbnailPanelVisible = value;
        }

        /// <summary>
        /// Writes the value to the view model, then reads it back. If the view model did not keep
        /// it, the property reverts to the view model's value.
        /// </summary>
        private static void OnVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pnl = (ThumbnailsPanel)d;
            var value = (bool)e.NewValue;
            pnl.VisibleRuntime = value;
            // This check keeps the dependency property from claiming a state the view model
            // refused.
            if (pnl.VisibleRuntime != value)
                pnl.Visible = pnl.VisibleRuntime;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is visible in the Sidebar.
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        #endregion

        #region Enabled

        /// <summary>
        /// Identifies the <see cref="Enabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(nameof(Enabled), typeof (bool), typeof (ThumbnailsPanel), new PropertyMetadata(true, OnEnabled));

        /// <inheritdoc/>
        protected internal override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.ThumbnailPanelEnabled;
            set => ViewerViewModel.Sidebar.ThumbnailPanelEnabled = value;
        }

        /// <summary>
        /// Same write-then-reconcile rule as OnVisible, for the enabled state.
        /// </summary>
        private static void OnEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pnl = (ThumbnailsPanel)d;
            var value = (bool)e.NewValue;
            pnl.EnabledRuntime = value;
            if (pnl.EnabledRuntime != value)
                pnl.Enabled = pnl.EnabledRuntime;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is enabled in the Sidebar.
        /// </summary>
        [DefaultValue(true)]
        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        #endregion

        #region Text

        /// <inheritdoc/>
        [DefaultValue("")]
        public override string Text
        {
            get => ViewerViewModel.Sidebar.ThumbnailsPane.Text;
            set => ViewerViewModel.Sidebar.ThumbnailsPane.Text = value;
        }

        #endregion
    }
}
