using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    /// <summary>
    /// Provides options for the Sidebar's Search panel.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class SearchPanel : SidebarPanel
    {
        private readonly DisposablesCollection _listeners = new DisposablesCollection();

        /// <summary>
        /// Initializes an instance of the Search panel.
        /// </summary>
        /// <param name="viewerViewModel">Viewer's view model to interact with the WPF part of the viewer component.</param>
        /// <param name="context">Information on the current synchronization context.</param>
        internal SearchPanel(GrapeCity.Viewer.Common.ViewModel.ViewerViewModel viewerViewModel,
            SynchronizationContext context)
            : base(viewerViewModel)
        {
            // Mirror view-model changes into the dependency property. The listener may fire on a
            // non-UI thread, so the assignment is marshalled through context.Send.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.SearchPanelVisible, () =>
            {
                // Writing only when the values differ stops the loop where OnVisible writes the
                // same value back to the view model and it raises the change again.
                context.Send(_ =>
                {
                    if (viewerViewModel.Sidebar.SearchPanelVisible != Visible)
                        Visible = viewerViewModel.Sidebar.SearchPanelVisible;
                }, null);
            }));
            // Same pattern as above, for the enabled state.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.SearchPanelEnabled, () =>
            {
                context.Send(_ =>
                {
                    if (viewerViewModel.Sidebar.SearchPanelEnabled != Enabled)
                        Enabled = viewerViewModel.Sidebar.SearchPanelEnabled;
                }, null);
            }));

            // The title is stored in the view model's search pane through the Text override, not
            // in a local field.
            Text = WpfResources.SearchPanel_Title;
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Dropping the listeners ends the view-model subscriptions, so later changes no longer
            // reach this panel.
            _listeners.Dispose();
        }

        #region Visibility

        /// <summary>
        /// Identifies the <see cref="Visible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(SearchPanel),
                new PropertyMetadata(true, OnVisible));

        /// <inheritdoc/>
        protected internal override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.SearchPanelVisible;
            set => ViewerViewModel.Sidebar.SearchPanelVisible = value;
        }

        /// <summary>
        /// Pushes the new value into the view model. If the view model ends up holding a different
        /// value, the property is reset to match it, so the view model's value wins.
        /// </summary>
        private static void OnVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pnl = (SearchPanel)d;
            var value = (bool)e.NewValue;
            pnl.VisibleRuntime = value;
            // Reading back after the write covers the case where the view model does not keep the
            // value it was given. Without this check the dependency property and the view model
            // could hold different values.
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
            DependencyProperty.Register(nameof(Enabled), typeof (bool), typeof(SearchPanel),
                new PropertyMetadata(true, OnEnabled));

        /// <inheritdoc/>
        protected internal override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.SearchPanelEnabled;
            set => ViewerViewModel.Sidebar.SearchPanelEnabled = value;
        }

        /// <summary>
        /// Same write-then-reconcile rule as OnVisible, for the enabled state.
        /// </summary>
        private static void OnEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pnl = (SearchPanel)d;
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
            get => ViewerViewModel.Sidebar.SearchPane.Text;
            set => ViewerViewModel.Sidebar.SearchPane.Text = value;
        }

        #endregion

        /// <summary>
        /// Restore the panel's layout to its initial state.
        /// </summary>
        public override void Clear()
        {
            // Clearing runs through the view model's command. The panel holds no layout state of
            // its own.
            ViewerViewModel.Sidebar.SearchPane.Clear.Execute(null);
        }
    }
}
