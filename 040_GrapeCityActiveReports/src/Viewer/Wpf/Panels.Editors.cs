/*
 * Two sidebar panels, one for interactivity and one for parameters, keep their Visible and Enabled
 * dependency properties in step with flags on the sidebar view model. Changes on the model side
 * are marshalled through the given SynchronizationContext and copied to the property only when it
 * differs. Changes to the property go through VisibleRuntime or EnabledRuntime to the model and
 * are reverted when the model reads back another value. Text and Refresh forward to the panel's
 * view model, and Dispose stops the model listeners; both classes follow the same pattern with
 * different model members.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    /// <summary>
    /// Interactivity Panel.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Viewer.Wpf.SidebarPanel" />
    [DesignTimeVisible(false)]
    public sealed class InteractivityPanel:SidebarPanel
    {
        /// <summary>
        /// Holds the model subscriptions so Dispose can end them together.
        /// </summary>
        private readonly DisposablesCollection _listeners = new DisposablesCollection();

        internal InteractivityPanel(GrapeCity.Viewer.Common.ViewModel.ViewerViewModel viewerViewModel,
            SynchronizationContext context) : base(viewerViewModel)
        {
            // Listens for changes to InteractivityPanelVisible; the update runs through context so
            // the dependency property is set on the context's thread.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.InteractivityPanelVisible, () =>
            {
                // Send is synchronous, so the model's change notification waits until the property
                // has been updated.
                context.Send(_ =>
                {
                    // The comparison avoids a needless SetValue when the property already matches
                    // the model.
                    if (viewerViewModel.Sidebar.InteractivityPanelVisible != Visible)
                        Visible = viewerViewModel.Sidebar.InteractivityPanelVisible;
                }, null);
            }));

            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.InteractivityPanelEnabled, () =>
            {
                context.Send(_ =>
                {
                    if (viewerViewModel.Sidebar.InteractivityPanelEnabled != Enabled)
                        Enabled = viewerViewModel.Sidebar.InteractivityPanelEnabled;
                }, null);
            }));

            // Through the Text override below, this stores the localized title in the
            // interactivity pane's view model.
            Text = WpfResources.InteractivityPanel_Title;
        }

        /// <summary>
        /// The visible
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(InteractivityPanel),
                new PropertyMetadata(false, OnVisible));

        /// <summary>
        /// Runs when Visible changes: the new value is written to the model through VisibleRuntime
        /// and then read back.
        /// </summary>
        private static void OnVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (InteractivityPanel) d;
            var value = (bool) e.NewValue;
            panel.VisibleRuntime = value;

            // If the model does not keep the value, Visible is reset to the model's value; for
            // example, setting true while the model stays false puts Visible back to false. That
            // reset calls OnVisible again with the model's own value, which then matches on
            // read-back unless the model changes it once more.
            if (panel.VisibleRuntime != value)
            {
                panel.Visible = panel.VisibleRuntime;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="InteractivityPanel"/> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool Visible
        {
            // Reads the dependency property, not the model; the two agree once OnVisible or the
            // listener has synced them.
            get => (bool) GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        /// <summary>
        /// The enabled
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(InteractivityPanel),
                new PropertyMetadata(false, OnEnabled));

        /// <summary>
        /// Same write-then-verify round trip as OnVisible, for Enabled and EnabledRuntime.
        /// </summary>
        private static void OnEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (InteractivityPanel) d;
            var value = (bool) e.NewValue;
            panel.EnabledRuntime = value;

            if (panel.EnabledRuntime != value)
            {
                panel.Enabled = panel.EnabledRuntime;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="InteractivityPanel"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool Enabled
        {
            get => (bool) GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        [DefaultValue("")]
        public override string Text
        {
            // Text has no storage of its own; reads and writes go to the interactivity pane's view
            // model.
            get => ViewerViewModel.Sidebar.InteractivityPane.Text;
            set => ViewerViewModel.Sidebar.InteractivityPane.Text = value;
        }

        /// <summary>
        /// Only the model listeners are released; afterwards, model changes no longer reach the
        /// dependency properties.
        /// </summary>
        public override void Dispose()
        {
            _listeners.Dispose();
        }

        /// <inheritdoc />
        protected internal override bool VisibleRuntime
        {
            // The model flag is what OnVisible reads back to verify the dependency property's
            // value.
            get => ViewerViewModel.Sidebar.InteractivityPanelVisible;
            set => ViewerViewModel.Sidebar.InteractivityPanelVisible = value;
        }

        /// <inheritdoc />
        protected internal override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.InteractivityPanelEnabled;
            set => ViewerViewModel.Sidebar.InteractivityPanelEnabled = value;
        }
    }

    /// <summary>
    /// This is Parameters Panel. Used to manage parameters editors, including properties, list of editors
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Viewer.Wpf.SidebarPanel" />
    [DesignTimeVisible(false)]
    public sealed class ParametersPanel : SidebarPanel
    {
        private readonly DisposablesCollection _listeners = new DisposablesCollection();

        /// <summary>
        /// Same wiring as InteractivityPanel, bound to ParamsPanelVisible, ParamsPanelEnabled and
        /// the parameters view model.
        /// </summary>
        internal ParametersPanel(GrapeCity.Viewer.Common.ViewModel.ViewerViewModel viewerViewModel,
            SynchronizationContext context) : base(viewerViewModel)
        {
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.ParamsPanelVisible, () =>
            {
                context.Send(_ =>
                {
                    // Copies the model flag to Visible only when they differ, on the context's
                    // thread.
                    if (viewerViewModel.Sidebar.ParamsPanelVisible != Visible)
                        Visible = viewerViewModel.Sidebar.ParamsPanelVisible;
                }, null);
            }));

            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.ParamsPanelEnabled, () =>
            {
                context.Send(_ =>
                {
                    if (viewerViewModel.Sidebar.ParamsPanelEnabled != Enabled)
                        Enabled = viewerViewModel.Sidebar.ParamsPanelEnabled;
                }, null);
            }));

            Text = WpfResources.ParametersPanel_Title;
        }

        /// <summary>
        /// The visible
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(ParametersPanel),
                new PropertyMetadata(false, OnVisible));

        private static void OnVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (ParametersPanel) d;
            var value = (bool) e.NewValue;
            panel.VisibleRuntime = value;

            // Reverts Visible to the model's value when the model does not keep the new one, as in
            // InteractivityPanel.
            if (panel.VisibleRuntime != value)
            {
                panel.Visible = panel.VisibleRuntime;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ParametersPanel"/> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool Visible
        {
            get => (bool) GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        /// <summary>
        /// The enabled
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(ParametersPanel),
                new PropertyMetadata(false, OnEnabled));

        private static void OnEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (ParametersPanel) d;
            var value = (bool) e.NewValue;
            panel.EnabledRuntime = value;

            // Reverts Enabled to the model's value when the model does not keep the new one.
            if (panel.EnabledRuntime != value)
            {
                panel.Enabled = panel.EnabledRuntime;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ParametersPanel"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool Enabled
        {
            get => (bool) GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        [DefaultValue("")]
        public override string Text
        {
            // Reads and writes ParamsViewModel.Text, so the title set in the constructor is stored
            // there.
            get => ViewerViewModel.Sidebar.ParamsViewModel.Text;
            set => ViewerViewModel.Sidebar.ParamsViewModel.Text = value;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            _listeners.Dispose();
        }

        /// <inheritdoc />
        protected internal override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.ParamsPanelVisible;
            set => ViewerViewModel.Sidebar.ParamsPanelVisible = value;
        }

        /// <inheritdoc />
        protected internal override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.ParamsPanelEnabled;
            set => ViewerViewModel.Sidebar.ParamsPanelEnabled = value;
        }

        /// <inheritdoc />
        public override void Refresh()
        {
            // Refresh is delegated to the parameters view model; the panel holds only its
            // listeners.
            ViewerViewModel.Sidebar.ParamsViewModel.Refresh();
        }
    }
}
