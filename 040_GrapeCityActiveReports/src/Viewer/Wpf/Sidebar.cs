using GrapeCity.ActiveReports.Viewer.Wpf.View;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    /// <summary>
    /// Represents the Sidebar.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed class Sidebar : DependencyObject, IDisposable
    {
        private readonly ViewerViewModel _viewerViewModel;
        private readonly DisposablesCollection _listeners = new DisposablesCollection();

        /// <summary>
        /// Initializes an instance of the Sidebar.
        /// </summary>
        /// <param name="viewerViewModel">Viewer's view model to interact with the WPF part of the viewer component.</param>
        /// <param name="context">Information on the current synchronization context.</param>
        internal Sidebar(ViewerViewModel viewerViewModel, SynchronizationContext context)
        {
            // The panels are built before the listeners are added, so each panel has its own
            // subscriptions in place first.
            TocPanel = new TocPanel(viewerViewModel, context);
            SearchPanel = new SearchPanel(viewerViewModel, context);
            ParametersPanel = new ParametersPanel(viewerViewModel, context);
            ThumbnailsPanel = new ThumbnailsPanel(viewerViewModel, context);
            InteractivityPanel = new InteractivityPanel(viewerViewModel, context);

            _viewerViewModel = viewerViewModel;
            // Copies the view model's width into the Width property on the context's thread. The
            // inequality check prevents OnWidth from echoing the same value back in a loop.
            _listeners.Add(viewerViewModel.Listen(m => m.SidebarWidth, () =>
            {
                if (viewerViewModel.SidebarWidth != Width) 
                    context.Send(_ => Width = viewerViewModel.SidebarWidth, null);
            }));

            // The listener is registered on ActiveTab but compares ActiveTabIndex with
            // SelectedIndex before marshalling the change.
            _listeners.Add(viewerViewModel.Sidebar.Listen(m => m.ActiveTab, ()=> 
            {
                if(viewerViewModel.Sidebar.ActiveTabIndex != SelectedIndex) 
                    context.Send(_ => SelectedIndex = viewerViewModel.Sidebar.ActiveTabIndex, null);
            }));
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Stop listening before disposing the panels, so no callback reaches a panel that has
            // already been disposed.
            _listeners.Dispose();
            TocPanel.Dispose();
            SearchPanel.Dispose();
            ParametersPanel.Dispose();
            ThumbnailsPanel.Dispose();
            InteractivityPanel.Dispose();
        }

        /// <summary>
        /// This forwards to the TOC panel, which holds the view.
        /// </summary>
        internal View.TocPanel TocView
        {
            get => TocPanel.TocView;
            set => TocPanel.TocView = value;
        }

        /// <summary>
        /// Gets the TOC (table of contents) panel definition.
        /// </summary>
        public TocPanel TocPanel { get; private set; }
        
        /// <summary>
        /// Gets the search panel definition.
        /// </summary>
        public SearchPanel SearchPanel { get; private set; }

        /// <summary>
        /// Gets the parameters panel definition.
        /// </summary>
        public ParametersPanel ParametersPanel { get; private set; }

        /// <summary>
        /// Gets the interactivity panel definition.
        /// </summary>
        public InteractivityPanel InteractivityPanel { get; private set; }

        /// <summary>
        /// Gets the thumbnails panel definition.
        /// </summary>
        public ThumbnailsPanel ThumbnailsPanel { get; private set; }

        #region SelectedIndex

        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(Sidebar),
                new PropertyMetadata(0, OnSelectedIndex));

        /// <summary>
        /// Every change is written straight to the view model, with no read-back. Unlike the
        /// panels' handlers, this one never corrects the value if the view model rejects it.
        /// </summary>
        private static void OnSelectedIndex(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sidebar = (Sidebar) d;
            var value = (int)e.NewValue;

            sidebar._viewerViewModel.Sidebar.ActiveTabIndex = value;
        }

        /// <summary>
        /// Gets or sets the zero-based index of the panel that is currently selected in the Sidebar.
        /// </summary>
        [DefaultValue(0)]
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// Occurs when the index of the currently selected panel in the Sidebar has changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// This never fires on its own when SelectedIndex changes. Callers must raise it
        /// explicitly.
        /// </summary>
        internal void RaiseSelectedIndexChanged(object sender)
        {
            SelectedIndexChanged?.Invoke(sender, EventArgs.Empty);
        }

        #endregion

        #region Width

        /// <summary>
        /// Identifies the <see cref="Width"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(int), typeof(Sidebar), new PropertyMetadata(200, OnWidth));

        /// <summary>
        /// Forwards the width to the view model with no range check, so zero or negative values
        /// pass through unchanged.
        /// </summary>
        private static void OnWidth(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sidebar = (Sidebar)d;
            var value = (int)e.NewValue;

            sidebar._viewerViewModel.SidebarWidth = value;
        }

        /// <summary>
        /// Gets or sets the width of the Sidebar.
        /// </summary>
        [DefaultValue(200)]
        public int Width
        {
            get => (int)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        #endregion

        /// <summary>
        /// Toggles (shows or hides) the sidebar.
        /// </summary>
        public void ToggleVisibility()
        {
            // The collapsed flag lives only in the view model, and each call inverts whatever
            // value it currently has.
            _viewerViewModel.SidebarCollapsed = !_viewerViewModel.SidebarCollapsed;
        }
    }
}
