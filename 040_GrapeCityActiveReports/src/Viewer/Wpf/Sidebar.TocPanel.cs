using GrapeCity.ActiveReports.Viewer.Wpf.View;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    /// <summary>
    /// Provides options for the Sidebar TOC panel (document map).
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class TocPanel : SidebarPanel
    {
        private readonly DisposablesCollection _listeners = new DisposablesCollection();

        /// <summary>
        /// Initializes an instance of the TOC panel.
        /// </summary>
        /// <param name="viewerViewModel">Viewer's view model to interact with the WPF part of the viewer component.</param>
        /// <param name="context">Information on the current synchronization context.</param>
        internal TocPanel(GrapeCity.Viewer.Common.ViewModel.ViewerViewModel viewerViewModel, SynchronizationContext context)
            : base(viewerViewModel)
        {
            // Mirrors the view model's TOC visibility on the context's thread. The inequality
            // check prevents an echo loop with OnVisible.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.TocPanelVisible, () =>
            {
                context.Send(_ =>
                {
                    if (viewerViewModel.Sidebar.TocPanelVisible != Visible)
                        Visible = viewerViewModel.Sidebar.TocPanelVisible;
                }, null);
            })
            );
            // Same pattern as above, for the enabled state.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.TocPanelEnabled, () =>
            {
                context.Send(_ =>
                {
                    if (viewerViewModel.Sidebar.TocPanelEnabled != Enabled)
                        Enabled = viewerViewModel.Sidebar.TocPanelEnabled;
                }, null);
            }));

            // Text writes through to the view model's Toc.Text, so this sets the document-map
            // title.
            Text = WpfResources.DocumentMapPanel_Title;
            // This sets the property to true, while its registered metadata default is false. The
            // change fires OnExpanded, which pushes true into the view model.
            SetValue(ExpandedProperty, true);
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            _listeners.Dispose();
        }

        /// <summary>
        /// This can be null until a view is assigned. SelectedItem handles that case and returns
        /// null.
        /// </summary>
        internal View.TocPanel TocView { get; set; }

        #region Visibility

        /// <summary>
        /// Identifies the <see cref="Visible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(nameof(Visible), typeof (bool), typeof (TocPanel), new PropertyMetadata(false, OnVisible));

        /// <inheritdoc/>
        protected internal override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.TocPanelVisible;
            set => ViewerViewModel.Sidebar.TocPanelVisible = value;
        }

        /// <summary>
        /// Writes the value to the view model, then reconciles. If the view model keeps a different
        /// value, Visible is reset to it.
        /// </summary>
        private static void OnVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pnl = (TocPanel)d;
            var value = (bool)e.NewValue;
            pnl.VisibleRuntime = value;
            if (pnl.VisibleRuntime != value)
                pnl.Visible = pnl.VisibleRuntime;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is visible in the Sidebar.
        /// </summary>
        [DefaultValue(false)]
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
            DependencyProperty.Register(nameof(Enabled), typeof (bool), typeof (TocPanel), new PropertyMetadata(false, OnEnabled));
        
        /// <inheritdoc/>
        protected internal override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.TocPanelEnabled;
            set => ViewerViewModel.Sidebar.TocPanelEnabled = value;
        }

        /// <summary>
        /// Same write-then-reconcile rule as OnVisible, for the enabled state.
        /// </summary>
        private static void OnEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pnl = (TocPanel)d;
            var value = (bool)e.NewValue;
            pnl.EnabledRuntime = value;
            if (pnl.EnabledRuntime != value)
                pnl.Enabled = pnl.EnabledRuntime;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is enabled in the Sidebar.
        /// </summary>
        [DefaultValue(false)]
        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        #endregion
        
        #region EnableExpanded

        /// <summary>
        /// Identifies the <see cref="Expanded"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandedProperty =
            DependencyProperty.Register(nameof(Expanded), typeof(bool), typeof(TocPanel),
                new PropertyMetadata(false, OnExpanded));

        /// <summary>
        /// The local variable is named collapsed, but it holds the new Expanded value and is stored
        /// unchanged in Toc.Expanded.
        /// </summary>
        private static void OnExpanded(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toc = (TocPanel) d;
            var collapsed = (bool) e.NewValue;

            toc.ViewerViewModel.Sidebar.Toc.Expanded = collapsed;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the TOC (document map) panel is expanded.
        /// </summary>
        [DefaultValue(true)]
        public bool Expanded
        {
            get => (bool)GetValue(ExpandedProperty);
            set => SetValue(ExpandedProperty, value);
        }

        #endregion

        /// <summary>
        /// Gets an item that is selected in the TOC panel.
        /// </summary>
        [Browsable(false)]
        [DefaultValue((string)null)]
        public object SelectedItem
        {
            // Returns null while no TOC view is attached.
            get => TocView?.SelectedItem;
        }

        #region Text

        /// <inheritdoc/>
        [DefaultValue("")]
        public override string Text
        {
            get => ViewerViewModel.Sidebar.Toc.Text;
            set => ViewerViewModel.Sidebar.Toc.Text = value;
        }

        #endregion

        /// <summary>
        /// Restores the panel's layout to its initial state.
        /// </summary>
        public override void Clear()
        {
            // Clearing and refreshing both run through view-model commands, each called with a
            // null parameter.
            ViewerViewModel.Sidebar.Toc.ClearToc.Execute(null);
        }

        /// <summary>
        /// Refreshes the panel.
        /// </summary>
        public override void Refresh()
        {
            ViewerViewModel.Sidebar.Toc.RefreshToc.Execute(null);
        }
    }
}
