/*
 * Hosts report viewing inside a WinForms UserControl. The constructor builds a ViewerModel for
 * state, wraps it in a ViewerViewModel, and attaches views bound to that view model: two
 * ReportPaneView panes in a split container, a sidebar, the main and touch toolbars, context
 * menus, a find dialog, an error panel and a wait notification. Listen subscriptions on the model
 * carry changes back out. They raise the control's public events (RefreshReport, LoadCompleted,
 * ErrorOccured, Find, ZoomChanged) and reconfigure the layout for dashboard, touch and theme
 * changes. Most public properties forward to the model's current pane or to the view model, while
 * loading, export and rendering go through the internal ViewerApi. The _refreshCalled flag makes
 * sure RefreshReport is raised before each LoadCompleted or ErrorOccured.
 */
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Document;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Export;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Dialog;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.WinformsSpecific;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq.Expressions;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Tools;
using Viewer = GrapeCity.ActiveReports.Viewer.Win.Viewer;


namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Represents an ActiveReports Viewer control you can use to display report documents in a Windows Form application. 
	/// It can display pages sequentially to make searching through the document easier.
	/// </summary>
	[ToolboxBitmap(typeof(Properties.Resources),"resources.Viewer.bmp")]
	[ToolboxItem(true)]
	[DescriptionRes("Desc_Viewer")]
	[LicenseProvider(typeof(Internal.ViewerLicenseProvider))]
	public class Viewer : UserControl, Windows.Forms.IUserInputConsumer, IObservableColorableControl
	{
	    /// <summary>
	    /// Runs once, before the first Viewer is created or any static member is used, and
	    /// registers Properties.Resources with the strings type through EmbeddedResourceManager.
	    /// </summary>
	    static Viewer()
	    {
            EmbeddedResourceManager.InjectTo(typeof(strings), typeof(Properties.Resources));
	    }

        /// <summary>
        /// Gets the <see cref="GrapeCity.ActiveReports.Viewer.Common.Internal.ViewerApi"/> that used to control the report viewer.
        /// </summary>
        internal Common.Internal.ViewerApi Api
		{
			// Assigned once in the constructor. The public Export, Render, LoadDocument, Document
			// and PreviewPages members all go through this same instance.
			get { return _api; }
		}

		/// <summary>
		/// Nested conditional over the license kept from the constructor. An unlicensed value gives
		/// None. A licensed professional license gives Professional, or ProfessionalTrial when it
		/// is a trial. Any other licensed value gives Standard, or StandardTrial when it is a
		/// trial.
		/// </summary>
		[Browsable(false)]
		private LicenseLevel LicenseLevel => Internal.LicenseChecker.IsLicensed(_license)
			? Internal.LicenseChecker.IsProLicensed(_license)
				? Internal.LicenseChecker.IsTrial(_license) ? LicenseLevel.ProfessionalTrial : LicenseLevel.Professional
				: Internal.LicenseChecker.IsTrial(_license) ? LicenseLevel.StandardTrial : LicenseLevel.Standard
			: LicenseLevel.None;

	    /// <summary>
		/// Gets or sets a value indicating whether the toolbar has visibility or not.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal bool ToolStripVisibility
		{
			// Affects only mainToolstrip and never the touch strip. SwitchTouchMode also writes
			// mainToolstrip.Visible, so a later touch mode or constructor switch overrides a value
			// set through this property.
			get { return mainToolstrip.Visible; }
			set { mainToolstrip.Visible = value; }
		}

			/// <summary>
			/// Produces two background elements for the viewer itself: the first recolors the
			/// grayed area around pages and the second recolors the page background, each converted
			/// through ToGcColor. Both share ControlType.Viewer and ElementType.Background, so a
			/// theming caller that applies one background color to matching elements sets both
			/// model colors.
			/// </summary>
			[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<ColorableElement> GetElements()
		{
			var viewerElements = new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.Viewer,
					ElementType = ElementType.Background,
					ApplyColor = color => { _viewerModel.GrayedAreaColor = ToGcColor(color); }
				},
                new ColorableElement
                {
					ControlType = ControlType.Viewer,
                    ElementType = ElementType.Background,
                    ApplyColor = color => { _viewerModel.PagesBackColor = ToGcColor(color); }
                },
			};

			// Concat is lazy, so the toolstrip container's elements are only enumerated when the
			// caller iterates the result.
			return viewerElements.Concat(toolStripContainer1.GetComponentElements());
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			// The cast requires ContextMenuStrip to be of a type implementing
			// IMouseModeContextMenu; the constructor installs a MouseModeContextMenu there. A
			// replacement strip of another type makes this method throw InvalidCastException,
			// while a null strip casts to null.
			return new IColorableControl[]
			{
				_sidebarView,
				(IMouseModeContextMenu)ContextMenuStrip,
				mainToolstrip,
				_errorPanel
			};
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors
		{
			get; set;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged
		{
			// The constructor combines OnColorsChanged into this delegate with += and Dispose
			// removes it. Assigning a new delegate outright drops that subscription, so the
			// control stops repainting itself on color changes.
			get;
			set;
		}

		/// <summary>
		/// Intercepts two window messages. For WM_CONTEXTMENU it suppresses the menu over an
		/// expanded sidebar and swaps in the touch menu when the click came from touch. For
		/// WM_GESTURENOTIFY it closes any open menu before passing the message on.
		/// </summary>
		protected override void WndProc(ref Message m)
        {
            //ContextMenu open over sidebar, workaround for post, lparam -1 if shift+f10 for
            if (m.Msg == WmContextMenu)
            {
                // lParam carries the screen position packed into one integer, and a
                // keyboard-invoked menu arrives as (-1,-1).
                System.Drawing.Point pt = NativeMethods.GetPointFromLParam(m.LParam.ToInt32());
                bool contextMenuLocationIsKeyboard = IsContextMenuLocationFromKeyboard(pt);
                // The sidebar test uses client coordinates and is skipped for keyboard menus
                // because (-1,-1) is not a real position. Example: with SidebarWidth 200, a
                // right-click at client X 150 is swallowed here, while X 250 continues to the
                // touch check or base.
                if (!contextMenuLocationIsKeyboard && !ViewModel.SidebarCollapsed && PointToClient(pt).X < ViewModel.SidebarWidth)
                {
                    return;
                }
                // Touch-originated menus never reach base, so the mouse-mode ContextMenuStrip is
                // not shown for them.
                if (IsMouseEventFromTouch)
                {
                    if (TouchContextMenuStrip != null)
                    {
                        if (contextMenuLocationIsKeyboard)
                        {
                            // A keyboard-invoked touch menu has no pointer position, so it is
                            // anchored at the control's top-left corner converted to screen
                            // coordinates.
                            pt = PointToScreen(new System.Drawing.Point(0, 0));
                        }
                        TouchContextMenuStrip.Show(pt);
                    }
                    // Returns even when TouchContextMenuStrip is null, in which case a touch
                    // context request shows no menu at all.
                    return;
                }
            }
            else if (m.Msg == WmGestureNotify)
            {
                // A starting gesture closes whichever menu is open. Unlike the context menu
                // branch, the message still falls through to base.
                if (TouchContextMenuStrip != null && TouchContextMenuStrip.Visible)
                {
                    TouchContextMenuStrip.Close();
                }
                if (ContextMenuStrip != null && ContextMenuStrip.Visible)
                {
                    ContextMenuStrip.Close();
                }
            }
            // Mouse context menus outside the sidebar and all other messages get default handling,
            // which is where ContextMenuStrip is shown.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Dashboard documents get the galley mode command if it can run, a single page view and
        /// free zoom at exactly 1. Zoom = 1f goes through the Zoom setter, which throws
        /// InvalidOperationException when the current pane uses paged scrolling. Passing false
        /// changes none of these settings.
        /// </summary>
        private void SetDashboardViewMode(bool isDashboard)
        {
            if (isDashboard)
            {
                if (_viewerViewModel.Toolbar.SetGalleyMode.CanExecute(null))
                    _viewerViewModel.Toolbar.SetGalleyMode.Execute(null);
                ViewType = ViewType.SinglePage;
                _viewerModel.CurrentPane.ZoomMode = ZoomMode.Free;
                Zoom = 1f;
            }
        }

        /// <summary>
        /// Called on every IsDashboard or Document change. After the secondary pane is hidden, the
        /// primary pane is selected so that navigation and CurrentPane-based properties target the
        /// visible pane.
        /// </summary>
        private void ConfigureControlsByDashboardMode(bool isDashboard)
        {
            SetDashboardViewMode(isDashboard);
            SetViewSplitterByDashboardMode(isDashboard);
            SetSecondaryViewByDashboardMode(isDashboard);
            if (isDashboard)
                _viewerModel.IsPrimaryPaneSelected = true;
        }

        /// <summary>
        /// A splitter distance of 0 collapses Panel1, which holds the secondary pane. For
        /// non-dashboard documents the splitter is unfixed but the distance is left as it was.
        /// Because this runs on each document change, it rewrites the value exposed through
        /// AllowSplitter.
        /// </summary>
        private void SetViewSplitterByDashboardMode(bool isDashboard)
        {
            if (isDashboard)
            {
                _reportPanesContainer.SplitterDistance = 0;
            }
            _reportPanesContainer.IsSplitterFixed = isDashboard;
        }

        private void SetSecondaryViewByDashboardMode(bool isDashboard)
        {
            // The secondary pane is both disabled and hidden in dashboard mode so it can take
            // neither focus nor input.
            _secondary.Enabled = !isDashboard;
            _secondary.Visible = !isDashboard;
        }

        private static bool IsContextMenuLocationFromKeyboard(System.Drawing.Point location)
        {
            // Both coordinates must be -1, so a real click at (-1, 5) is not treated as a keyboard
            // invocation.
            return location.X == -1 && location.Y == -1;
        }

        /// <summary>
        /// Virtual and internal so a derived type can replace the native check. WndProc reads this
        /// flag, and IsTouchSupported feeds both toolbar bindings and SwitchTouchMode.
        /// </summary>
        internal virtual bool IsMouseEventFromTouch => NativeMethods.IsMouseEventFromTouch;

        internal virtual bool IsTouchSupported => NativeMethods.IsMultiTouchReady;

        /// <summary>
        /// Creates the panel hidden and docked at the top of the report area, bound to the
        /// ErrorPane view model. The Errors listener shows it, and the search-highlight listener
        /// hides it again.
        /// </summary>
        private void CreateErrorPanel(WindowsApplicationContext context, ViewerModel viewerModel)
        {
            _errorPanel = new ErrorPanel(context, viewerModel)
            {
                Dock = DockStyle.Top,
                Visible = false
            };
            _errorPanel.BindToModel(_viewerViewModel.ErrorPane);
            displayAreaSplitContainer.Panel2.Controls.Add(_errorPanel);
        }

		/// <summary>
		/// Handles the FontChanged event.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// Toolbar is still null the first time this runs: the constructor sets Font before it
			// creates the ViewerToolbar wrappers. Only the main toolbar follows the control font,
			// and the touch toolbar is left unchanged.
			if (Toolbar != null)
			{
				Toolbar.Font = Font;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Keys are looked up in the same storage that GetShortcutCommands and
			// SetShortcutCommandState expose. A key without an entry goes straight to base.
			var viewerShortcut = _toolbarShortcutStorage.GetViewerShortcut(keyData);
			if (viewerShortcut != null)
			{
				if (!viewerShortcut.Enable)
				{
					// Returning false without calling base skips the base command-key processing
					// for a disabled shortcut, and the key continues to normal key dispatch.
					return false;
				}

				if (viewerShortcut.Action != null)
				{
					viewerShortcut.Action();
					// The action has already run, but only these five combinations are consumed by
					// returning true. Any other shortcut with an action also falls through to
					// base, so the key can trigger further handling. Example: Ctrl+F runs its
					// action and stops here, while another mapped key runs its action and is then
					// processed by base as well.
					switch (keyData)
					{
						case Keys.Control | Keys.F:
						case Keys.Control | Keys.T:
						case Keys.Control | Keys.P:
						case Keys.Control | Keys.C:
						case Keys.Control | Keys.V:
							return true;
					}
				}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Set at the start of Dispose so that repeated or re-entrant calls return at once.
		/// CanExport also reads it to return false after teardown.
		/// </summary>
		private bool _isDisposed;
        /// <summary>
		/// Releases the unmanaged resources used by the Viewer and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
	        try
	        {
		        // On the finalizer path only the base class cleanup runs. Managed members are left
		        // alone, since they may already have been finalized.
		        if (!disposing)
		        {
			        base.Dispose(false);
			        return;
		        }

		        // Unsubscribes first, then disposes the container, the api, both panes, the find
		        // dialog, the view model, the wait view and the toolstrip container, and finally
		        // the base. Any exception is caught and dropped. A failure partway through
		        // therefore skips the remaining items but never leaves Dispose.
		        ColorsChanged -= OnColorsChanged;
		        components?.Dispose();
		        _api?.Dispose();
		        _primary?.Dispose();
		        _secondary?.Dispose();
		        _findDialog?.Dispose();
		        _viewerViewModel?.Dispose();
		        _waitNotificationView?.Dispose();
		        toolStripContainer1?.Dispose();
		        base.Dispose(true);
	        }
	        catch (Exception)
	        {
		        // ignored
	        }
        }

		[Browsable(false)]
        internal ViewerViewModel ViewModel => _viewerViewModel;

        /// <summary>
        /// Both branches rebuild the find dialog because FindDialogForm takes its theme in its
        /// constructor. The old dialog is disposed before a new one is created and bound to the
        /// same FindDialog view model. Modern sets white backgrounds and any other theme restores
        /// DefaultBackColor. Layout is suspended so the strip and sidebar mode changes apply as one
        /// pass.
        /// </summary>
        private void SwitchUITheme()
        {
            SuspendLayout();
            if (_viewerModel.UITheme == UITheme.Modern)
            {
                displayAreaSplitContainer.BackColor = System.Drawing.Color.White;
                toolStripContainer1.TopToolStripPanel.BackColor = System.Drawing.Color.White;
                _touchModeToolstrip.SetMode(_viewerModel.UITheme, _viewerViewModel.Toolbar);
                mainToolstrip.SetMode(_viewerModel.UITheme);
                _findDialog.Dispose();
                _findDialog = new FindDialogForm(_viewerModel.UITheme) {OwnerControl = this };
                _findDialog.BindToModel(_viewerViewModel.FindDialog);
                _sidebarView.SetMode(_viewerModel.UITheme);
            }
            else
            {
                _findDialog.Dispose();
                _findDialog = new FindDialogForm(_viewerModel.UITheme) {OwnerControl = this };
                _findDialog.BindToModel(_viewerViewModel.FindDialog);
                displayAreaSplitContainer.BackColor = DefaultBackColor;
                toolStripContainer1.TopToolStripPanel.BackColor = DefaultBackColor;
                mainToolstrip.SetMode(_viewerModel.UITheme);
                _touchModeToolstrip.SetMode(_viewerModel.UITheme, _viewerViewModel.Toolbar);
                _sidebarView.SetMode(_viewerModel.UITheme);
            }
            ResumeLayout();
        }

		private void SwitchTouchMode()
		{
			SuspendLayout();
			// Utility.ToBool combines the TouchMode setting with IsTouchSupported into a single
			// flag, and exactly one of the two strips ends up visible.
			var isTouchMode = Utility.ToBool(TouchMode, IsTouchSupported);
			// The casts give both arms of each conditional a common type. The strip being shown is
			// moved to Left 0 so it starts at the panel's edge whichever strip was visible before.
			var hiddenStrip = isTouchMode ? (ToolStrip) mainToolstrip : _touchModeToolstrip;
            var visibleStrip = isTouchMode ? (Control)_touchModeToolstrip : mainToolstrip;
            hiddenStrip.Visible = false;
            visibleStrip.Left = 0;
			visibleStrip.Visible = true;
			// Need to redraw Splitter control manualy
            displayAreaSplitContainer.SplitterWidth = _reportPanesContainer.SplitterWidth =
                isTouchMode ? TouchModeSplitterWidth : MouseModeSplitterWidth;
            ResumeLayout();
		}

		/// <summary>
		/// Handed to ViewerApi in the constructor as its refresh callback. It does nothing in
		/// design mode and repaints all four command surfaces, skipping a null context menu.
		/// </summary>
		private void RefreshToolbar()
		{
			if (DesignMode)
			{
				return;
			}

			mainToolstrip.Refresh();
			ContextMenuStrip?.Refresh();
			_touchModeToolstrip.Refresh();
			TouchContextMenuStrip?.Refresh();
		}

		private void RaiseFind(GrapeCity.Viewer.Common.Model.SearchResult result)
		{
			// Copying the delegate to a local keeps it from changing between the null check and
			// the call. The search result becomes FindEventArgs carrying IsValid and the page
			// index.
			FindEventHandler handler = Find;
			if (handler != null)
				handler(this, new FindEventArgs(result.IsValid, result.PageIndex));
		}

		private void RaiseHyperLink(MouseButtons button, string hyperLink, out bool handled)
		{
			// handled stays false when nobody subscribes. The OnAction command copies it into the
			// action's Handled flag, so the default hyperlink handling runs unless a subscriber
			// sets Handled.
			handled = false;
			var handler = HyperLink;
			if (handler != null)
			{
				var args = new HyperLinkEventArgs(button, hyperLink);
				handler(this, args);
                handled = args.Handled;
			}
		}

		private void RaiseRefreshReport()
		{
			var handler = RefreshReport;
			if (handler != null)
                handler(this, EventArgs.Empty);
            // The flag is set even when RefreshReport has no subscribers, so the next error or
            // completion will not raise it a second time.
            _refreshCalled = true;
		}

		private void RaiseErrorOccurred(GrapeCity.Viewer.Common.Model.ErrorInfo error)
		{
			// Guarantees that RefreshReport precedes ErrorOccured for each load. The flag is then
			// cleared so the next load starts fresh. Example: LoadState becomes InProgress,
			// RefreshReport is raised and the flag becomes true. A later error finds the flag set,
			// skips the refresh, clears the flag and raises ErrorOccured.
			if (!_refreshCalled)
                RaiseRefreshReport();
            _refreshCalled = false;
			var handler = ErrorOccured;
			if (handler != null)
                handler(this, error);
        }

		private void RaiseLoadCompleted()
        {
            // Same pairing as for errors: a completion that was not preceded by an InProgress
            // notification raises RefreshReport first, then LoadCompleted.
            if (!_refreshCalled)
                RaiseRefreshReport();
            _refreshCalled = false;
            var handler = LoadCompleted;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaiseZoomChanged(double zoom)
        {
            // Raised with the current pane's ZoomValue by the listener in the constructor. Fit
            // modes also report their computed value here, whereas the Zoom getter returns
            // sentinels for them.
            ZoomChangedEventHandler handler = ZoomChanged;
            if (handler != null)
                handler(this, new ZoomChangedEventArgs(zoom));
        }

        private void RaiseTableOfContentsSelectedIndexChanged()
        {
            // Raised on every ActiveSidebarPane change, alongside
            // Sidebar.RaiseSelectedIndexChanged.
            EventHandler handler = TableOfContentsSelectedIndexChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region Event consumers

        /// <summary>
        /// Both report panes receive this control in their constructors. These explicit
        /// implementations pass input handed over through IUserInputConsumer into the control's own
        /// protected On* methods, so the Viewer raises its Click, mouse and key events for input
        /// that arrives inside the panes.
        /// </summary>
        void Windows.Forms.IUserInputConsumer.ConsumeClick(EventArgs e)
        {
            OnClick(e);
        }

        void Windows.Forms.IUserInputConsumer.ConsumeDoubleClick(EventArgs e)
        {
            OnDoubleClick(e);
        }

        void Windows.Forms.IUserInputConsumer.ConsumeMouseUp(MouseEventArgs e)
        {
            OnMouseUp(e);
        }

	    void Windows.Forms.IUserInputConsumer.ConsumeMouseMove(MouseEventArgs e)
	    {
		    OnMouseMove(e);
	    }

	    void Windows.Forms.IUserInputConsumer.ConsumeMouseDown(MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        void Windows.Forms.IUserInputConsumer.ConsumeKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        void Windows.Forms.IUserInputConsumer.ConsumeKeyPress(KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        void Windows.Forms.IUserInputConsumer.ConsumeKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        #endregion

        /// <summary>
        /// Converts through the packed ARGB integer, so alpha is kept. Example: FromArgb(128, 0, 0,
        /// 255) arrives as the same 128-alpha blue.
        /// </summary>
        private static GrapeCity.Viewer.Common.Color ToGcColor(System.Drawing.Color color) => GrapeCity.Viewer.Common.Color.FromArgb(color.ToArgb());

        /// <summary>
        /// Only Win32Exception is swallowed; any other exception type propagates to the caller.
        /// </summary>
        internal static void SafeWin32Call(Action action)
        {
            try
            {
                action();
            }
            catch (Win32Exception)
            {
            }
        }

        internal void FocusPrimaryView()
        {
            _primary.FocusVisibleView();
        }

        #region ReportProperties

        internal int GetPageCount()
        {
            // A null PageCount is reported as -1, which keeps it distinct from a real document
            // with 0 pages.
            return _viewerModel.Document.PageCount ?? -1;
        }

        internal Control GetPrimarySinglePageView() => _primary.GetSinglePageView();

        #endregion

        #region Toolbar control
		/// <summary>
		/// Represents an individual toolbar element in the ActiveReports <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer">Viewer control</see>.
		/// </summary>
		[Browsable(false)]
		public class ViewerToolbar
		{
			/// <summary>
			/// Wraps a single ToolStrip. The constructor creates one wrapper for the main strip and
			/// one for the touch strip, and the internal constructor keeps callers from creating
			/// others.
			/// </summary>
			private readonly ToolStrip _toolStrip;

			internal ViewerToolbar(ToolStrip toolStrip)
			{
				_toolStrip = toolStrip;
			}

			/// <summary>
			/// Gets the toolbar ToolStrip control object.
			/// </summary>
			[Obsolete("Use ToolStrip property instead")]
			public ToolStrip MainBar => ToolStrip;

			/// <summary>
			/// Gets the toolbar ToolStrip control object.
			/// </summary>
	        public ToolStrip ToolStrip => _toolStrip;

            /// <summary>
            /// Gets the ToolStrip control that represents the viewer navigation button toolbar.
            /// </summary>
            [Obsolete("NavigationBar is deprecated", true)]
			public ToolStrip NavigationBar => null;

		    /// <summary>
			/// Gets the ToolStrip control that represents the mouse mode button toolbar.
			/// </summary>
            [Obsolete("MouseModeBar is deprecated, use MouseModeButtonsVisible instead", true)]
            public ToolStrip MouseModeBar => null;

            /// <summary>
            /// Represents the font to be used on the report viewer toolbar.
            /// </summary>
            [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		    public System.Drawing.Font Font
			{
				// Reads and writes the wrapped strip directly. OnFontChanged assigns the control's
				// font here for the main toolbar only.
				get { return ToolStrip.Font; }
				set
				{
					ToolStrip.Font = value;
				}
			}

			/// <summary>
			/// Return name.
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				// Returns the same fixed label for both wrappers, whichever strip is wrapped.
				return "ViewerToolbar";
			}
		}

	    #endregion

        /// <summary>
        /// The secondary pane sits in _reportPanesContainer.Panel1 and the primary pane in Panel2.
        /// A splitter distance of 0 therefore hides the secondary pane, which is what SplitView and
        /// the dashboard layout rely on.
        /// </summary>
        private readonly ReportPaneView _primary;
        private readonly ReportPaneView _secondary;
        private readonly SidebarView _sidebarView;
        private readonly ViewerViewModel _viewerViewModel;
        /// <summary>
        /// Not readonly because SwitchUITheme disposes it and replaces it with a form built for the
        /// new theme.
        /// </summary>
        private FindDialogForm _findDialog;
        private readonly ToolbarShortcutsStorage _toolbarShortcutStorage;

        private readonly WindowsApplicationContext _context;

        private readonly ViewerModel _viewerModel;
        private readonly Sidebar _sidebarApi;

        /// <summary>
        /// Configuration key read in the constructor to choose which print dialog flag, if any, to
        /// add to PrintingSettings.
        /// </summary>
        private const string printDialogStyleKey = "PrintDialogStyle";
		private readonly Common.Internal.ViewerApi _api;
        /// <summary>
        /// Set when RefreshReport is raised and cleared when LoadCompleted or ErrorOccured is
        /// raised. It links the two so that each completion or error has exactly one preceding
        /// refresh.
        /// </summary>
        private bool _refreshCalled;
        /// <summary>
        /// Not readonly because CreateErrorPanel assigns it rather than the constructor body.
        /// </summary>
        private ErrorPanel _errorPanel;

        /// <summary>
        /// Splitter thickness in pixels for mouse mode. The touch mode value below is wider.
        /// </summary>
        private const int MouseModeSplitterWidth = 4;
        private const int TouchModeSplitterWidth = 20;
        /// <summary>
        /// WM_CONTEXTMENU and WM_GESTURENOTIFY, the two messages WndProc handles specially.
        /// </summary>
        private const int WmContextMenu = 0x007B;
        private const int WmGestureNotify = 0x011A;

        /// <summary>
        /// Disposed right after validation in the constructor, but the reference is kept for the
        /// LicenseLevel checks.
        /// </summary>
        private volatile License _license;
        private IContainer components;
        private TouchSplitContainer displayAreaSplitContainer;
        private TouchSplitContainer _reportPanesContainer;
        private ToolStripContainer toolStripContainer1;
        private MainToolstrip mainToolstrip;
        private TouchModeToolstrip _touchModeToolstrip;

        /// <summary>
        /// Created by a field initializer, so it exists before the constructor body adds it to the
        /// report area and before Dispose may touch it.
        /// </summary>
        private readonly WaitNotificationView _waitNotificationView = new WaitNotificationView();

        /// <summary>
        /// Initializes a new instance of the viewer control.
        /// </summary>
        public Viewer()
        {
            // Must run first. Every later step adds children to the split containers and
            // toolstrips that InitializeComponent creates, and reads their sizes.
            InitializeComponent();
            // Raises OnFontChanged while Toolbar is still null, which is why that handler checks
            // for null.
            Font = DefaultFontFactory.ApplicationDefaultFont;
            ColorsChanged += OnColorsChanged;

            // LicenseManager.Validate throws LicenseException when no valid license is available,
            // which stops construction. On success the license is disposed at once and only its
            // reference is used afterward.
            _license = LicenseManager.Validate(typeof(Viewer), this);
            _license?.Dispose();

            _viewerModel = new ViewerModel();
            // Routes document actions to OnAction through DocumentActionHandler, so the Action
            // event and any override can cancel an action's default handling.
            _viewerModel.AddActionHandler(new DocumentActionHandler(this));
            // The lambda reads the property each time it is called, so a value set after
            // construction is still seen by the model.
            _viewerModel.IsRunningInsideVisualStudio = () => RunningInsideVisualStudio;
            _viewerModel.IsWpf = false;
            _context = WindowsApplicationContext.CreateViewerContext(_viewerModel);
            _viewerViewModel = new ViewerViewModel(_context, _viewerModel);
            // Both panes share one application context and receive this control. Their view models
            // differ, and the PrimaryPane and SecondaryPane properties, selection and CurrentPane
            // are decided in the model.
            _primary = new ReportPaneView(_context, _viewerViewModel.PrimaryReportPane, this) { Dock = DockStyle.Fill };
            _secondary = new ReportPaneView(_context, _viewerViewModel.SecondaryReportPane, this) { Dock = DockStyle.Fill };
            // ViewerApi receives RefreshToolbar as a callback so it can repaint the toolbars and
            // menus.
            _api = new Common.Internal.ViewerApi(_viewerModel, _viewerViewModel, _context, RefreshToolbar);
            _sidebarApi = new Sidebar(_viewerViewModel, this, displayAreaSplitContainer);
            _reportPanesContainer.Panel1.Controls.Add(_secondary);
            _reportPanesContainer.Panel2.Controls.Add(_primary);

            // UITheme here is the model's current theme. SwitchUITheme later updates the strips
            // and sidebar for theme changes, but this menu keeps the theme it was created with.
            var contextMenu = new MouseModeContextMenu(UITheme) { Name = "contextMenuStrip" };
            ContextMenuStrip = contextMenu;
            var touchContextMenu = new TouchModeContextMenu { Name = "_touchModeContextMenuStrip" };
            TouchContextMenuStrip = touchContextMenu;

            _sidebarView = new SidebarView(_viewerViewModel.Sidebar) { Dock = DockStyle.Fill };
            _findDialog = new FindDialogForm(_viewerModel.UITheme) { OwnerControl = this };
            _toolbarShortcutStorage = new ToolbarShortcutsStorage(_viewerViewModel.Toolbar);
            displayAreaSplitContainer.Panel1.Controls.Add(_sidebarView);
            displayAreaSplitContainer.Panel2.Controls.Add(_waitNotificationView);
            // The sidebar width starts at the fixed panel's minimum size and is then kept in
            // two-way sync with the splitter.
            _viewerViewModel.SidebarWidth = displayAreaSplitContainer.Panel1MinSize;
            CreateErrorPanel(_context, _viewerModel);
            Toolbar = new ViewerToolbar(mainToolstrip);
            TouchModeToolbar = new ViewerToolbar(_touchModeToolstrip);

            // In design mode only the toolbar visibility is settled. No model listeners, bindings
            // or print configuration are set up, so none of the events are raised.
            if (DesignMode)
            {
                SwitchTouchMode();
                return;
            }

            // Any change to the document's search highlight hides a shown error panel and repaints
            // both panes so the highlight appears in each.
            _viewerModel.Listen(m => m.Document, d => d.HighlightSearchResult, () =>
            {
                _errorPanel.Visible = false;
                _primary.Invalidate();
                _secondary.Invalidate();
            });

            // Both toolbars and both context menus bind to the same Toolbar view model, so
            // commands and enabled states stay consistent between the mouse and touch interfaces.
            mainToolstrip.BindToModel(_viewerViewModel.Toolbar, IsTouchSupported, _viewerModel);
            _touchModeToolstrip.BindToModel(_viewerViewModel.Toolbar, IsTouchSupported);
            contextMenu.BindToModel(_viewerViewModel.Toolbar);
            touchContextMenu.BindToModel(_viewerViewModel.Toolbar);

            _viewerViewModel.Bind(p => p.SidebarCollapsed, displayAreaSplitContainer, (container, collapsed) => container.Panel1Collapsed = collapsed);
            _findDialog.BindToModel(_viewerViewModel.FindDialog);
            // The width flows both ways: dragging the splitter updates SidebarWidth through the
            // adapter, and model changes move the splitter.
            displayAreaSplitContainer.TwoWayBind(_viewerViewModel, m => m.SidebarWidth, (m, width) => m.SidebarWidth = width,
                new SplitContainerAdapter(displayAreaSplitContainer));

            _viewerModel.Listen(m => m.Errors, () =>
            {
                // Only the most recent entry with Error severity is considered. An entry without
                // an Exception neither shows the panel nor raises ErrorOccured, and entries of
                // other severity are ignored.
                var error = _viewerModel.Errors.LastOrDefault(info => info.Severity == ErrorInfo.Level.Error);
                if (error.Exception != null)
                {
                    _errorPanel.ShowError();
                    RaiseErrorOccurred(error);
                }
            });

            _viewerModel.Listen(m => m.ShowWaitMessage, () =>
            {
                _waitNotificationView.Visible = _viewerModel.ShowWaitMessage;
                if (_viewerModel.ShowWaitMessage)
                {
                    // Brought to the front so the wait view covers the report panes in the same
                    // panel while it is shown.
                    _waitNotificationView.BringToFront();
                }
            });

            _viewerModel.Listen(m => m.Report, r => r.LoadState, () =>
            {
                // The start of a load is what normally raises RefreshReport and sets
                // _refreshCalled. Other LoadState values do nothing here.
                if (_viewerModel.Report.LoadState == LoadState.InProgress)
                {
                    RaiseRefreshReport();
                }
            });

            _viewerModel.Listen(m => m.IsDashboard, () => ConfigureControlsByDashboardMode(_viewerModel.IsDashboard));

            _viewerModel.Listen(m => m.Document, () =>
            {
                // Runs for every document change, including clearing, so the dashboard layout is
                // applied or relaxed first. A cleared document (NullInstance) raises no
                // LoadCompleted.
                ConfigureControlsByDashboardMode(_viewerModel.IsDashboard);
                if (_viewerModel.Document == DocumentModel.NullInstance)
                {
                    return;
                }
                // Passes the current report and RaiseLoadCompleted to ViewerApi.OnLoadCompleted,
                // which decides when the completion callback runs.
                Common.Internal.ViewerApi.OnLoadCompleted(_viewerModel.Report, RaiseLoadCompleted);
            });

            // The subscription token is captured by the lambda below. Each document change
            // disposes the previous token before subscribing to the new document, so a replaced
            // document can no longer raise Find. On the first change it is still null.
            IDisposable searchResultToken = null;
            _viewerModel.Listen(m => m.Document, () =>
            {
                searchResultToken?.Dispose();
                searchResultToken = _viewerModel.Document.Listen(m => m.NotifySearchResult,
                    () => RaiseFind(_viewerModel.Document.NotifySearchResult));
            });

            _viewerModel.OnAction = new DelegateCommand<GenericActionEventArgs>(args =>
            {
                // Only hyperlink actions are handled here. For any other action args.Handled is
                // left unchanged.
                var hyperlinkAction = args.Action as HyperlinkAction;
                if (hyperlinkAction == null)
                {
                    return;
                }
                RaiseHyperLink(args.Button, hyperlinkAction.Url, out var handled);
                args.Handled = handled;
            });

            // The nested Listen follows ZoomValue on whichever pane is current, so switching panes
            // keeps ZoomChanged reporting the active pane.
            _viewerModel.Listen(m => m.CurrentPane, r => r.ZoomValue, () => RaiseZoomChanged(_viewerModel.CurrentPane.ZoomValue));
            _viewerModel.Listen(m => m.ThumbZoomValue, () => Sidebar.ThumbnailsPanel.RaiseZoomChanged(_viewerModel.ThumbZoomValue));
            _viewerModel.Listen(m => m.ActiveSidebarPane, RaiseTableOfContentsSelectedIndexChanged);
            _viewerModel.Listen(m => m.ActiveSidebarPane, () => Sidebar.RaiseSelectedIndexChanged(this));
            // From here on TouchMode and UITheme changes reapply the layout automatically. The
            // explicit calls at the end of the constructor cover the initial state.
            _viewerModel.Listen(m => m.TouchMode, SwitchTouchMode);
            _viewerModel.Listen(m => m.UITheme, SwitchUITheme);

            var configuration = new ReportingConfiguration(new DefaultConfigurationProvider());
            var printDialogStyle = PrintDialogStyle.Advanced;
            // The configured string is parsed into PrintDialogStyle. Standard and XpStyle each add
            // one dialog flag to the current PrintingSettings, and Advanced adds none.
            Enum.TryParse(((IConfigurationManager)configuration).Settings[printDialogStyleKey], out printDialogStyle);
            switch (printDialogStyle)
            {
                case PrintDialogStyle.Standard:
                    // |= keeps whatever flags the model already holds and adds only the dialog
                    // choice.
                    PrintingSettings |= PrintingSettings.UseStandardDialog;
                    break;
                case PrintDialogStyle.XpStyle:
                    PrintingSettings |= PrintingSettings.UseXpStyleDialog;
                    break;
                case PrintDialogStyle.Advanced:
                    break;
            }

            // Applied once after all bindings exist, so the toolbars, splitters, find dialog and
            // background colors match the model's initial TouchMode and UITheme.
            SwitchTouchMode();
            SwitchUITheme();
        }

        private void OnColorsChanged()
        {
            // Invalidate(true) also repaints all child controls, so every themed part picks up the
            // new colors.
            Invalidate(true);
        }

        /// <summary>
        /// Builds the static layout. toolStripContainer1 fills the control, with its left and right
        /// strip panels hidden. Its top panel holds both toolstrips, and its content panel holds
        /// displayAreaSplitContainer. Panel1 of that container is fixed and later receives the
        /// sidebar, and Panel2 holds _reportPanesContainer. Layout stays suspended until every
        /// child is added and resources are applied.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Viewer));
            this.displayAreaSplitContainer = new TouchSplitContainer();
            this._reportPanesContainer = new TouchSplitContainer();
            this.toolStripContainer1 = new ToolStripContainer();
            this.mainToolstrip = new MainToolstrip();
            this._touchModeToolstrip = new TouchModeToolstrip();
            this.displayAreaSplitContainer.Panel2.SuspendLayout();
            this.displayAreaSplitContainer.SuspendLayout();
            this._reportPanesContainer.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.displayAreaSplitContainer, "displayAreaSplitContainer");
            this.displayAreaSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.displayAreaSplitContainer.Name = "displayAreaSplitContainer";
            this.displayAreaSplitContainer.Panel2.TabIndex = 0;
            this.displayAreaSplitContainer.Panel1.TabIndex = 1;
            this.displayAreaSplitContainer.Panel2.Controls.Add(this._reportPanesContainer);

            resources.ApplyResources(this._reportPanesContainer, "_reportPanesContainer");
            this._reportPanesContainer.Name = "_reportPanesContainer";

            this.toolStripContainer1.ContentPanel.Controls.Add(this.displayAreaSplitContainer);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.mainToolstrip);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this._touchModeToolstrip);

            resources.ApplyResources(this.mainToolstrip, "mainToolstrip");
            this.mainToolstrip.Name = "mainToolstrip";

            resources.ApplyResources(this._touchModeToolstrip, "touchModeToolstrip");
            this._touchModeToolstrip.Name = "touchModeToolstrip";

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "Viewer";
            this.displayAreaSplitContainer.Panel2.ResumeLayout(false);
            this.displayAreaSplitContainer.ResumeLayout(false);
            this._reportPanesContainer.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);
        }

		/// <summary>
		/// Bridges model actions to the control. ProcessAction wraps the action with page -1, lets
		/// OnAction and the Action event inspect it, and returns Cancel to the model. Drillthrough
		/// returns false for every action.
		/// </summary>
		private sealed class DocumentActionHandler : IActionHandler
		{
			private readonly Viewer _viewer;

			public DocumentActionHandler(Viewer viewer)
			{
				_viewer = viewer;
			}

			public bool ProcessAction(IAction action)
			{
				var eventArgs = new ActionEventArgs(action);
				_viewer.OnAction(_viewer, eventArgs);
				return eventArgs.Cancel;
			}

			public bool Drillthrough(DrillthroughAction action)
			{
				return false;
			}
		}

		/// <summary>
		/// Provides data for the Action event; set Cancel to skip the default handling of the action.
		/// </summary>
		public class ActionEventArgs : CancelEventArgs
		{
			/// <summary>
			/// The parameterless constructor leaves the page number at 0 and the action null. The
			/// action-only constructor sets -1 instead.
			/// </summary>
			private readonly int _pageNumber;
			private readonly IAction _action;

			/// <summary>
			/// Gets the page number of the action, or -1 when it is unknown.
			/// </summary>
			public int PageNumber => _pageNumber;

			/// <summary>
			/// Gets the action.
			/// </summary>
			public IAction Action => _action;

			/// <summary>
			/// Initializes a new instance of the ActionEventArgs class.
			/// </summary>
			public ActionEventArgs()
			{
			}

			/// <summary>
			/// Initializes a new instance of the ActionEventArgs class for the specified action.
			/// </summary>
			public ActionEventArgs(IAction action)
			{
				_action = action;
				// -1 marks an unknown page, as used by DocumentActionHandler.
				_pageNumber = -1;
			}

			/// <summary>
			/// Initializes a new instance of the ActionEventArgs class for the specified action and page number.
			/// </summary>
			public ActionEventArgs(IAction action, int pageNumber)
			{
				_action = action;
				_pageNumber = pageNumber;
			}
		}

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether AnnotationDropDown is rendered or not.
        /// </summary>
        [Obsolete("Use AnnotationDropDownVisible property instead"), DefaultValue(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AnnotationToolbarVisible
		{
			// Forwards to AnnotationDropDownVisible, so both properties always read and write the
			// same view model value.
			get { return AnnotationDropDownVisible;
			} set { AnnotationDropDownVisible = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether AnnotationDropDown is rendered or not.
		/// </summary>
		[DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DescriptionRes("Desc_Viewer_AnnotationDropDownVisible")]
		public bool AnnotationDropDownVisible
		{
			// Stored on the view model. The toolbar bindings read it to show or hide the
			// annotation drop-down.
			get { return _viewerViewModel.AnnotationDropDownVisible;
			} set { _viewerViewModel.AnnotationDropDownVisible = value;
			}
		}

		/// <summary>
		///  Gets or sets a value indicating whether the Pan and Zoom buttons are rendered or not.
		/// </summary>
		[DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DescriptionRes("Desc_Viewer_MouseModeButtonsVisible")]
		public bool MouseModeButtonsVisible
		{
			// Stored on the view model, which the toolbar bindings use to show or hide the pan and
			// zoom buttons.
			get { return _viewerViewModel.MouseModeButtonsVisible;
			} set { _viewerViewModel.MouseModeButtonsVisible = value;
			}
		}

		/// <summary>
        /// When true if user can export document.
        /// </summary>
        [Browsable(false)]
        public bool CanExport
        {
            get
            {
				// Returns false after disposal or when CurrentPage is 0, meaning the current pane
				// has no page index. Only otherwise does ViewerApi decide. Example: before any
				// document loads, CurrentPageIndex is null, CurrentPage is 0, and the result is
				// false.
				if (!_isDisposed && CurrentPage > 0)
                    return _api.CanExport;
                return false;
            }
        }

		/// <summary>
		///  Check if FPL is opened.
		/// </summary>
		[Obsolete("Use the \"OpenedReport\" property")]
        public bool IsFplDocumentOpened()
        {
            // Delegates to the view model.
            return _viewerViewModel.IsFplDocumentOpened();
        }

        /// <summary>
        /// Indicates whether background color of the loaded report should be used for viewer pages.
        /// Default value is false.
        /// </summary>
        [DefaultValue(false), Browsable(false)]
        public bool AutoBackgroundColor
        {
            get
            {
                // Stored on the model, which decides whether the report's own background color
                // replaces PagesBackColor.
                return _viewerModel.AutoBackgroundColor;
            }
            set
            {
                _viewerModel.AutoBackgroundColor = value;
            }
        }

        /// <summary>
        /// Contains current report providers and instance of the report.
        /// </summary>
        public OpenedReport OpenedReport => _viewerViewModel.OpenedReport;

        #endregion
        #region Public Methods

        /// <summary>
		/// Exports the document.
		/// </summary>
		public void Export(IDocumentExport filter, FileInfo file)
		{
			// Both two-argument overloads pass string.Empty as the page range, so calling them is
			// the same as passing an empty range explicitly.
			Export(filter, file, string.Empty);
		}

		/// <summary>
		/// Exports the document.
		/// </summary>
		public void Export(IDocumentExport filter, FileInfo file, string pageRange)
		{
			// The file and stream overloads both end in ViewerApi.Export with the same filter and
			// page range.
			_api.Export(filter, file, pageRange);
		}

		/// <summary>
		/// Exports the document.
		/// </summary>
		public void Export(IDocumentExport filter, Stream stream)
		{
			Export(filter, stream, string.Empty);
		}

		/// <summary>
		/// Exports the document.
		/// </summary>
		public void Export(IDocumentExport filter, Stream stream, string pageRange)
		{
			_api.Export(filter, stream, pageRange);
		}

        public void Render(IRenderingExtension extension, StreamProvider streamProvider, NameValueCollection settings)
        {
            // Forwards the extension, stream provider and settings unchanged to ViewerApi.
            _api.Render(extension, streamProvider, settings);
        }

        /// <summary>
        /// Raised only through RaiseRefreshReport: at the start of a load, or just before
        /// LoadCompleted or ErrorOccured when no refresh preceded them.
        /// </summary>
        public event EventHandler RefreshReport;
		/// <summary>
		/// Occurs when the viewer is unable to generate a report document.
		/// </summary>
		public event EventHandler<ErrorInfo> ErrorOccured;

        /// <summary>
        /// Occurs when the RefreshReport event is raised.
        /// </summary>
        [Obsolete("Use RefreshReport instead")]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public event Action RefreshReportEvent;

		/// <summary>
		///  Occurs when user perform custom action
		/// </summary>
		public event EventHandler<ActionEventArgs> Action;

        /// <summary>
        /// Provide hook to cancel action default behavior
        /// </summary>
        protected virtual void OnAction(object sender, ActionEventArgs e)
        {
            // Virtual, so a derived viewer can inspect or cancel an action before subscribers see
            // it. An override that skips base suppresses the Action event. The resulting Cancel is
            // returned to the model by DocumentActionHandler.
            var handler = Action;
            handler?.Invoke(sender, e);
        }

        /// <summary>
        /// Raised each time the current document's NotifySearchResult changes. Earlier documents
        /// are unsubscribed when the document changes.
        /// </summary>
        public event FindEventHandler Find;

        /// <summary>
        /// Occurs when a Hyperlink is clicked.
        /// To prevent the hyperlink from being opened, set the Handled property of HyperLinkEventArgs to true.
        /// </summary>
        public event HyperLinkEventHandler HyperLink;

        /// <summary>
        /// Occurs when display ratio is changed.
        /// </summary>
        public event ZoomChangedEventHandler ZoomChanged;


        /// <summary>
        /// Raised after RefreshReport once ViewerApi.OnLoadCompleted calls back for a newly set,
        /// non-empty document.
        /// </summary>
        public event LoadCompletedEventHandler LoadCompleted;


        /// <summary>
        /// The handler is stored on the sidebar view, not here, so subscribing and unsubscribing go
        /// straight to that view.
        /// </summary>
        public event TreeViewEventHandler TableOfContentsAfterSelect
        {
            add
            {
				_sidebarView.TocAfterSelect += value;
            }
            remove
            {
                _sidebarView.TocAfterSelect -= value;
            }
        }

        /// <summary>
        /// Same pass-through to the sidebar view as TableOfContentsAfterSelect.
        /// </summary>
        public event EventHandler TableOfContentsClick
        {
            add
            {
                _sidebarView.TocClick += value;
            }
            remove
            {
                _sidebarView.TocClick -= value;
            }
        }

        /// <summary>
        /// Raised on every ActiveSidebarPane change, at the same moment as
        /// Sidebar.SelectedIndexChanged.
        /// </summary>
        [Obsolete("Use Sidebar.SelectedIndexChanged")]
        public event EventHandler TableOfContentsSelectedIndexChanged;
	
		/// <summary>
		/// Represents the touch mode toolbar in the ActiveReports <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer">viewer control</see> when touch mode is activated for touch environment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ViewerToolbar TouchModeToolbar { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the touch mode button, or automatically show the button in a multi-touch environment.
        /// </summary>
        [DefaultValue(TouchModeButtonVisibility.Auto)]
        [DescriptionRes("Desc_Viewer_TouchModeButtonVisibility")]
        public TouchModeButtonVisibility TouchModeButtonVisibility
        {
            // Stored on the view model, which the toolbar bindings use to decide whether the touch
            // mode button appears.
            get { return _viewerViewModel.TouchModeButtonVisibility; }
            set { _viewerViewModel.TouchModeButtonVisibility = value; }
        }

        /// <summary>
        /// Gets or sets the touch mode.
        /// </summary>
        [DefaultValue(TouchMode.False)]
        [DescriptionRes("Desc_Viewer_TouchMode")]
        public TouchMode TouchMode
        {
            // Setting this triggers SwitchTouchMode through the model listener, which swaps the
            // visible toolbar and the splitter widths.
            get { return _viewerModel.TouchMode; }
            set { _viewerModel.TouchMode = value; }
        }

        /// <summary>
        /// Gets or sets the touch mode context menu strip.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStripDropDown TouchContextMenuStrip { get; set; }

		/// <summary>
		/// Gets the <see cref="GrapeCity.Viewer.Common.IHistoryApi" /> for history interaction: back/back/go.
		/// </summary>
		[Browsable(false)]
		public IHistoryApi History => _viewerModel.History;

		/// <summary>
		/// Gets the table of contents panel of the ActiveReports <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer">viewer control</see>.
		/// </summary>
		[Browsable(false)]
        public TocPanel TableOfContents => _sidebarApi.TocPanel;

		/// <summary>
		/// Gets the <see cref="Sidebar"/> object used to customize the sidebar appearance and behavior.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Sidebar Sidebar => _sidebarApi;

		/// <summary>
		/// Gets the toolbar of the ActiveReports <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer">viewer control</see>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ViewerToolbar Toolbar { get; private set; }

        /// <summary>
        /// Gets or sets whether the user may adjust the splitter that divides the primary and secondary report pane.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_AllowSplitter")]
        public bool AllowSplitter
        {
            // The inverse of IsSplitterFixed. Dashboard configuration on each document change
            // rewrites that flag: true for dashboards and false otherwise.
            get { return !_reportPanesContainer.IsSplitterFixed; }
            set { _reportPanesContainer.IsSplitterFixed = !value; }
        }

	    /// <summary>
	    /// Gets or sets the current page.
	    /// </summary>
	    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public int CurrentPage
	    {
		    // Exposes the pane's zero-based, nullable index as a one-based number, with no page
		    // shown as 0. Example: index 4 reads as 5. Setting 3 stores index 2, and setting 0
		    // stores null. No range check happens here.
		    get { return (_viewerModel.CurrentPane.CurrentPageIndex + 1) ?? 0; }
		    set { _viewerModel.CurrentPane.CurrentPageIndex = value == 0 ? null : (int?)(value - 1); }
	    }

	    /// <summary>
        /// Gets or sets a value indicating whether the report gets format with GalleyMod.
        /// </summary>
        [Browsable(false), DefaultValue(false)]
        public bool GalleyMode
        {
            get { return _viewerModel.Report.GalleyMode; }
            set
            {
                // Executes the galley command only when the requested value differs and the
                // command can run. Otherwise the call leaves GalleyMode unchanged without
                // reporting anything.
                if (GalleyMode != value)
                {
                    if (_viewerViewModel.Toolbar.SetGalleyMode.CanExecute(null))
                    {
                        _viewerViewModel.Toolbar.SetGalleyMode.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the split view state.
        /// </summary>
        [DefaultValue(false)]
        [DescriptionRes("Desc_Viewer_SplitView")]
        public bool SplitView
        {
            // Any nonzero distance counts as split, since 0 collapses the secondary pane. Setting
            // true splits at half the container along its orientation. Example: a vertical
            // container 801 pixels wide gets a distance of 400 by integer division.
            get => _reportPanesContainer.SplitterDistance != 0;
            set
            {
                if (value)
                {
                    int size = _reportPanesContainer.Orientation == Orientation.Vertical
                        ? _reportPanesContainer.ClientSize.Width
                        : _reportPanesContainer.ClientSize.Height;
                    _reportPanesContainer.SplitterDistance = size / 2;
                }
                else
                {
                    _reportPanesContainer.SplitterDistance = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current report zoom level.
        /// </summary>
        [DefaultValue(1f)]
        [DescriptionRes("Desc_Viewer_Zoom")]
        public float Zoom
        {
            get
            {
                // -1 and -2 are sentinels for FitWidth and FitPage. Free and FitGrid return the
                // numeric zoom, and any other mode throws.
                switch (_viewerModel.CurrentPane.ZoomMode)
                {
                    case ZoomMode.FitWidth:
                        return -1f;
                    case ZoomMode.FitPage:
                        return -2f;
                    case ZoomMode.Free:
                    case ZoomMode.FitGrid:
                        return (float) _viewerModel.CurrentPane.ZoomValue;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            set
            {
                var modelPane = _viewerModel.CurrentPane;

                // Paged scrolling rejects every zoom assignment, including the sentinels, before
                // any other check.
                if (modelPane.IsPagedScrolling)
                {
                    throw new InvalidOperationException(Properties.Resources.ZoomIsNotEnabled);
                }

                // The sentinels go through toolbar commands, while positive values set free zoom
                // directly on the pane. Example: 1.5f sets Free mode with ZoomValue 1.5. Zero and
                // any negative value other than -1 and -2 throw ArgumentOutOfRangeException.
                if (value == -1f)
                {
                    _viewerViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitWidth);
                }
                else if (value == -2f)
                {
					_viewerViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitPage);
				}
                else if (value > 0)
                {
                    modelPane.ZoomMode = ZoomMode.Free;
                    modelPane.ZoomValue = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the way the pages are shown (side by side or one after another).
        /// </summary>
        [DefaultValue(ViewType.SinglePage)]
        [DescriptionRes("Desc_Viewer_ViewType")]
        public ViewType ViewType
        {
            get { return _viewerModel.CurrentPane.ViewType; }
            set
            {
                // Executes the toolbar command with the current pane's row and column counts, so
                // switching view type keeps the multi-page grid size.
                _viewerViewModel.Toolbar.SetViewType.Execute(
                    new ViewTypeParameters(value, MultiplePageRows, MultiplePageCols));
            }
        }

        /// <summary>
        /// Gets or sets the background color for the pages displayed in the report viewer.
        /// </summary>
        [ColorDefaultValue(null)]
        [DescriptionRes("Desc_Viewer_PagesBackColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color PagesBackColor
        {
            // Colors pass through DrawingConverter on read and ToGcColor on write, so alpha
            // survives the round trip.
            get { return DrawingConverter.ToSystem(_viewerModel.PagesBackColor); }
            set { _viewerModel.PagesBackColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets whether the scrollbar is enabled or disabled.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_ScrollEnabled")]
        public bool ScrollbarEnabled
        {
            get { return _viewerModel.ScrollbarEnabled; }
            set { _viewerModel.ScrollbarEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the HyperLink ForeColor.
        /// </summary>
        [ColorDefaultValue("Blue")]
        [DescriptionRes("Desc_Viewer_HyperLinkForeColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color HyperlinkForeColor
        {
            get { return DrawingConverter.ToSystem(_viewerModel.HyperlinkForeColor); }
            set { _viewerModel.HyperlinkForeColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets the HyperLink BackColor.
        /// </summary>
        [ColorDefaultValue("Transparent")]
        [DescriptionRes("Desc_Viewer_HyperLinkBackColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color HyperlinkBackColor
        {
            get { return DrawingConverter.ToSystem(_viewerModel.HyperlinkBackColor); }
            set { _viewerModel.HyperlinkBackColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets whether HyperLink is underlined. 
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_HyperLinkUnderline")]
        public bool HyperlinkUnderline
        {
            get { return _viewerModel.HyperlinkUnderline; }
            set { _viewerModel.HyperlinkUnderline = value; }
        }

        /// <summary>
        /// Gets or sets whether HyperLink use document settings.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_UseHyperlinkSettings")]
        public bool UseHyperlinkSettings
        {
            get { return _viewerModel.UseHyperlinkSettings; }
            set { _viewerModel.UseHyperlinkSettings = value; }
        }

        /// <summary>
        /// Gets or sets the display preferences for printing report documents.
        /// </summary>
        [DescriptionRes("Desc_Viewer_PrintingSettings")]
        [DefaultValue(PrintingSettings.ShowPrintDialog | PrintingSettings.ShowPrintProgressDialog | PrintingSettings.UsePrintingThread)]
        [Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
        public PrintingSettings PrintingSettings
        {
            // Stored on the model. The constructor has already added any configured print dialog
            // flag before user code can read this.
            get { return _viewerModel.PrintingSettings; }
            set { _viewerModel.PrintingSettings = value; }
        }

        /// <summary>
        /// Gets or sets the number of page rows to be displayed when multiple pages are displayed.
        /// </summary>
        [DefaultValue(2)]
        [DescriptionRes("Desc_Viewer_MultiplePagesRows")]
		public int MultiplePageRows
		{
			get
			{
				return _viewerModel.CurrentPane.RowsCount;
			}
			set
			{
				// Rows must be at least 1. Zero or a negative value throws before the current pane
				// is touched.
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException(nameof(value), value, Properties.Resources.InvalidPositiveInteger);
				}

				_viewerModel.CurrentPane.RowsCount = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of page rows to be displayed when multiple pages are displayed.
		/// </summary>
		[Obsolete("Use MultiplePageRows"), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MultiPageRows
		{
			// Forwards to MultiplePageRows, so the same positive-value check applies.
			get { return MultiplePageRows; }
			set { MultiplePageRows = value; }
		}

		/// <summary>
		/// Gets or sets the number of page columns to be displayed when multiple pages are displayed.
		/// </summary>
		[DefaultValue(3)]
        [DescriptionRes("Desc_Viewer_MultiplePagesCols")]
		public int MultiplePageCols
		{
			get
			{
				// Like most pane settings here, this reads and writes whichever pane is current,
				// not both panes.
				return _viewerModel.CurrentPane.ColumnsCount;
			}
			set
			{
				// Columns must be at least 1. Zero or a negative value throws.
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException(nameof(value), value, Properties.Resources.InvalidPositiveInteger);
				}
				_viewerModel.CurrentPane.ColumnsCount = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of page columns to be displayed when multiple pages are displayed.
		/// </summary>
		[Obsolete("Use MultiplePageCols"), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MultiPageCols
		{
			// Forwards to MultiplePageCols, so the same positive-value check applies.
			get { return MultiplePageCols; }
			set { MultiplePageCols = value; }
		}

		/// <summary>
		/// Gets or sets whether the viewer will allow a user to specify a different printer or the PrinterSettings object to print.
		/// </summary>
		[DefaultValue(false)]
        [DescriptionRes("Desc_Viewer_RepositionPage")]
        public bool RepositionPage
        {
            // Stored on the model and read there during printing.
            get { return _viewerModel.RepositionPage; }
            set { _viewerModel.RepositionPage = value; }
        }

        /// <summary>
        /// Gets or sets the ForeColor of SearchResults.
        /// </summary>
        [ColorDefaultValue(128, "DarkBlue")]
        [DescriptionRes("Desc_Viewer_SearchResultForeColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color SearchResultsForeColor
        {
            // Converted the same way as the other color properties, through DrawingConverter and
            // ToGcColor.
            get { return DrawingConverter.ToSystem(_viewerModel.SearchResultForeColor); }
            set { _viewerModel.SearchResultForeColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets the BackColor of SearchResults.
        /// </summary>
        [ColorDefaultValue(128, "Blue")]
        [DescriptionRes("Desc_Viewer_SearchResultBackColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color SearchResultsBackColor
        {
            get { return DrawingConverter.ToSystem(_viewerModel.SearchResultBackColor); }
            set { _viewerModel.SearchResultBackColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets the view that receives navigation actions.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(TargetView.Primary)]
        [DescriptionRes("Desc_Viewer_TargetView")]
        public TargetView TargetView
        {
            get
            {
                // Reading uses the model's IsPrimaryPaneSelected flag, while writing marks a pane
                // IsActive. The model's pane selection connects the two.
                if (_viewerModel.IsPrimaryPaneSelected)
                    return TargetView.Primary;
                return TargetView.Secondary;
            }
            set
            {
                switch (value)
                {
                    // Dashboard configuration also forces primary selection on document changes.
                    // Any value other than the two members throws.
                    case TargetView.Primary:
                        _viewerModel.PrimaryPane.IsActive = true;
                        break;
                    case TargetView.Secondary:
                        _viewerModel.SecondaryPane.IsActive = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        /// <summary>
        /// Represents the scroll position of the Viewer control
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Point PageOffset
        {
            get
            {
                // Only single-page view reports an offset, and other view types read as
                // Point.Empty. The setter writes the offset whatever the view type.
                return _viewerModel.CurrentPane.ViewType == ViewType.SinglePage
                    ? DrawingConverter.ToSystemI(_viewerModel.CurrentPane.PageOffset)
                    : System.Drawing.Point.Empty;
            }
            set { _viewerModel.CurrentPane.PageOffset = DrawingConverter.ToPoint(value); }
        }

        /// <summary>
        /// Gets the ActiveReports viewer control.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Viewer ReportViewer => this;

        #endregion

        #region Implementation

        public void HandleError(Exception ex)
        {
            // Passes the exception to the model's error handling.
            _viewerModel.HandleError(ex);
        }

        public IEnumerable<ViewerShortcut> GetShortcutCommands()
        {
            if (_toolbarShortcutStorage == null)
            {
                // The storage is assigned in the constructor, so this check only guards calls made
                // on an instance whose construction did not reach that point.
                throw new ArgumentNullException(nameof(_toolbarShortcutStorage));
            }
            return _toolbarShortcutStorage.GetViewerShortcuts();

        }

        public void SetShortcutCommandState(ViewerCommand viewerCommand, bool state)
        {
            if (_toolbarShortcutStorage == null)
            {
                throw new ArgumentNullException(nameof(_toolbarShortcutStorage));
            }

            // Changes the same entries ProcessCmdKey reads. Disabling a command makes its key
            // return false there without running the action.
            _toolbarShortcutStorage.EnableShortcutCommand(viewerCommand, state);
        }

        /// <summary>
        /// Document loading is canceled.
        /// </summary>
        public void CancelRender()
		{
			// Delegates cancellation of the current render to the model.
			_viewerModel.CancelRender();
		}

		public void ShowFindDialog()
		{
			// Shows the dialog only when the toolbar UI is enabled and the dialog is not already
			// open. Visibility changes through the bound view model.
			if (_viewerViewModel.Toolbar.IsUIEnabled && !_viewerViewModel.FindDialog.IsVisible)
			{
				_viewerViewModel.FindDialog.IsVisible = true;
			}
		}

		/// <summary>
		/// The short overloads default to showing the progress dialog and using a printing thread.
		/// </summary>
		public bool Print(bool showPrintDialog)
		{
			return Print(showPrintDialog, true, true);
		}

		public bool Print(bool showPrintDialog, bool showPrintProgressDialog)
		{
			return Print(showPrintDialog, showPrintProgressDialog, true);
		}

		/// <param name="usePrintingThread">
		///     Useful when the report document has pages of really high resolution and are of big
		///     quantity. Default value is true.
		/// </param>
		public bool Print(bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
		{
			// A report in any state other than Completed throws. A null report does not throw and
			// goes on to the print service. The method returns false when no IPrintService is
			// registered or the service reports it cannot print.
			if (_viewerModel != null
				&& _viewerModel.Report != null
				&& _viewerModel.Report.LoadState != LoadState.Completed)
			{
				throw new InvalidOperationException(Win.Properties.Resources.PrintInvalidOperation);
			}
			var service = _context.ServiceContainer.GetService<IPrintService>();
			return _viewerModel != null && service != null && service.CanPrint
				   && service.Print(_viewerModel.Document, _viewerModel.Report, _context, showPrintDialog,
					   showPrintProgressDialog, usePrintingThread);
		}

		public bool Print(PrintingSettings settings)
		{
			// Same completion rule as the other overloads. Here the settings flags are handed to
			// the service instead of separate booleans.
			if (_viewerModel != null
				&& _viewerModel.Report != null
				&& _viewerModel.Report.LoadState != LoadState.Completed)
			{
				throw new InvalidOperationException(Win.Properties.Resources.PrintInvalidOperation);
			}
			var service = _context.ServiceContainer.GetService<IPrintService>();
			return _viewerModel != null && service != null && service.CanPrint
				   && service.Print(_viewerModel.Document, _viewerModel.Report, _context, settings);
		}

        /// <summary>
        /// Opens the specified document.
        /// </summary>
        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            // Wraps the stream and format in a loader. ViewerApi then reads the stream.
            LoadDocument(new StreamDocumentLoader(stream, format));
        }

        /// <summary>
        /// Opens the specified file name.
        /// </summary>
        public void LoadDocument(string filePath)
        {
            // The path is wrapped in a FileInfo, whose constructor throws ArgumentNullException
            // for a null path before any loading starts.
            LoadDocument(new FileDocumentLoader(new FileInfo(filePath)));
        }

        /// <summary>
        /// Opens the specified document.
        /// </summary>
        public void LoadDocument(IDocumentLoader parameter) => _api.LoadDocument(parameter);

        /// <summary>
        /// Opens the specified document.
        /// </summary>
        public void LoadDocument(GrapeCity.ActiveReports.Document.PageDocument pageDocument) =>
            _api.LoadDocument(pageDocument);

        /// <summary>
        /// Opens the specified report.
        /// </summary>
        public void LoadDocument(PageReport pageReport) => _api.LoadDocument(pageReport);

        /// <summary>
        /// Opens the specified report.
        /// </summary>
        public void LoadDocument(SectionReport report) => _api.LoadDocument(report);

        /// <summary>
        /// Opens the specified document.
        /// </summary>
        public void LoadDocument(GrapeCity.ActiveReports.Document.SectionDocument document) =>
            _api.LoadDocument(document);

        /// <summary>
        /// Resets parameters
        /// </summary>
        public void SetParametersValues(
            IEnumerable<GrapeCity.Viewer.Common.IParameter> parameters) =>
            _viewerModel.SetParameters(parameters);


		/// <summary>
		/// Gets or sets the current number of preview pages
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PreviewPages { get => _api.PreviewPages; set => _api.PreviewPages = value; }

		/// <summary>
		/// Gets or sets the document that is being displayed by the viewer.
		/// </summary>
		[Category("Viewer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public GrapeCity.ActiveReports.Document.SectionDocument Document
		{
			// Delegates to ViewerApi in both directions.
			get { return _api.Document; }
			set { _api.Document = value; }
		}

		/// <summary>
		/// Gets or sets the mode to interact with the document.
		/// </summary>
		[DefaultValue(MouseMode.Pan)]
		[DescriptionRes("Desc_Viewer_MouseMode")]
		public MouseMode MouseMode
		{
			// Applies to the current pane only. The other pane keeps its own mouse mode.
			get { return _viewerModel.CurrentPane.MouseMode; }
			set { _viewerModel.CurrentPane.MouseMode = value; }
		}

		/// <summary>
		/// Gets or sets the mode in which pages are displayed.
		/// </summary>
		[DefaultValue(ScrollingMode.Continuous)]
		[DescriptionRes("Desc_Viewer_ScrollingMode")]
		public ScrollingMode ScrollingMode
		{
			get { return _viewerModel.CurrentPane.ScrollingMode; }
			// Applies to the current pane only. Paged scrolling here makes the Zoom setter throw
			// for that pane.
			set { _viewerModel.CurrentPane.ScrollingMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the UI theme of the viewer
		/// </summary>
		[DefaultValue(UITheme.Modern)]
		[DescriptionRes("Desc_Viewer_UITheme")]
		public UITheme UITheme
		{
			get { return _viewerModel.UITheme; }
			// Setting this triggers SwitchUITheme through the model listener, which rebuilds the
			// find dialog and restyles the strips and sidebar.
			set { _viewerModel.UITheme = value;
			}
		}

		/// <summary>
		/// Gets or sets the length of the tab title
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Not used anymore")]
		public int TabTitleLength { get; set; }

		/// <summary>
		///  Obsolete. Set the different value in the DataGridView control, not in a report model
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Not used anymore")]
		public DisplayUnits DisplayUnits { get; set; }

		/// <summary>
		/// Gets or sets whether Viewer is running inside IDE designer
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool RunningInsideVisualStudio { get; set; }

		/// <summary>
		/// Turns on a flat FlatDesign style, default viewer theme will be apply
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal void SetFlatDesignerStyle()
		{
			// Sets the model flag first, then switches the error panel and sidebar to their flat
			// styles.
			_viewerModel.IsRunningInsideFlatEUD = true;
			_errorPanel.SetFlatDesignerStyle();
            _sidebarView.SwitchToFlatStyle();
		}
		#endregion
	}
}
