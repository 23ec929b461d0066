/*
 * Hosts four sidebar panes (thumbnails, table of contents, search, parameters) in one content
 * panel and shows only the pane whose tab matches the view model's ActiveTab, with that pane's
 * title in the caption bar. Each pane and its button carry the same SidebarTabs value in Tag, and
 * SetActiveTab, SidebarPanel_TextChanged and the binding adapters compare those tags with the
 * model. BindToModel ties model properties to pane enablement, button visibility, separators and
 * the active tab. SwitchToFlatStyle swaps the toolbar-button bindings for bindings on the flat
 * hover buttons. SetMode restyles the caption, zoom strip and toolbar for the Modern or other
 * theme and passes the theme on to every pane.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    /// <summary>
    /// Sidebar main view
    /// </summary>
    internal partial class SidebarView : System.Windows.Forms.UserControl, IColorableControl
    {
        /// <summary>
        /// Set only by SwitchToFlatStyle; SetActiveTab reads it to choose between marking hover
        /// buttons Active and toolbar buttons Checked.
        /// </summary>
        private bool usedFlatStyle;
        /// <summary>
        /// Starts as Modern, so the constructor applies Modern styling by calling SwitchIcons and
        /// SwitchStyles directly, because SetMode would return early for an unchanged mode.
        /// </summary>
        private UITheme _mode = UITheme.Modern;
        private readonly ThumbnailsView _thumbsView;
        private readonly TocView _tocView;
        private readonly SearchPaneView _searchPane;
        private readonly ParametersPaneView _paramsPane;
        private readonly SidebarViewModel _model;
        /// <summary>
        /// Holds the toolbar-button bindings; SwitchToFlatStyle disposes it and adds the
        /// flat-button bindings to it.
        /// </summary>
        private readonly DisposablesCollection _listeners = new DisposablesCollection();
        /// <summary>
        /// Holds the pane Enabled bindings, which stay in place when the flat style replaces the
        /// button bindings.
        /// </summary>
        private readonly DisposablesCollection _viewListeners = new DisposablesCollection();

        public SidebarView(SidebarViewModel model)
        {
            // Must run first: it creates every control that the rest of the constructor touches.
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            // The designer leaves the zoom buttons in text display; these icons are only shown
            // once SwitchStyles selects image display for the Modern theme.
            zoomIn.Image = Resources.CmdIcon_zoomin_modern;
            zoomOut.Image = Resources.CmdIcon_zoomout_modern;

            LocalizeComponent();
            // The flat button panel stays hidden until SwitchToFlatStyle shows it and hides the
            // toolbar.
            flatToolsPanel.Visible = false;

            // The check comes after InitializeComponent, so the child controls already exist when
            // the exception is thrown.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            _model = model;
            // The chained assignment puts the same SidebarTabs value on the pane and its toolbar
            // button; that shared tag is the only link between them.
            _thumbsView = new ThumbnailsView(model.ThumbnailsPane)
            {
                Dock = DockStyle.Fill,
                Tag = btnThumbnails.Tag = SidebarTabs.Thumbs,
                Text = strings.ThumbnailsPage_Title,
            };

            _tocView = new TocView(model.Toc)
            {
                Dock = DockStyle.Fill,
                Tag = btnToc.Tag = SidebarTabs.Toc,
                Text = Resources.BookmarksPane_Title,
            };

            _searchPane = new SearchPaneView(model.SearchPane)
            {
                Dock = DockStyle.Fill,
                Tag = btnSearch.Tag = SidebarTabs.Search,
                Text = strings.SearchPane_Title
            };

            _paramsPane = new ParametersPaneView(model.ParamsViewModel)
            {
                Dock = DockStyle.Fill,
                Tag = btnParameters.Tag = SidebarTabs.Parameters,
                Text = Resources.ParametersPane_Title
            };

            // Every control in ContentPanel must carry a SidebarTabs tag, because SetActiveTab
            // casts the Tag of each one.
            ContentPanel.Controls.Add(_thumbsView);
            ContentPanel.Controls.Add(_tocView);
            ContentPanel.Controls.Add(_searchPane);
            ContentPanel.Controls.Add(_paramsPane);

            BindToModel(model);
            zoomIn.Bind(model.ThumbnailsPane.ZoomIn);
            zoomOut.Bind(model.ThumbnailsPane.ZoomOut);

            // Makes exactly the pane whose tag equals the model's current tab visible and copies
            // its title into the caption.
            SetActiveTab(model.ActiveTab);

            // Each separator is shown only when both neighbours are visible, e.g. TocPanelVisible
            // false hides both separators next to the TOC button; while the mode is Modern,
            // SwitchIcons below hides all three again.
            btnThumbnails.Visible = model.ThumbnailPanelVisible;
            btnToc.Visible = model.TocPanelVisible;
            btnSearch.Visible = model.SearchPanelVisible;
            btnParameters.Visible = model.ParamsPanelVisible;
            tocSearhSeparator.Visible = model.TocPanelVisible && model.SearchPanelVisible;
            thumbTocSeparator.Visible = model.TocPanelVisible && model.ThumbnailPanelVisible;
            searchParametersSeparator.Visible = model.SearchPanelVisible && model.ParamsPanelVisible;
            _tocView.Enabled = model.TocPanelEnabled;
            _thumbsView.Enabled = model.ThumbnailPanelEnabled;
            _paramsPane.Enabled = model.ParamsPanelEnabled;
            _searchPane.Enabled = model.SearchPanelEnabled;

            // Keeps the caption in step when a pane's title changes later, as SwitchToFlatStyle
            // does.
            _tocView.TextChanged += SidebarPanel_TextChanged;
            _thumbsView.TextChanged += SidebarPanel_TextChanged;
            _paramsPane.TextChanged += SidebarPanel_TextChanged;
            _searchPane.TextChanged += SidebarPanel_TextChanged;

            captionLabel.Font = this.Font;
            captionLabel.Paint += CaptionLabel_Paint;
            // Panes receive the initial mode here because SetMode ignores a mode equal to _mode.
            SwitchIcons(_mode);
            SwitchStyles(_mode);
            _thumbsView.SetMode(_mode);
            _tocView.SetMode(_mode);
            _searchPane.SetMode(_mode);
            _paramsPane.SetMode(_mode);
        }

        /// <summary>
        /// In Modern mode paints a 4 by 22 pixel accent bar at (2, 5) on the caption label's left
        /// edge in ModernColors.Main; other themes add nothing.
        /// </summary>
        private void CaptionLabel_Paint(object sender, PaintEventArgs e)
        {
            if (_mode == UITheme.Modern)
            {
                var color = ModernColors.Main;
                var rect = new RectangleF(2, 5, 4, 22);
                using (Brush brush = new SolidBrush(color))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
            }
        }

        /// <summary>
        /// A repeated mode is ignored. SwitchIcons runs before SwitchStyles, so the Modern branch
        /// of SwitchStyles rescales the freshly assigned resource images rather than an image it
        /// already scaled.
        /// </summary>
        public void SetMode(UITheme mode)
        {
            if (_mode == mode)
            {
                return;
            }

            _mode = mode;
            _thumbsView.SetMode(mode);
            _tocView.SetMode(mode);
            _searchPane.SetMode(mode);
            _paramsPane.SetMode(mode);
            SwitchIcons(mode);
            SwitchStyles(mode);
        }

        /// <summary>
        /// Modern gives a white, 32-pixel caption and fixed 32 by 32 DPI-scaled image buttons. The
        /// other theme returns to system caption colours, 27-pixel heights and the designer's
        /// resource values.
        /// </summary>
        private void SwitchStyles(UITheme mode)
        {
            if (mode == UITheme.Modern)
            {
                captionLabel.BackColor = Color.White;
                captionPanel.BackColor = Color.White;
                zoomMenu.BackColor = Color.White;

                captionPanel.Height = 32;
                captionLabel.Height = 32;
                zoomMenu.Height = 32;

                zoomIn.ImageScaling = ToolStripItemImageScaling.None;
                zoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
                zoomOut.ImageScaling = ToolStripItemImageScaling.None;
                zoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;

                zoomMenu.Renderer = new ModernToolStripRenderer();
                menuButtons.Renderer = new ModernToolStripRenderer();

                // Each toolbar item gets 4-pixel padding and margin; buttons lose AutoSize so the
                // DPI-scaled 32 by 32 size holds.
                for(var i = 0; i < menuButtons.Items.Count; ++i)
                {
                    menuButtons.Items[i].Padding = new Padding(4, 4, 4, 4);
                    menuButtons.Items[i].Margin = new Padding(4, 4, 4, 4);
                    if (menuButtons.Items[i] is ToolStripButton btn)
                    {
                        btn.AutoSize = false;
                        btn.Size = DpiScaling.ScaleToCurrentDpi(new Size(32, 32));
                        btn.ImageScaling = ToolStripItemImageScaling.None;
                        btn.DisplayStyle = ToolStripItemDisplayStyle.Image;
                        // The image is resized to its own size scaled to the current DPI, and
                        // ImageScaling None keeps the toolbar from stretching it again.
                        btn.Image = DpiScaling.ScaleToCurrentDpi(btn.Image, btn.Image.Size);
                    }
                }
            }
            else
            {
                captionLabel.BackColor = SystemColors.ActiveCaption;
                captionPanel.BackColor = SystemColors.ActiveCaption;
                zoomMenu.BackColor = SystemColors.ActiveCaption;

                captionPanel.Height = 27;
                captionLabel.Height = 27;
                zoomMenu.Height = 27;

                menuButtons.Renderer = new ToolStripProfessionalRenderer();
                zoomMenu.Renderer = new BorderlessToolStripRenderer();
                // Resource keys match the control names, so ApplyResources restores the
                // designer-time text, size and layout values that the Modern branch overrode.
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(SidebarView));
                zoomIn.DisplayStyle = ToolStripItemDisplayStyle.Text;
                zoomOut.DisplayStyle = ToolStripItemDisplayStyle.Text;
                resources.ApplyResources(zoomIn, zoomIn.Name);
                resources.ApplyResources(zoomOut, zoomOut.Name);
                for (var i = 0; i < menuButtons.Items.Count; ++i)
                {
                    menuButtons.Items[i].AutoSize = true;
                    menuButtons.Items[i].Padding = new Padding(0, 0, 0, 0);
                    menuButtons.Items[i].Margin = new Padding(0, 1, 0, 2);
                    resources.ApplyResources(menuButtons.Items[i], menuButtons.Items[i].Name);

                    if (menuButtons.Items[i] is ToolStripButton btn)
                    {
                        btn.AutoSize = true;
                        btn.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                }
            }

            // Sets the localized tooltips again after the ApplyResources calls, which apply
            // designer resource values to the same items.
            LocalizeComponent();
        }

        /// <summary>
        /// Modern hides all three separators whatever the button visibility; the other theme shows
        /// all three until UpdateSeparatorVisibility recomputes them from the buttons.
        /// </summary>
        private void SwitchIcons(UITheme mode)
        {
            if (mode == UITheme.Modern)
            {
                thumbTocSeparator.Visible = false;
                tocSearhSeparator.Visible = false;
                searchParametersSeparator.Visible = false;

                btnThumbnails.Image = Resources.ThumbnailsPanel_modern;
                btnToc.Image = Resources.Bookmarpanel_modern;
                btnSearch.Image = Resources.FindResultsPanel_modern;
                btnParameters.Image = Resources.ParameterPanel_modern;
            }
            else
            {
                thumbTocSeparator.Visible = true;
                tocSearhSeparator.Visible = true;
                searchParametersSeparator.Visible = true;

                btnThumbnails.Image = Resources.ThumbnailsPanel;
                btnToc.Image = Resources.Bookmarpanel;
                btnSearch.Image = Resources.FindResultsPanel;
                btnParameters.Image = Resources.ParameterPanel;
            }
        }

        /// <summary>
        /// Tooltips come from the localized strings resource; this runs at construction and again
        /// at the end of each SwitchStyles.
        /// </summary>
        private void LocalizeComponent()
        {
            zoomIn.ToolTipText = strings.ThumbnailsView_buttonZoomInToolTip;
            zoomOut.ToolTipText = strings.ThumbnailsView_buttonZoomOutToolTip;
            btnParameters.ToolTipText = strings.SidebarView_btnParametersToolTipText;
            btnSearch.ToolTipText = strings.SidebarView_btnSearchToolTipText;
            btnThumbnails.ToolTipText = strings.SidebarView_btnThumbnailsToolTipText;
            btnToc.ToolTipText = strings.SidebarView_btnTocToolTipText;
        }

        /// <summary>
        /// Also sets a 5-pixel right padding on every call. The docked children leave that strip
        /// uncovered, so the BackColor applied through the first element shows there as the border.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            Padding = new Padding(0, 0, 5, 0);
            return new ColorableElement[]
                   {
                       new ColorableElement
                       {
                           ControlType = ControlType.Panel,
                           ElementType = ElementType.Border,
                           ApplyColor = color => BackColor = color
                       },
                       new ColorableElement
                       {
                           ControlType = ControlType.Panel,
                           ElementType = ElementType.Text,
                           ApplyColor = color => ForeColor = color
                       }
                   }.Concat(zoomMenu.GetComponentElements())
                    .Concat(zoomIn.GetComponentElements())
                    .Concat(zoomOut.GetComponentElements())
                    .Concat(ContentPanel.GetComponentElements())
                    .Concat(menuButtons.GetComponentElements())
                    .Concat(captionLabel.GetComponentElements())
                    .Concat(_tocView.GetComponentElements());
        }

        /// <summary>
        /// The TOC view is left out here because its elements are already included directly in
        /// GetElements.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return new List<IColorableControl>
            {
                _thumbsView,
                _paramsPane,
                _searchPane
            };
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// The caption follows a pane's new title only when that pane is the active tab; sender is
        /// always one of the four panes subscribed in the constructor, all of which carry a
        /// SidebarTabs tag.
        /// </summary>
        private void SidebarPanel_TextChanged(object sender, EventArgs e)
        {
            var panel = sender as Control;
            if ((SidebarTabs)panel.Tag == _model.ActiveTab)
            {
                captionLabel.Text = panel.Text;
            }
        }

        /// <summary>
        /// Disposes both binding collections so model changes no longer reach the controls, then
        /// the designer container that owns the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _viewListeners.Dispose();
                _listeners.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Pane Enabled bindings go into _viewListeners. Toolbar buttons and separators go into
        /// _listeners, so SwitchToFlatStyle can drop those without touching the panes.
        /// </summary>
        private void BindToModel(SidebarViewModel model)
        {
            // Reads the tab a toolbar button stands for from its Tag, which the constructor set
            // alongside the matching pane.
            Func<ToolStripButton, SidebarTabs> getter = button => (SidebarTabs)button.Tag;

            _viewListeners.Add(
                // ToC panel
                _tocView.Bind(model, m => m.TocPanelEnabled, (t, b) => t.Enabled = b),
                // ParamsPane
                _paramsPane.Bind(model, m => m.ParamsPanelEnabled, (pane, b) => pane.Enabled = b),
                // SearchPane
                _searchPane.Bind(model, m => m.SearchPanelEnabled, (pane, b) => pane.Enabled = b),
                // Thumbs panel
                _thumbsView.Bind(model, m => m.ThumbnailPanelEnabled, (t, b) => t.Enabled = b));

            // Each toolbar button is bound two-way to ActiveTab through an adapter given the tag
            // getter and SetActiveTab. Each separator listens to both neighbours' visibility, and
            // every change recomputes all separators.
            _listeners.Add(
                // ActiveTab
                btnThumbnails.TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new ToolStripButtonAdapter<SidebarTabs>(btnThumbnails, getter, SetActiveTab)),

                btnThumbnails.Bind(model, m => m.ThumbnailPanelVisible, (btn, b) => btn.Visible = b),

                btnToc.TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new ToolStripButtonAdapter<SidebarTabs>(btnToc, getter, SetActiveTab)),

                btnToc.Bind(model, m => m.TocPanelVisible, (btn, b) => btn.Visible = b),

                btnSearch.TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new ToolStripButtonAdapter<SidebarTabs>(btnSearch, getter, SetActiveTab)),

                btnSearch.Bind(model, m => m.SearchPanelVisible, (btn, b) => btn.Visible = b),

                btnParameters.TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new ToolStripButtonAdapter<SidebarTabs>(btnParameters, getter, SetActiveTab)),

                btnParameters.Bind(model, m => m.ParamsPanelVisible, (btn, b) => btn.Visible = b),

                //SeparatorsVisibility
                thumbTocSeparator.Bind(model, m => m.ThumbnailPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                thumbTocSeparator.Bind(model, m => m.TocPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                tocSearhSeparator.Bind(model, m => m.TocPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                tocSearhSeparator.Bind(model, m => m.SearchPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                searchParametersSeparator.Bind(model, m => m.SearchPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                searchParametersSeparator.Bind(model, m => m.ParamsPanelVisible, (s, b) => UpdateSeparatorVisibility()));
        }

        /// <summary>
        /// Besides toggling the pane, the pane being shown copies its title into the caption label.
        /// </summary>
        private void UpdatePanelVisibility(Control panel, bool visible)
        {
            panel.Visible = visible;
            if (visible)
            {
                captionLabel.Text = panel.Text;
            }
        }

        /// <summary>
        /// Buttons and separators share an order, so separators[i - 1] lies directly left of
        /// buttons[i]. A separator appears left of a visible button when an earlier visible button
        /// exists. Example: thumbs on, TOC off, search and parameters on gives i=2 with
        /// prevNotHidden 0 (tocSearhSeparator) and i=3 with prevNotHidden 2
        /// (searchParametersSeparator).
        /// </summary>
        private void UpdateSeparatorVisibility()
        {
            ToolStripButton[] buttons = { btnThumbnails, btnToc, btnSearch, btnParameters };
            ToolStripSeparator[] separators = { thumbTocSeparator, tocSearhSeparator, searchParametersSeparator };

            // All separators start hidden; in Modern mode they stay hidden and the loop is
            // skipped.
            separators.ForEach(s => s.Visible = false);
            if (_mode == UITheme.Modern)
            {
                return;
            }

            int prevNotHidden = 0;
            for (int i = 0; i < buttons.Length; ++i)
            {
                // The i != prevNotHidden test skips index 0. If the first button is hidden, the
                // first visible button only becomes prevNotHidden and gets no separator on its
                // left.
                if (buttons[i].Visible && i != prevNotHidden)
                {
                    if (buttons[prevNotHidden].Visible)
                    {
                        separators[i - 1].Visible = true;
                    }

                    prevNotHidden = i;
                }
            }
        }

        /// <summary>
        /// The zoom strip appears only for the thumbnails tab. The matching pane is shown, and
        /// either the hover buttons or the toolbar buttons are marked to match activeTab.
        /// </summary>
        private void SetActiveTab(SidebarTabs activeTab)
        {
            if (activeTab == SidebarTabs.Thumbs)
            {
                // Helps position zoom in and zoom out buttons correctly after switching the tabs.
                zoomMenu.Visible = true;
                zoomMenu.Visible = true;
            }
            else
            {
                zoomMenu.Visible = false;
                zoomMenu.Visible = false;
            }

            foreach (var panel in ContentPanel.Controls.Cast<Control>())
            {
                UpdatePanelVisibility(panel, (SidebarTabs)panel.Tag == activeTab);
            }

            if (usedFlatStyle)
            {
                // Hover buttons only receive their SidebarTabs tags in SwitchToFlatStyle, which
                // sets usedFlatStyle after tagging them, so this cast is only reached on tagged
                // buttons.
                foreach (HoverButton hoverButton in flatButtonsPanel.Controls.OfType<HoverButton>())
                {
                    hoverButton.Active = (SidebarTabs)hoverButton.Tag == activeTab;
                }
            }
            else
            {
                foreach (ToolStripButton item in menuButtons.Items.OfType<ToolStripButton>())
                {
                    item.Checked = (SidebarTabs)item.Tag == activeTab;
                }
            }
        }

        /// <summary>
        /// The parameters pane keeps its title; the other three are retitled and their TextChanged
        /// handlers update the caption if one of them is active.
        /// </summary>
        internal void SwitchToFlatStyle()
        {
            _thumbsView.Text = Resources.ThumbnailsPage_Title_FlatStyle;
            _tocView.Text = Resources.BookmarksPane_Title_FlatStyle;
            _searchPane.Text = Resources.SearchPane_Title_FlatStyle;

            btnThumbnailsFlat.Tag = SidebarTabs.Thumbs;
            btnTocFlat.Tag = SidebarTabs.Toc;
            btnSearchFlat.Tag = SidebarTabs.Search;
            btnParametersFlat.Tag = SidebarTabs.Parameters;

            // Set here so that any SetActiveTab call from now on marks hover buttons Active
            // instead of checking toolbar buttons.
            usedFlatStyle = true;
            menuButtons.Visible = false;
            flatToolsPanel.Visible = true;

            Func<Button, SidebarTabs> getter = button => (SidebarTabs)button.Tag;

            // Drops every toolbar binding, including the separator bindings; the pane Enabled
            // bindings in _viewListeners stay active.
            _listeners.Dispose();
            _listeners.Add(

                btnThumbnailsFlat.Bind(_model, m => m.ThumbnailPanelVisible, (btn, b) => btn.Visible = b),
                btnTocFlat.Bind(_model, m => m.TocPanelVisible, (btn, b) => btn.Visible = b),
                btnSearchFlat.Bind(_model, m => m.SearchPanelVisible, (btn, b) => btn.Visible = b),
                btnParametersFlat.Bind(_model, m => m.ParamsPanelVisible, (btn, b) => btn.Visible = b),

                btnThumbnailsFlat.TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new HoverButtonAdapter<SidebarTabs>(btnThumbnailsFlat, getter, SetActiveTab)),

                btnTocFlat.TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new HoverButtonAdapter<SidebarTabs>(btnTocFlat, getter, SetActiveTab)),

                btnSearchFlat.TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new HoverButtonAdapter<SidebarTabs>(btnSearchFlat, getter, SetActiveTab)),

                btnParametersFlat.TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t,
                    new HoverButtonAdapter<SidebarTabs>(btnParametersFlat, getter, SetActiveTab)));

            // Draws the thin border line above the flat button panel on each repaint of that
            // panel.
            flatToolsPanel.Paint += OnPaint;
        }

        /// <summary>
        /// Ignores senders that are not hover buttons and buttons already active; otherwise marks
        /// the clicked button Active.
        /// </summary>
        private void FlatSidebarButtonClick(object sender, System.EventArgs e)
        {
            var button = sender as HoverButton;
            if (button == null || button.Active)
            {
                return;
            }
            button.Active = true;
        }

        /// <summary>
        /// Draws on a device context for this whole control rather than the panel, so the panel's
        /// bounds, which are in this control's coordinates, place the line. Example: Left 0, Right
        /// 200, Top 32 gives a line from (4, 33) to (198, 33).
        /// </summary>
        private void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            var borderColor = Color.FromArgb(224, 224, 224);
            var w = this.Handle;
            var _hdc = IntPtr.Zero;
            var flags = NativeMethods.DeviceContextValues.Window | NativeMethods.DeviceContextValues.Cache | NativeMethods.DeviceContextValues.LockWindowUpdate;
            // A zero region handle is passed; the flags combine the window, cache and lock-update
            // options defined in NativeMethods.DeviceContextValues.
            var hdc = GetDCEx(w, _hdc, (int)flags);
            try
            {
                using (var g = Graphics.FromHdc(hdc))
                {
                    using (Pen p = new Pen(borderColor))
                    {
                        g.DrawLine(p, new Point(flatToolsPanel.Left + 4, flatToolsPanel.Top + 1), new Point(flatToolsPanel.Right - 2, flatToolsPanel.Top + 1));
                    }
                }
            }
            finally
            {
                // The inner using disposes the Graphics before the finally block runs, so the
                // device context is released only after drawing has ended.
                ReleaseDC(w, hdc);
            }
        }

        /// <summary>
        /// Win32 imports used by OnPaint; handles are passed as native-sized integers.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern nint GetDCEx(nint hWnd, nint hRgn, int flags);

        [DllImport("User32.dll")]
        private static extern int ReleaseDC(nint hWnd, nint hDC);

        #region For Tests

        /// <summary>
        /// Forwards subscriptions straight to the TOC view's own AfterSelect event.
        /// </summary>
        internal event TreeViewEventHandler TocAfterSelect
        {
            add => _tocView.AfterSelect += value;
            remove => _tocView.AfterSelect -= value;
        }

        internal event EventHandler TocClick
        {
            add => _tocView.Click += value;
            remove => _tocView.Click -= value;
        }

        /// <summary>
        /// Exposes the TOC pane itself so tests can inspect it directly.
        /// </summary>
        internal TocView TocView_ForTests => _tocView;
        #endregion
    }
}
