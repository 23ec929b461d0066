/*
 * Hosts five report panes (thumbnails, table of contents, search, parameters, interactivity) in
 * one content panel and shows only the one that matches the model's ActiveTab. Each pane and its
 * tab button carry the same SidebarTabs value in Tag, and the code matches them by that value.
 * Buttons are two-way bound to ActiveTab through adapters that call SetActiveTab, which toggles
 * pane visibility, the caption text and the zoom strip. SetMode swaps icons, renderers, sizes and
 * colors between the Modern theme and the other themes. SwitchToFlatStyle replaces the toolstrip
 * buttons with hover buttons and rebinds them. All model subscriptions sit in two disposable
 * collections that Dispose releases.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common;
using System.Runtime.InteropServices;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using df = GrapeCity.ActiveReports.Viewer.Win.Internal.DpiHelper;
using NativeMethods = GrapeCity.ActiveReports.Viewer.Win.Behaviors.NativeMethods;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal class SidebarView : UserControl, IColorableControl
    {
        /// <summary>
        /// Starts as Modern, and the constructor applies that theme directly, because SetMode
        /// returns early when the mode is unchanged.
        /// </summary>
        private UITheme _mode = UITheme.Modern;
        /// <summary>
        /// Set only by SwitchToFlatStyle. It makes SetActiveTab highlight the HoverButtons instead
        /// of checking the ToolStripButtons.
        /// </summary>
        private bool usedFlatStyle;
        private readonly ThumbnailsView _thumbsView;
        private readonly TocView _tocView;
        private readonly SearchPaneView _searchPane;
        private readonly ParametersPaneView _paramsPane;
        private readonly InteractivityPaneView _interactivityPane;
        private readonly SidebarViewModel _model;
        /// <summary>
        /// Bindings for the tab buttons and separators. SwitchToFlatStyle disposes them and refills
        /// this same collection with the flat-button bindings.
        /// </summary>
        private readonly DisposablesCollection _listeners = new DisposablesCollection();
        /// <summary>
        /// Bindings from each pane's Enabled flag to the model. They survive SwitchToFlatStyle,
        /// unlike the button bindings.
        /// </summary>
        private readonly DisposablesCollection _viewListeners = new DisposablesCollection();

        private IContainer components;
        private ToolStrip menuButtons;
        private Panel ContentPanel;
        private ToolStripButton btnThumbnails;
        private ToolStripButton btnSearch;
        private ToolStripButton btnToc;
        private ToolStripButton btnParameters;
        private ToolStripSeparator thumbTocSeparator;
        private ToolStripSeparator tocSearhSeparator;
        private ToolStripSeparator searchParametersSeparator;
        private ToolStripSeparator parametersInteractivitySeparator;
        private ToolStripButton btnInteractivity;
        private Panel captionPanel;
        private TableLayoutPanel captionLayout;
        private Label captionLabel;
        private Panel flatToolsPanel;
        private Panel flatButtonsPanel;
        private HoverButton btnThumbnailsFlat;
        private HoverButton btnParametersFlat;
        private HoverButton btnInteractivityFlat;
        private HoverButton btnSearchFlat;
        private HoverButton btnTocFlat;
        private ToolTip toolTip1;
        private ToolStrip zoomMenu;
        private ToolStripButton zoomIn;
        private ToolStripButton zoomOut;

        /// <summary>
        /// Lets OnPaint draw directly on this control's window device context.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);

        /// <summary>
        /// Returns the device context obtained by GetDCEx.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Order matters: InitializeComponent must create the child controls before anything below
        /// touches them. SetActiveTab and SidebarPanel_TextChanged rely on the tags assigned here.
        /// </summary>
        public SidebarView(SidebarViewModel model)
        {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            zoomIn.Image = Properties.Resources.CmdIcon_zoomin_modern;
            zoomOut.Image = Properties.Resources.CmdIcon_zoomout_modern;
            this.flatToolsPanel.Visible = false;
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            _model = model;
            // The chained assignment gives the pane and its button the same SidebarTabs value,
            // which is how SetActiveTab and the adapters pair them.
            _thumbsView = new ThumbnailsView(model.ThumbnailsPane) { Dock = DockStyle.Fill, Tag = btnThumbnails.Tag = SidebarTabs.Thumbnails };
            _tocView = new TocView(model.Toc) { Dock = DockStyle.Fill, Tag = btnToc.Tag = SidebarTabs.Bookmarks };
            _searchPane = new SearchPaneView(model.SearchPane) { Dock = DockStyle.Fill, Tag = btnSearch.Tag = SidebarTabs.Search };
            _paramsPane = new ParametersPaneView(model.ParamsViewModel) { Dock = DockStyle.Fill, Tag = btnParameters.Tag = SidebarTabs.Params };
            _interactivityPane = new InteractivityPaneView(model.InteractivityPane) { Dock = DockStyle.Fill, Tag = btnInteractivity.Tag = SidebarTabs.Interactivity };
            // Every control in ContentPanel must carry a SidebarTabs Tag, because SetActiveTab
            // casts each child's Tag without checking.
            ContentPanel.Controls.Add(_thumbsView);
            ContentPanel.Controls.Add(_tocView);
            ContentPanel.Controls.Add(_searchPane);
            ContentPanel.Controls.Add(_paramsPane);
            ContentPanel.Controls.Add(_interactivityPane);
            BindToModel(model);
            zoomIn.Bind(model.ThumbnailsPane.ZoomIn);
            zoomOut.Bind(model.ThumbnailsPane.ZoomOut);
            // Applies the initial tab explicitly, so the right pane, caption and button state show
            // before any model change arrives.
            SetActiveTab(model.ActiveTab);
            btnThumbnails.Visible = model.ThumbnailPanelVisible;
            btnToc.Visible = model.TocPanelVisible;
            btnSearch.Visible = model.SearchPanelVisible;
            btnParameters.Visible = model.ParamsPanelVisible;
            btnInteractivity.Visible = model.InteractivityPanelVisible;
            // Each separator is shown only when both neighbouring buttons are visible. In Modern
            // mode, SwitchIcons below overrides these values again.
            tocSearhSeparator.Visible = model.TocPanelVisible && model.SearchPanelVisible;
            thumbTocSeparator.Visible = model.TocPanelVisible && model.ThumbnailPanelVisible;
            searchParametersSeparator.Visible = model.SearchPanelVisible && model.ParamsPanelVisible;
            _tocView.Enabled = model.TocPanelEnabled;
            _thumbsView.Enabled = model.ThumbnailPanelEnabled;
            _paramsPane.Enabled = model.ParamsPanelEnabled;
            _searchPane.Enabled = model.SearchPanelEnabled;
            _interactivityPane.Enabled = model.InteractivityPanelEnabled;
            // Keeps the caption in step when the active pane's Text changes, for example after
            // LocalizeComponent rewrites titles.
            _tocView.TextChanged += SidebarPanel_TextChanged;
            _thumbsView.TextChanged += SidebarPanel_TextChanged;
            _paramsPane.TextChanged += SidebarPanel_TextChanged;
            _searchPane.TextChanged += SidebarPanel_TextChanged;
            _interactivityPane.TextChanged += SidebarPanel_TextChanged;
            captionLabel.Font = Font;
            captionLabel.Paint += CaptionLabel_Paint;
            // SetMode would return without doing anything, because _mode already equals the value
            // passed. That is why the icons, styles and pane modes are applied here by hand.
            SwitchIcons(_mode);
            SwitchStyles(_mode);
            _thumbsView.SetMode(_mode);
            _tocView.SetMode(_mode);
            _searchPane.SetMode(_mode);
            _paramsPane.SetMode(_mode);
            _interactivityPane.SetMode(_mode);
        }

        /// <summary>
        /// In Modern mode, draws an accent bar on the caption label: 4 pixels wide and 22 high,
        /// spanning x 2 to 6 and y 5 to 27. This fits inside the 32-pixel Modern caption height.
        /// </summary>
        private void CaptionLabel_Paint(object sender, PaintEventArgs e)
        {
            if (_mode == UITheme.Modern)
            {
                Color mainColor = ModernColors.Main;
                RectangleF rectangle = new RectangleF(2, 5, 4, 22);
                using (Brush brush = new SolidBrush(mainColor))
                    e.Graphics.FillRectangle(brush, rectangle);
            }
        }

        /// <summary>
        /// Returns early when the theme is unchanged. Otherwise it pushes the theme to every pane,
        /// then restyles the sidebar itself.
        /// </summary>
        public void SetMode(UITheme mode)
        {
            if (_mode == mode)
                return;
            _mode = mode;
            _thumbsView.SetMode(mode);
            _tocView.SetMode(mode);
            _searchPane.SetMode(mode);
            _paramsPane.SetMode(mode);
            _interactivityPane.SetMode(mode);
            // SwitchIcons must run before SwitchStyles, because in Modern mode SwitchStyles
            // rescales whatever Image each button currently holds. Running them the other way
            // round would scale the old-theme icons, which SwitchIcons would then replace
            // unscaled.
            SwitchIcons(mode);
            SwitchStyles(mode);
        }

        /// <summary>
        /// Modern gives white backgrounds, a 32-pixel caption and fixed 32x32 DPI-scaled image
        /// buttons. Any other theme uses system caption colors, a 27-pixel caption and auto-sized
        /// buttons whose properties are reloaded from this control's resources.
        /// </summary>
        private void SwitchStyles(UITheme mode)
        {
            if (mode == UITheme.Modern)
            {
                captionLabel.BackColor = Color.White;
                captionPanel.BackColor = Color.White;
                captionLayout.BackColor = Color.White;
                zoomMenu.BackColor = Color.White;
                captionPanel.Height = 32;
                captionLabel.Height = 32;
                captionPanel.Padding = new Padding(7, 0, 0, 0);
                zoomIn.ImageScaling = ToolStripItemImageScaling.None;
                zoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
                zoomOut.ImageScaling = ToolStripItemImageScaling.None;
                zoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
                zoomMenu.Renderer = new ModernToolStripRenderer();
                menuButtons.Renderer = new ModernToolStripRenderer();
                // Both buttons and separators get 4-pixel padding and margin. Only buttons get the
                // fixed size and a DPI-scaled copy of their image.
                for (int i = 0; i < menuButtons.Items.Count; i++)
                {
                    menuButtons.Items[i].Padding = new Padding(4);
                    menuButtons.Items[i].Margin = new Padding(4);
                    if (menuButtons.Items[i] is ToolStripButton)
                    {
                        (menuButtons.Items[i] as ToolStripButton).AutoSize = false;
                        (menuButtons.Items[i] as ToolStripButton).Size = df.Scale(this, new Size(32, 32));
                        (menuButtons.Items[i] as ToolStripButton).ImageScaling = ToolStripItemImageScaling.None;
                        (menuButtons.Items[i] as ToolStripButton).DisplayStyle = ToolStripItemDisplayStyle.Image;
                        (menuButtons.Items[i] as ToolStripButton).Image = df.ScaleImage(this, (menuButtons.Items[i] as ToolStripButton).Image, (menuButtons.Items[i] as ToolStripButton).Image.Size);
                    }
                }
            }
            else
            {
                // Every value that the Modern branch changes is reset here, so switching back and
                // forth leaves no Modern leftovers.
                captionLabel.BackColor = SystemColors.ActiveCaption;
                captionPanel.BackColor = SystemColors.ActiveCaption;
                captionLayout.BackColor = SystemColors.ActiveCaption;
                zoomMenu.BackColor = SystemColors.ActiveCaption;
                captionPanel.Height = 27;
                captionLabel.Height = 27;
                captionPanel.Padding = new Padding(0);
                menuButtons.Renderer = new ToolStripProfessionalRenderer();
                zoomMenu.Renderer = ColorableToolStrip.Instance;
                // Reads the same resource set that InitializeComponent uses. ApplyResources
                // re-applies each item's stored values by its Name, undoing Modern overrides such
                // as the image-only zoom buttons.
                ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SidebarView));
                zoomIn.DisplayStyle = ToolStripItemDisplayStyle.Text;
                zoomOut.DisplayStyle = ToolStripItemDisplayStyle.Text;
                componentResourceManager.ApplyResources(zoomIn, zoomIn.Name);
                componentResourceManager.ApplyResources(zoomOut, zoomOut.Name);
                for (var i = 0; i < menuButtons.Items.Count; i++)
                {
                    menuButtons.Items[i].AutoSize = true;
                    menuButtons.Items[i].Padding = new Padding(0);
                    menuButtons.Items[i].Margin = new Padding(0, 1, 0, 2);
                    componentResourceManager.ApplyResources(menuButtons.Items[i], menuButtons.Items[i].Name);
                    if (menuButtons.Items[i] is ToolStripButton)
                    {
                        ((ToolStripButton)menuButtons.Items[i]).AutoSize = true;
                        ((ToolStripButton)menuButtons.Items[i]).ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                }
            }
            // Runs last so the ViewerStrings tooltips are the final values, whatever
            // ApplyResources wrote above.
            LocalizeComponent();
        }

        /// <summary>
        /// Picks the icon set and shows the separators only outside Modern. The separators are
        /// shown whether or not their neighbouring buttons are visible.
        /// </summary>
        private void SwitchIcons(UITheme mode)
        {
            var isModern = mode == UITheme.Modern;
            this.thumbTocSeparator.Visible = !isModern;
            this.tocSearhSeparator.Visible = !isModern;
            this.searchParametersSeparator.Visible = !isModern;
            this.btnThumbnails.Image = isModern ? Properties.Resources.ThumbnailsPanel_modern : Properties.Resources.ThumbnailsPanel;
            this.btnToc.Image = isModern ? Properties.Resources.Bookmarpanel_modern : Properties.Resources.Bookmarpanel;
            this.btnSearch.Image = isModern ? Properties.Resources.FindResultsPanel_modern : Properties.Resources.FindResultsPanel;
            this.btnParameters.Image = isModern ? Properties.Resources.ParameterPanel_modern : Properties.Resources.ParameterPanel;
            this.btnInteractivity.Image = isModern ? Properties.Resources.InteractivityPanel_modern : Properties.Resources.InteractivityPanel;
        }

        /// <summary>
        /// Sets tooltips from ViewerStrings, then writes pane titles into the sub-models' Text. A
        /// missing model or sub-model is skipped rather than throwing.
        /// </summary>
        private void LocalizeComponent()
        {
            this.zoomIn.ToolTipText = ViewerStrings.ThumbnailsView_buttonZoomInToolTip;
            this.zoomOut.ToolTipText = ViewerStrings.ThumbnailsView_buttonZoomOutToolTip;
            this.btnParameters.ToolTipText = ViewerStrings.SidebarView_btnParametersToolTipText;
            this.btnSearch.ToolTipText = ViewerStrings.SidebarView_btnSearchToolTipText;
            this.btnThumbnails.ToolTipText = ViewerStrings.SidebarView_btnThumbnailsToolTipText;
            this.btnToc.ToolTipText = ViewerStrings.SidebarView_btnTocToolTipText;
            this.btnInteractivity.ToolTipText = ViewerStrings.SidebarView_btnInteractivityToolTipText;
            if (_model != null)
            {
                if (_model.ThumbnailsPane != null)
                    _model.ThumbnailsPane.Text = ViewerStrings.ThumbnailsPage_Title;
                if (_model.SearchPane != null)
                    _model.SearchPane.Text = ViewerStrings.SearchPane_Title;
                if (_model.Toc != null)
                    _model.Toc.Text = Properties.Resources.BookmarksPane_Title;
                if (_model.ParamsViewModel != null)
                    _model.ParamsViewModel.Text = Properties.Resources.ParametersPane_Title;
                if (_model.InteractivityPane != null)
                    _model.InteractivityPane.Text = Properties.Resources.InteractivityPane_Title;
            }
        }

        /// <summary>
        /// Lists the color slots that the theming code can fill. Border and text map to this
        /// control's BackColor and ForeColor. Header background colors all four caption parts so
        /// they match. The elements of the zoom buttons, content panel, button strip and TOC view
        /// are appended after these.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements() =>
            new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Border,
                    ApplyColor = color => { BackColor = color; }
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Text,
                    ApplyColor = color => { ForeColor = color; }
                },
                new ColorableElement
                {
                    ControlType = ControlType.SidebarHeader,
                    ElementType = ElementType.Background,
                    ApplyColor = color => {
                        captionLabel.BackColor = color;
                        captionPanel.BackColor = color;
                        captionLayout.BackColor = color;
                        zoomMenu.BackColor = color;
                    }
                },
                new ColorableElement
                {
                    ControlType = ControlType.SidebarHeader,
                    ElementType = ElementType.Text,
                    ApplyColor = color => { captionLabel.ForeColor = color; }
                }
            }
            .Concat(zoomIn.GetComponentElements())
            .Concat(zoomOut.GetComponentElements())
            .Concat(ContentPanel.GetComponentElements())
            .Concat(menuButtons.GetComponentElements())
            .Concat(_tocView.GetComponentElements());

        /// <summary>
        /// The TOC view is not listed here; its elements are instead folded into GetElements.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() =>
            new List<IColorableControl>()
            {
                _thumbsView,
                _paramsPane,
                _searchPane,
                _interactivityPane
            };

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// The sender is one of the five panes. Only the pane matching the model's ActiveTab may
        /// change the caption, so edits to hidden panes are ignored.
        /// </summary>
        private void SidebarPanel_TextChanged(object sender, EventArgs e)
        {
            Control tab = sender as Control;
            if ((SidebarTabs)tab.Tag == _model.ActiveTab)
                captionLabel.Text = tab.Text;
        }

        /// <summary>
        /// Disposing both collections detaches the bindings from the model before the base control
        /// is torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _viewListeners.Dispose();
                _listeners.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// buttonToTab reads the SidebarTabs value that the constructor stored in each button's
        /// Tag. Each ToolStripButtonAdapter receives SetActiveTab, so a change of ActiveTab from
        /// either side refreshes the visible pane. Every separator is bound to both of its
        /// neighbours' visibility flags, and each binding ignores its own arguments and recomputes
        /// all separators.
        /// </summary>
        private void BindToModel(SidebarViewModel model)
        {
            Func<ToolStripButton, SidebarTabs> buttonToTab = button => (SidebarTabs)button.Tag;
            _viewListeners.Add(
                _tocView
                    .Bind(model, m => m.TocPanelEnabled, (t, b) => t.Enabled = b),
                _paramsPane
                    .Bind(model, m => m.ParamsPanelEnabled, (pane, b) => pane.Enabled = b),
                _searchPane
                    .Bind(model, m => m.SearchPanelEnabled, (pane, b) => pane.Enabled = b),
                _thumbsView
                    .Bind(model, m => m.ThumbnailPanelEnabled, (t, b) => t.Enabled = b),
                _interactivityPane
                    .Bind(model, m => m.InteractivityPanelEnabled, (pane, b) => pane.Enabled = b)
                );

            // When this sidebar switches to flat style, everything added here is disposed and
            // replaced.
            _listeners.Add(
                btnThumbnails
                    .TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new ToolStripButtonAdapter<SidebarTabs>(btnThumbnails, buttonToTab, SetActiveTab)),
                btnThumbnails
                    .Bind(model, m => m.ThumbnailPanelVisible, (btn, b) => btn.Visible = b),
                btnToc
                    .TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new ToolStripButtonAdapter<SidebarTabs>(btnToc, buttonToTab, SetActiveTab)),
                btnToc
                    .Bind(model, m => m.TocPanelVisible, (btn, b) => btn.Visible = b),
                btnSearch
                    .TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new ToolStripButtonAdapter<SidebarTabs>(btnSearch, buttonToTab, SetActiveTab)),
                btnSearch
                    .Bind(model, m => m.SearchPanelVisible, (btn, b) => btn.Visible = b),
                btnParameters
                    .TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new ToolStripButtonAdapter<SidebarTabs>(btnParameters, buttonToTab, SetActiveTab)),
                btnParameters
                    .Bind(model, m => m.ParamsPanelVisible, (btn, b) => btn.Visible = b),
                btnInteractivity
                    .TwoWayBind(model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new ToolStripButtonAdapter<SidebarTabs>(btnInteractivity, buttonToTab, SetActiveTab)),
                btnInteractivity
                    .Bind(model, m => m.InteractivityPanelVisible, (btn, b) => btn.Visible = b),
                thumbTocSeparator
                    .Bind(model, m => m.ThumbnailPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                thumbTocSeparator
                    .Bind(model, m => m.TocPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                tocSearhSeparator
                    .Bind(model, m => m.TocPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                tocSearhSeparator
                    .Bind(model, m => m.SearchPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                searchParametersSeparator
                    .Bind(model, m => m.SearchPanelVisible, (s, b) => UpdateSeparatorVisibility()),
                searchParametersSeparator
                    .Bind(model, m => m.ParamsPanelVisible, (s, b) => UpdateSeparatorVisibility())
                );
        }

        /// <summary>
        /// A pane that becomes visible also takes over the caption text.
        /// </summary>
        private void UpdatePanelVisibility(Control panel, bool visible)
        {
            panel.Visible = visible;
            if (visible)
                captionLabel.Text = panel.Text;
        }

        /// <summary>
        /// Hides all separators, then leaves them hidden in Modern mode. Otherwise it walks the
        /// buttons, remembering the last one examined in `last`. When a visible button follows a
        /// visible `last`, the separator just before the later button is shown. Example: thumbnails
        /// visible, TOC hidden, search visible. At i=2, seq[0] is visible, so seqSeparators[1]
        /// (TOC/search) is shown, and exactly one separator sits between the two visible buttons.
        /// If no buttons are visible, no separator is shown.
        /// </summary>
        private void UpdateSeparatorVisibility()
        {
            var seq = new[] { btnThumbnails, btnToc, btnSearch, btnParameters, btnInteractivity };
            var seqSeparators = new[] { thumbTocSeparator, tocSearhSeparator, searchParametersSeparator, parametersInteractivitySeparator };
            seqSeparators.ForEach(s => s.Visible = false);
            if (_mode == UITheme.Modern) return;
            var last = 0;
            for (int i = 0; i < seq.Length; i++)
            {
                // Index 0 always matches last on the first pass, so the first button never gets a
                // separator before it.
                if (!seq[i].Visible || i == last)
                    continue;
                if (seq[last].Visible)
                    seqSeparators[i - 1].Visible = true;
                last = i;
            }
        }

        /// <summary>
        /// Called from the constructor and by every button adapter.
        /// </summary>
        private void SetActiveTab(SidebarTabs activeTab)
        {
            // The zoom strip only makes sense for thumbnails, so it is hidden for every other tab.
            if (activeTab == SidebarTabs.Thumbnails)
            {
                zoomMenu.Visible = true;
                this.zoomMenu.Visible = true;
            }
            else
            {
                zoomMenu.Visible = false;
                this.zoomMenu.Visible = false;
            }

            // Exactly the panes whose Tag equals activeTab are shown. With a value that matches no
            // pane, all panes are hidden.
            foreach (var child in ContentPanel.Controls.Cast<Control>())
                UpdatePanelVisibility(child, (SidebarTabs)child.Tag == activeTab);
            // A value of -1 means no tab is active, so the caption is hidden.
            captionLabel.Visible = (int)activeTab != -1;
            if (usedFlatStyle)
            {
                foreach (var item in flatButtonsPanel.Controls.OfType<HoverButton>())
                        item.Active = (SidebarTabs)item.Tag == activeTab;
            }
            else
            {
                foreach (var item in menuButtons.Items.OfType<ToolStripButton>())
                {
                    item.Checked = (SidebarTabs)item.Tag == activeTab;
                }
            }
        }

        /// <summary>
        /// Retitles four of the panes; the parameters pane keeps its title. It tags the flat
        /// buttons the same way the constructor tagged the toolstrip buttons and swaps which button
        /// bar is visible.
        /// </summary>
        internal void SwitchToFlatStyle()
        {
            _thumbsView.Text = Properties.Resources.ThumbnailsPage_Title_FlatStyle;
            _tocView.Text = Properties.Resources.BookmarksPane_Title_FlatStyle;
            _searchPane.Text = Properties.Resources.SearchPane_Title_FlatStyle;
            _interactivityPane.Text = Properties.Resources.InteractivityPane_Title_FlatStyle;
            btnThumbnailsFlat.Tag = SidebarTabs.Thumbnails;
            btnTocFlat.Tag = SidebarTabs.Bookmarks;
            btnSearchFlat.Tag = SidebarTabs.Search;
            btnParametersFlat.Tag = SidebarTabs.Params;
            btnInteractivityFlat.Tag = SidebarTabs.Interactivity;
            usedFlatStyle = true;
            menuButtons.Visible = false;
            flatToolsPanel.Visible = true;

            Func<Button, SidebarTabs> buttonToTab = button => (SidebarTabs)button.Tag;

            // Drops the toolstrip-button and separator bindings before binding the flat buttons.
            // Without this, both button sets would keep writing ActiveTab.
            _listeners.Dispose();
            _listeners.Add(
                btnThumbnailsFlat
                    .Bind(_model, m => m.ThumbnailPanelVisible, (btn, b) => btn.Visible = b),
                btnTocFlat
                    .Bind(_model, m => m.TocPanelVisible, (btn, b) => btn.Visible = b),
                btnSearchFlat
                    .Bind(_model, m => m.SearchPanelVisible, (btn, b) => btn.Visible = b),
                btnParametersFlat
                    .Bind(_model, m => m.ParamsPanelVisible, (btn, b) => btn.Visible = b),
                btnInteractivityFlat
                    .Bind(_model, m => m.InteractivityPanelVisible, (btn, b) => btn.Visible = b),
                btnThumbnailsFlat
                    .TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new HoverButtonAdapter<SidebarTabs>(btnThumbnailsFlat, buttonToTab, SetActiveTab)),
                btnTocFlat
                    .TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new HoverButtonAdapter<SidebarTabs>(btnTocFlat, buttonToTab, SetActiveTab)),
                btnSearchFlat
                    .TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new HoverButtonAdapter<SidebarTabs>(btnSearchFlat, buttonToTab, SetActiveTab)),
                btnParametersFlat
                    .TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new HoverButtonAdapter<SidebarTabs>(btnParametersFlat, buttonToTab, SetActiveTab)),
                btnInteractivityFlat
                    .TwoWayBind(_model, m => m.ActiveTab, (m, t) => m.ActiveTab = t, new HoverButtonAdapter<SidebarTabs>(btnInteractivityFlat, buttonToTab, SetActiveTab))
            );
            // Draws the divider line above the flat button bar on each repaint of that panel.
            flatToolsPanel.Paint += OnPaint;
        }

        /// <summary>
        /// Does nothing for senders that are not HoverButtons or for a button that is already
        /// active.
        /// </summary>
        private void FlatSidebarButtonClick(object sender, EventArgs e)
        {
            var btn = sender as HoverButton;
            if (btn == null || btn.Active)
                return;
            btn.Active = true;
        }

        /// <summary>
        /// Although attached to flatToolsPanel.Paint, it draws on this control's window DC. The
        /// coordinates are therefore flatToolsPanel's bounds in this control's space: a light gray
        /// line one pixel below the panel's top edge, from 4 pixels inside its left edge to 2
        /// pixels inside its right edge.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            Color dcolor = Color.FromArgb(224, 224, 224);
            IntPtr wHandle = this.Handle;
            IntPtr hrgnClip = IntPtr.Zero;
            // Window asks for a DC covering the whole window, Cache takes it from the shared
            // cache, and LockWindowUpdate allows drawing even while window updates are locked.
            const uint flags = (uint)(NativeMethods.DeviceContextValues.Cache |
                              NativeMethods.DeviceContextValues.Window |
                              NativeMethods.DeviceContextValues.LockWindowUpdate);
            // The Graphics is built from a DC fetched with the Cache flag. The Graphics is
            // disposed first and the DC is then returned to the cache.
            IntPtr hdc = GetDCEx(wHandle, hrgnClip, (int)flags);
            // The finally block returns the DC even if drawing throws.
            try
            {
                using (Graphics g = Graphics.FromHdc(hdc))
                {
                    using (Pen dpen = new Pen(dcolor, 1))
                    {
                        g.DrawLine(dpen, new Point(flatToolsPanel.Left + 4, flatToolsPanel.Top + 1),
                        new Point(flatToolsPanel.Right - 2, flatToolsPanel.Top + 1));
                    }
                }
            }
            finally
            {
                ReleaseDC(wHandle, hdc);
            }
        }

        /// <summary>
        /// Forwards subscriptions straight to the TOC view, so callers never hold the view itself.
        /// </summary>
        internal event TreeViewEventHandler TocAfterSelect
        {
            add => _tocView.AfterSelect += value;
            remove => _tocView.AfterSelect -= value;
        }

        /// <summary>
        /// Same forwarding as TocAfterSelect, for clicks on the TOC view.
        /// </summary>
        internal event EventHandler TocClick
        {
            add => _tocView.Click += value;
            remove => _tocView.Click -= value;
        }

        /// <summary>
        /// Exposes the TOC view to test code only.
        /// </summary>
        internal TocView TocView_ForTests => _tocView;
        
        /// <summary>
        /// Builds the child controls and loads their layout values from this control's resources by
        /// name. The caption panel first receives the label and zoom strip, then is cleared and
        /// given a two-column table instead: the label fills the stretching column and the zoom
        /// strip sits in the auto-sized right column. The flat hover buttons start inactive, dock
        /// left and are all routed to FlatSidebarButtonClick.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SidebarView));
            this.menuButtons = new ToolStrip();
            this.btnThumbnails = new ToolStripButton();
            this.thumbTocSeparator = new ToolStripSeparator();
            this.btnToc = new ToolStripButton();
            this.tocSearhSeparator = new ToolStripSeparator();
            this.btnSearch = new ToolStripButton();
            this.searchParametersSeparator = new ToolStripSeparator();
            this.btnParameters = new ToolStripButton();
            this.parametersInteractivitySeparator = new ToolStripSeparator();
            this.btnInteractivity = new ToolStripButton();
            this.captionLayout = new TableLayoutPanel();
            this.ContentPanel = new Panel();
            this.captionPanel = new Panel();
            this.zoomMenu = new ToolStrip();
            this.zoomIn = new ToolStripButton();
            this.zoomOut = new ToolStripButton();
            this.captionLabel = new Label();
            this.flatToolsPanel = new Panel();
            this.flatButtonsPanel = new Panel();
            this.btnParametersFlat = new HoverButton();
            this.btnInteractivityFlat = new HoverButton();
            this.btnSearchFlat = new HoverButton();
            this.btnTocFlat = new HoverButton();
            this.btnThumbnailsFlat = new HoverButton();
            this.toolTip1 = new ToolTip(this.components);
            this.menuButtons.SuspendLayout();
            this.captionPanel.SuspendLayout();
            this.zoomMenu.SuspendLayout();
            this.flatToolsPanel.SuspendLayout();
            this.flatButtonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuButtons
            // 
            resources.ApplyResources(this.menuButtons, "menuButtons");
            this.menuButtons.GripStyle = ToolStripGripStyle.Hidden;
            this.menuButtons.Items.AddRange(new ToolStripItem[] {
            this.btnThumbnails,
            this.thumbTocSeparator,
            this.btnToc,
            this.tocSearhSeparator,
            this.btnSearch,
            this.searchParametersSeparator,
            this.btnParameters,
            this.parametersInteractivitySeparator,
            this.btnInteractivity});
            this.menuButtons.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.menuButtons.Name = "menuButtons";
            // 
            // btnThumbnails
            //
            resources.ApplyResources(this.btnThumbnails, "btnThumbnails");
            this.btnThumbnails.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnThumbnails.Image = Properties.Resources.ThumbnailsPanel;
            this.btnThumbnails.Name = "btnThumbnails";
            // 
            // thumbTocSeparator
            // 
            this.thumbTocSeparator.Name = "thumbTocSeparator";
            resources.ApplyResources(this.thumbTocSeparator, "thumbTocSeparator");
            // 
            // btnToc
            // 
            resources.ApplyResources(this.btnToc, "btnToc");
            this.btnToc.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnToc.Image = Properties.Resources.Bookmarpanel;
            this.btnToc.Name = "btnToc";
            // 
            // tocSearhSeparator
            //
            this.tocSearhSeparator.Name = "tocSearhSeparator";
            resources.ApplyResources(this.tocSearhSeparator, "tocSearhSeparator");
            //                 
            // btnSearch
            //
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnSearch.Image = Properties.Resources.FindResultsPanel;
            this.btnSearch.Name = "btnSearch";
            //
            // searchParametersSeparator
            //
            this.searchParametersSeparator.Name = "searchParametersSeparator";
            resources.ApplyResources(this.searchParametersSeparator, "searchParametersSeparator");
            //
            // btnParameters
            //
            resources.ApplyResources(this.btnParameters, "btnParameters");
            this.btnParameters.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnParameters.Image = Properties.Resources.ParameterPanel;
            this.btnParameters.Name = "btnParameters";
            //
            // parametersInteractivitySeparator
            //
            this.parametersInteractivitySeparator.Name = "parametersInteractivitySeparator";
            resources.ApplyResources(this.parametersInteractivitySeparator, "parametersInteractivitySeparator");
            //
            // btnInteractivity
            //
            resources.ApplyResources(this.btnInteractivity, "btnInteractivity");
            this.btnInteractivity.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnInteractivity.Image = Properties.Resources.InteractivityPanel;
            this.btnInteractivity.Name = "btnInteractivity";
            //
            // ContentPanel
            //
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            this.ContentPanel.Name = "ContentPanel";
            //
            // captionPanel
            //
            this.captionPanel.BackColor = SystemColors.ActiveCaption;
            this.captionPanel.Controls.Add(this.zoomMenu);
            this.captionPanel.Controls.Add(this.captionLabel);
            resources.ApplyResources(this.captionPanel, "captionPanel");
            this.captionPanel.Padding = new Padding(7, 0, 0, 0);
            this.captionPanel.Name = "captionPanel";
            //
            // zoomMenu
            //
            this.zoomMenu.BackColor = SystemColors.ActiveCaption;
            this.zoomMenu.CanOverflow = false;
            this.zoomMenu.Dock = DockStyle.Fill;
            this.zoomMenu.GripStyle = ToolStripGripStyle.Hidden;
            this.zoomMenu.Items.AddRange(new ToolStripItem[] {
            this.zoomOut,
            this.zoomIn});
            resources.ApplyResources(this.zoomMenu, "zoomMenu");
            this.zoomMenu.Name = "zoomMenu";
            //
            // zoomIn
            //
            this.zoomIn.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.zoomIn, "zoomIn");
            this.zoomMenu.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.zoomMenu.Margin = new Padding(0);
            this.zoomIn.Name = "zoomIn";
            //                 
            // zoomOut
            //
            this.zoomOut.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.zoomOut, "zoomOut");
            this.zoomOut.Name = "zoomOut";
            // 
            // captionLabel
            // 
            this.captionLabel.BackColor = SystemColors.ActiveCaption;
            resources.ApplyResources(this.captionLabel, "captionLabel");
            this.captionLabel.ForeColor = SystemColors.ActiveCaptionText;
            this.captionLabel.Name = "captionLabel";
            //
            // captionLayout
            //
            this.captionLayout.Dock = DockStyle.Fill;
            this.captionLayout.Padding = Padding.Empty;
            this.captionLayout.BackColor = SystemColors.ActiveCaption;
            this.captionLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.captionLayout.ColumnStyles.Add(new ColumnStyle());
            this.captionLayout.RowStyles.Add(new RowStyle());
            this.captionLabel.Dock = DockStyle.Fill;
            this.captionLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.captionLayout.Controls.Add(this.captionLabel, 0, 0);
            this.captionLayout.Controls.Add(this.zoomMenu, 1, 0);
            this.captionPanel.Controls.Clear();
            this.captionPanel.Controls.Add(this.captionLayout);

            //
            // flatToolsPanel
            //
            this.flatToolsPanel.BackColor = Color.FromArgb(241, 241, 241);
            this.flatToolsPanel.Controls.Add(this.flatButtonsPanel);
            resources.ApplyResources(this.flatToolsPanel, "flatToolsPanel");
            this.flatToolsPanel.Name = "flatToolsPanel";
            //
            // flatButtonsPanel
            //
            resources.ApplyResources(this.flatButtonsPanel, "flatButtonsPanel");
            this.flatButtonsPanel.Dock = DockStyle.Fill;
            this.flatButtonsPanel.Controls.Add(this.btnInteractivityFlat);
            this.flatButtonsPanel.Controls.Add(this.btnParametersFlat);
            this.flatButtonsPanel.Controls.Add(this.btnSearchFlat);
            this.flatButtonsPanel.Controls.Add(this.btnTocFlat);
            this.flatButtonsPanel.Controls.Add(this.btnThumbnailsFlat);
            this.flatButtonsPanel.Name = "flatButtonsPanel";
            //
            // btnParametersFlat
            //
            resources.ApplyResources(this.btnParametersFlat, "btnParametersFlat");
            this.btnParametersFlat.Active = false;
            this.btnParametersFlat.blockClick = true;
            this.btnParametersFlat.ActiveColor = Color.FromArgb(224, 224, 224);
            this.btnParametersFlat.ActiveFontColor = Color.Empty;
            this.btnParametersFlat.FlatAppearance.BorderSize = 0;
            this.btnParametersFlat.HoverColor = Color.Empty;
            this.btnParametersFlat.HoverFontColor = Color.Empty;
            this.btnParametersFlat.IsTextShown = false;
            this.btnParametersFlat.Name = "btnParametersFlat";
            this.btnParametersFlat.NonActiveColor = Color.Empty;
            this.btnParametersFlat.NonActiveFontColor = Color.Empty;
            this.toolTip1.SetToolTip(this.btnParametersFlat, resources.GetString("btnParametersFlat.ToolTip"));
            this.btnParametersFlat.UseVisualStyleBackColor = true;
            this.btnParametersFlat.Dock = DockStyle.Left;
            this.btnParametersFlat.Margin = new Padding(2, 0, 2, 0);
            this.btnParametersFlat.Click += FlatSidebarButtonClick;
            //
            // btnSearchFlat
            //
            resources.ApplyResources(this.btnSearchFlat, "btnSearchFlat");
            this.btnSearchFlat.Active = false;
            this.btnSearchFlat.blockClick = true;
            this.btnSearchFlat.ActiveColor = Color.FromArgb(224, 224, 224);
            this.btnSearchFlat.ActiveFontColor = Color.Empty;
            this.btnSearchFlat.FlatAppearance.BorderSize = 0;
            this.btnSearchFlat.HoverColor = Color.Empty;
            this.btnSearchFlat.HoverFontColor = Color.Empty;
            this.btnSearchFlat.IsTextShown = false;
            this.btnSearchFlat.Name = "btnSearchFlat";
            this.btnSearchFlat.NonActiveColor = Color.Empty;
            this.btnSearchFlat.NonActiveFontColor = Color.Empty;
            this.toolTip1.SetToolTip(this.btnSearchFlat, resources.GetString("btnSearchFlat.ToolTip"));
            this.btnSearchFlat.UseVisualStyleBackColor = true;
            this.btnSearchFlat.Dock = DockStyle.Left;
            this.btnSearchFlat.Margin = new Padding(2, 0, 2, 0);
            this.btnSearchFlat.Click += FlatSidebarButtonClick;
            //
            // btnTocFlat
            //
            resources.ApplyResources(this.btnTocFlat, "btnTocFlat");
            this.btnTocFlat.Active = false;
            this.btnTocFlat.blockClick = true;
            this.btnTocFlat.ActiveColor = Color.FromArgb(224, 224, 224);
            this.btnTocFlat.ActiveFontColor = Color.Empty;
            this.btnTocFlat.FlatAppearance.BorderSize = 0;
            this.btnTocFlat.HoverColor = Color.Empty;
            this.btnTocFlat.HoverFontColor = Color.Empty;
            this.btnTocFlat.IsTextShown = false;
            this.btnTocFlat.Name = "btnTocFlat";
            this.btnTocFlat.NonActiveColor = Color.Empty;
            this.btnTocFlat.NonActiveFontColor = Color.Empty;
            this.toolTip1.SetToolTip(this.btnTocFlat, resources.GetString("btnTocFlat.ToolTip"));
            this.btnTocFlat.UseVisualStyleBackColor = true;
            this.btnTocFlat.Dock = DockStyle.Left;
            this.btnTocFlat.Margin = new Padding(2, 0, 2, 0);
            this.btnTocFlat.Click += FlatSidebarButtonClick;
            //
            // btnThumbnailsFlat
            //
            resources.ApplyResources(this.btnThumbnailsFlat, "btnThumbnailsFlat");
            this.btnThumbnailsFlat.Active = false;
            this.btnThumbnailsFlat.blockClick = true;
            this.btnThumbnailsFlat.ActiveColor = Color.FromArgb(224, 224, 224);
            this.btnThumbnailsFlat.ActiveFontColor = Color.Empty;
            this.btnThumbnailsFlat.FlatAppearance.BorderSize = 0;
            this.btnThumbnailsFlat.HoverColor = Color.Empty;
            this.btnThumbnailsFlat.HoverFontColor = Color.Empty;
            this.btnThumbnailsFlat.IsTextShown = false;
            this.btnThumbnailsFlat.Name = "btnThumbnailsFlat";
            this.btnThumbnailsFlat.NonActiveColor = Color.Empty;
            this.btnThumbnailsFlat.NonActiveFontColor = Color.Empty;
            this.toolTip1.SetToolTip(this.btnThumbnailsFlat, resources.GetString("btnThumbnailsFlat.ToolTip"));
            this.btnThumbnailsFlat.UseVisualStyleBackColor = true;
            this.btnThumbnailsFlat.Dock = DockStyle.Left;
            this.btnThumbnailsFlat.Margin = new Padding(2, 0, 2, 0);
            this.btnThumbnailsFlat.Click += FlatSidebarButtonClick;
            //
            // btnInteractivityFlat
            //
            resources.ApplyResources(this.btnInteractivityFlat, "btnInteractivityFlat");
            this.btnInteractivityFlat.Active = false;
            this.btnInteractivityFlat.blockClick = true;
            this.btnInteractivityFlat.ActiveColor = Color.FromArgb(224, 224, 224);
            this.btnInteractivityFlat.ActiveFontColor = Color.Empty;
            this.btnInteractivityFlat.FlatAppearance.BorderSize = 0;
            this.btnInteractivityFlat.HoverColor = Color.Empty;
            this.btnInteractivityFlat.HoverFontColor = Color.Empty;
            this.btnInteractivityFlat.IsTextShown = false;
            this.btnInteractivityFlat.Name = "btnInteractivityFlat";
            this.btnInteractivityFlat.Size = new Size(30, 30);
            this.btnInteractivityFlat.NonActiveColor = Color.Empty;
            this.btnInteractivityFlat.NonActiveFontColor = Color.Empty;
            this.btnInteractivityFlat.UseVisualStyleBackColor = true;
            this.toolTip1.SetToolTip(this.btnInteractivityFlat, resources.GetString("btnInteractivityFlat.ToolTip"));
            this.btnInteractivityFlat.Dock = DockStyle.Left;
            this.btnInteractivityFlat.Margin = new Padding(2, 0, 2, 0);
            this.btnInteractivityFlat.Click += FlatSidebarButtonClick;
            //
            // SidebarView
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ContentPanel);
            this.Controls.Add(this.menuButtons);
            this.Controls.Add(this.flatToolsPanel);
            this.Controls.Add(this.captionPanel);
            this.Name = "SidebarView";
            this.menuButtons.ResumeLayout(false);
            this.menuButtons.PerformLayout();
            this.captionPanel.ResumeLayout(false);
            this.captionPanel.PerformLayout();
            this.zoomMenu.ResumeLayout(false);
            this.zoomMenu.PerformLayout();
            this.flatToolsPanel.ResumeLayout(false);
            this.flatButtonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
