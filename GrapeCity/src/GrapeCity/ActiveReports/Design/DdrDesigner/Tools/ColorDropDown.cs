/*
 * A color picker drop-down with up to three pages: custom color swatches, a web color list, and
 * theme colors when a theme is attached. The static DropDown method builds the control and passes
 * it to IWindowsFormsEditorService.DropDownControl. Once the drop-down closes, it reads
 * _userChoice and copies the picked color or theme expression back through its ref parameters.
 * Toolbar commands decide which page is visible and refill its list. List and swatch events set
 * _selectedColor, _expression and _userChoice, then either close the drop-down or raise
 * SelectedColorChanged. The counter _suppressColorChangedEvent holds that event back during page
 * switches and arrow-key navigation.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using System.CodeDom.Compiler;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// The panel is 200 by 270 pixels. OnPaint draws a title bar across the top, the toolbar is
    /// docked at the bottom, and exactly one page control is visible in between.
    /// </summary>
    internal class ColorDropDown : Panel
    {
        #region Fields
        /// <summary>
        /// This field is static, so every instance shares it, and each constructor call overwrites
        /// it. The overload without an editor service stores null here.
        /// </summary>
        private static IThemeManager _themeManager;

        /// <summary>
        /// The title bar is painted in OnPaint, and the page controls are placed below it at this
        /// offset.
        /// </summary>
        private const int _titleBarHeight = 20;
        private const int _toolbarHeight = 24;
        /// <summary>
        /// Height of the strip that OnPaint draws 30 pixels above the bottom. With the 24-pixel
        /// toolbar, it fills the 6 pixels just above the toolbar.
        /// </summary>
        private const int _subBarHeight = 6;

        private readonly bool _supportsExpressions;
        private readonly bool _supportsDataVisualizer;
        private ToolbarEx _toolbar;
        private ToolbarButton _webColorButton;
        private ToolbarButton _customColorButton;
        private ToolbarButton _themeColorButton;
        private readonly bool _supportsTransparent;
        private Color _selectedColor;
        private string _expression;
        private Choice _userChoice;
        private readonly IServiceProvider _serviceProvider;
        private readonly Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering _controlRendering;
        private ColorPage _colorPage;

        private readonly IWindowsFormsEditorService _winFormsEditService;
        private readonly ITheme _theme;
        private readonly bool _supportsTheme;
        private ColorListBox _colorListBox;
        private CustomColorsPanel _customColorsPanel;
        private ColorListBox _themeColorsListBox;

        /// <summary>
        /// The order matches ColorPage (Custom = 0, Web = 1, Theme = 2), so OnPaint can index this
        /// array with (int)_colorPage.
        /// </summary>
        private readonly string[] _headings = { CommonResources.ColorDialogTabCustom, CommonResources.ColorDialogTabWeb, CommonResources.ColorDialogTabTheme };

        #endregion

        #region Constructors
        /// <summary>
        /// Every field is assigned before InitializeComponent runs, because that method reads the
        /// theme manager, _supportsTheme, _selectedColor and _supportsTransparent to build the
        /// pages.
        /// </summary>
        public ColorDropDown(IWindowsFormsEditorService winFormsEditService, ITheme theme, Color selectedColor, IServiceProvider serviceProvider,
                             bool supportsTransparent, bool supportsExpressions, bool supportDataVisualizers, IThemeManager themeManager = null)
        {
            _themeManager = themeManager;
            _winFormsEditService = winFormsEditService;
            _supportsTransparent = supportsTransparent;
            _theme = theme;
            // Theme support needs a non-null theme with ThemeAttached. When it is off, no theme
            // list box or theme button is created, and _themeColorsListBox stays null.
            if (theme != null && theme.ThemeAttached)
                _supportsTheme = true;
            _selectedColor = selectedColor;
            _serviceProvider = serviceProvider;
            _controlRendering = new Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering(_serviceProvider, _themeManager);
            _colorPage = ColorPage.Web;
            _supportsExpressions = supportsExpressions;
            _supportsDataVisualizer = supportDataVisualizers;
            InitializeComponent();
            // Both list boxes are registered with the theme manager and unregistered when they are
            // disposed. The null-conditional calls make this a no-op when there is no manager.
            _themeManager?.AddControl(_colorListBox);
            _colorListBox.Disposed += (s, e) => _themeManager?.RemoveControl(_colorListBox);
            if (_themeColorsListBox != null)
            {
                _themeManager?.AddControl(_themeColorsListBox);
                _themeColorsListBox.Disposed += (s, e) => _themeManager?.RemoveControl(_themeColorsListBox);
            }
            // An empty color clears the web list selection, so no palette entry appears chosen.
            if (selectedColor.IsEmpty)
            {
                _colorListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Without an editor service, nothing closes a drop-down, so each pick is reported through
        /// SelectedColorChanged. This overload also passes no theme manager.
        /// </summary>
        public ColorDropDown(ITheme theme, Color selectedColor, IServiceProvider serviceProvider, bool supportsTransparent, bool supportsExpressions, bool supportDataVisualizers)
            : this(null, theme, selectedColor, serviceProvider, supportsTransparent, supportsExpressions, supportDataVisualizers)
        {
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the toolbar and pages. The web page starts visible and selected, matching
        /// _colorPage = Web. The custom panel receives _selectedColor before its
        /// SelectedColorChanged handler is attached, so that first assignment never reaches
        /// OnCustomColorChanged.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Height = 270;
            Width = 200;

            _toolbar = new ToolbarEx(_serviceProvider, _themeManager);
            _webColorButton = new ToolbarButton(_serviceProvider);
            _customColorButton = new ToolbarButton(_serviceProvider);
            _themeColorButton = new ToolbarButton(_serviceProvider);
            _colorListBox = new ColorListBox(_serviceProvider, _themeManager);
            _customColorsPanel = new CustomColorsPanel(_controlRendering, _supportsTransparent);
            if (_supportsTheme)
                _themeColorsListBox = new ColorListBox(_serviceProvider, _themeManager);

            this._webColorButton.Image = global::GrapeCity.ActiveReports.Design.Win.Internal.ImageHelper2.MakeTransparentCopy(CommonResources.Web_Colors);
            this._webColorButton.Text = _headings[1];
            this._webColorButton.Selected = true;
            this._themeColorButton.Image = global::GrapeCity.ActiveReports.Design.Win.Internal.ImageHelper2.MakeTransparentCopy(CommonResources.Theme_Colors);
            this._themeColorButton.Text = _headings[2];
            this._customColorButton.Image = global::GrapeCity.ActiveReports.Design.Win.Internal.ImageHelper2.MakeTransparentCopy(CommonResources.Custom_Colors);
            this._customColorButton.Text = _headings[0];
            this._toolbar.Items.Add(_customColorButton);
            this._toolbar.Items.Add(_webColorButton);
            if (_supportsTheme)
                this._toolbar.Items.Add(_themeColorButton);
            this._toolbar.Dock = DockStyle.Bottom;
            this._toolbar.Height = ColorDropDown._toolbarHeight;
            this._toolbar.ItemCommand += new ToolbarEx.ItemCommandHandler(this.OnToolbarItemCommand);
            this._toolbar.TabIndex = 2;

            _colorListBox.Location = new Point(0, _titleBarHeight);
            _colorListBox.Size = new Size(ClientSize.Width, ClientSize.Height - 50);
            _colorListBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            ResetColorListBoxPallete(ColorListBox.ColorPalette.WebColors);
            _colorListBox.SelectedIndexChanged += new EventHandler(OnColorListIndexChanged);
            _colorListBox.Click += new EventHandler(OnColorListBoxClick);
            _colorListBox.KeyPress += new KeyPressEventHandler(OnColorListBoxKeyPress);
            _colorListBox.KeyDown += new KeyEventHandler(OnColorListBoxKeyDown);
            _colorListBox.KeyUp += new KeyEventHandler(OnColorListBoxKeyUp);
            _colorListBox.TabStop = true;
            _colorListBox.TabIndex = 0;
            _colorListBox.Dock = DockStyle.Fill;

            _customColorsPanel.Location = new Point(0, _titleBarHeight);
            _customColorsPanel.Size = new Size(ClientSize.Width, ClientSize.Height - 50);
            _customColorsPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            _customColorsPanel.SelectedColor = _selectedColor;
            _customColorsPanel.Visible = false;
            _customColorsPanel.SelectedColorChanged += new EventHandler(OnCustomColorChanged);
            _customColorsPanel.TabStop = true;
            _customColorsPanel.TabIndex = 1;

            if (_supportsTheme)
            {
                _themeColorsListBox.Location = new Point(0, _titleBarHeight);
                _themeColorsListBox.Size = new Size(ClientSize.Width, ClientSize.Height - 50);
                _themeColorsListBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                ResetThemeColorListBox(_theme.GetColors());
                _themeColorsListBox.SelectedIndexChanged += new EventHandler(OnColorListIndexChanged);
                _themeColorsListBox.Click += new EventHandler(OnColorListBoxClick);
                _themeColorsListBox.KeyPress += new KeyPressEventHandler(OnColorListBoxKeyPress);
                _themeColorsListBox.KeyDown += new KeyEventHandler(OnColorListBoxKeyDown);
                _themeColorsListBox.KeyUp += new KeyEventHandler(OnColorListBoxKeyUp);
                _themeColorsListBox.Visible = false;
                _themeColorsListBox.TabStop = true;
                _themeColorsListBox.TabIndex = 2;
            }

            Controls.Add(_colorListBox);
            Controls.Add(_toolbar);
            Controls.Add(_customColorsPanel);
            if (_supportsTheme)
                Controls.Add(_themeColorsListBox);

            ResumeLayout(false);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles SelectedIndexChanged for both list boxes. Color items are web palette entries
        /// and string[] items are theme entries; any other item is one of the leading action
        /// entries. Those are added in a fixed order, so data visualizer sits at index 1 when
        /// expressions are supported and at 0 otherwise. With both supported, index 0 gives
        /// Expression and index 1 gives DataVisualizer.
        /// </summary>
        private void OnColorListIndexChanged(object sender, EventArgs e)
        {
            if (!(sender is ColorListBox box))
                return;
            if (box.SelectedIndex == -1)
            {
                _userChoice = Choice.None;
            }
            else
            {
                object item = box.Items[box.SelectedIndex];
                if (item is Color || item is string[])
                    SetColorListSelectedItem(box);
                else
                    _userChoice = (_supportsDataVisualizer && box.SelectedIndex == (_supportsExpressions ? 1 : 0)) ? Choice.DataVisualizer : Choice.Expression;
            }

            // This call is dropped while the suppression counter is positive, but the fields above
            // have already been updated.
            OnSelectedColorChanged();
        }

        /// <summary>
        /// A string[] item carries an HTML color string in its first element, which
        /// ColorTranslator.FromHtml turns into a Color.
        /// </summary>
        private void SetColorListSelectedItem(ColorListBox list)
        {
            object item = list.Items[list.SelectedIndex];
            if (item is Color)
                SetColor((Color)item);
            else if (item is string[])
                SetThemeColor(ColorTranslator.FromHtml(((string[])item)[0]), list.SelectedIndex);
        }

        /// <summary>
        /// The list index is cast straight to Colors.BaseColor, and that enum member's name goes
        /// into the expression. So the theme list must hold its colors in enum order, with nothing
        /// before them.
        /// </summary>
        private void SetThemeColor(Color color, int themeColorIndex)
        {
            _selectedColor = color;
            _expression = $"=Theme.Colors!{(Colors.BaseColor)themeColorIndex}";
            _userChoice = Choice.Theme;
        }

        /// <summary>
        /// _expression is not cleared here. DropDown only reads it for Choice.Theme, so an old
        /// value has no effect.
        /// </summary>
        private void SetColor(Color color)
        {
            _selectedColor = color;
            _userChoice = Choice.Color;
        }

        // user clicked on the list
        private void OnColorListBoxClick(object sender, EventArgs e)
        {
            // A click commits whatever item the click has just selected.
            if (sender is ColorListBox)
                OnColorListBoxColorChanged(sender);
        }

        /// <summary>
        /// Enter commits the current selection, just like a click.
        /// </summary>
        private void OnColorListBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                if (sender is ColorListBox)
                    OnColorListBoxColorChanged(sender);
            }
        }

        /// <summary>
        /// A held key repeats KeyDown before its one KeyUp, so only the first KeyDown counts and the
        /// counter goes back to zero once the key is released. A nonzero count blocks
        /// OnSelectedColorChanged.
        /// </summary>
        private void OnColorListBoxKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && !_arrowKeyHeld)
            {
                _arrowKeyHeld = true;
                _suppressColorChangedEvent++;
            }
        }

        /// <summary>
        /// Releasing the key only lowers the counter. It does not raise SelectedColorChanged for
        /// the item reached with the arrows; that waits for the next click or Enter.
        /// </summary>
        private void OnColorListBoxKeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && _arrowKeyHeld)
            {
                _arrowKeyHeld = false;
                _suppressColorChangedEvent--;
            }
        }

        // user hit enter or clicked on the list
        private void OnColorListBoxColorChanged(object sender)
        {
            ColorListBox list = (ColorListBox)sender;
            // A click where no item is selected commits nothing.
            if (list.SelectedIndex < 0)
                return;

            // With an editor service, _userChoice was already set by SelectedIndexChanged, so
            // closing the drop-down is enough for DropDown to read the result.
            if (_winFormsEditService != null)
            {
                // let the property grid select the color and hit OK
                _winFormsEditService.CloseDropDown();
            }
            else
            {
                // we are on our own now, extract the color and hit OK
                if (list.SelectedIndex == -1)
                {
                    _userChoice = Choice.None;
                }
                else
                {
                    // Mirrors OnColorListIndexChanged, including the rule that picks
                    // DataVisualizer by index, so that a click re-applies the choice before the
                    // event is raised.
                    object item = list.Items[list.SelectedIndex];
                    if (item is Color || item is string[])
                        SetColorListSelectedItem(list);
                    else
                        _userChoice = (_supportsDataVisualizer && list.SelectedIndex == (_supportsExpressions ? 1 : 0)) ? Choice.DataVisualizer : Choice.Expression;
                }

                OnSelectedColorChanged();
            }
        }

        //user clicked on a custom color
        private void OnCustomColorChanged(object sender, EventArgs e)
        {
            // Fires on every assignment to the panel's SelectedColor, including clicking the
            // swatch that is already selected.
            if (!(sender is CustomColorsPanel panel))
                return;
            _selectedColor = panel.SelectedColor;
            _userChoice = Choice.Color;
            if (_winFormsEditService != null)
            {
                // let the property grid select the color and hit OK
                _winFormsEditService.CloseDropDown();
            }
            else
            {
                // Without an editor service, SelectedColorChanged is the only way the caller
                // learns of the pick.
                OnSelectedColorChanged();
            }
        }

        #endregion

        #region Event Handlers

        public event EventHandler SelectedColorChanged;

        /// <summary>
        /// Public so callers can raise the event too. It still respects the suppression counter.
        /// </summary>
        public void OnSelectedColorChanged()
        {
            if (_suppressColorChangedEvent > 0)
                return;
            SelectedColorChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Holds the last color picked. It is set on Choice.Theme as well as Choice.Color.
        /// </summary>
        public Color SelectedColor
        {
            get { return _selectedColor; }
        }


        public Choice UserChoice
        {
            get { return _userChoice; }
        }

        /// <summary>
        /// Set only by SetThemeColor, as "=Theme.Colors!" followed by the BaseColor name.
        /// </summary>
        internal string Expression
        {
            get { return _expression; }
        }
        #endregion

        #region Private Implementation
        /// <summary>
        /// Switching pages refills the lists, which can change the selected index. Raising the
        /// counter keeps those index changes from firing SelectedColorChanged. The finally block
        /// always lowers it again, even if a refill throws.
        /// </summary>
        private void OnToolbarItemCommand(ToolbarEx source, ToolbarEx.ItemCommandArgs e)
        {
            _colorListBox.SuspendLayout();
            _suppressColorChangedEvent++;
            try
            {
                // Exactly one page is visible. Clicking the theme button, for example, hides the
                // web list and custom panel and shows the theme list.
                _colorListBox.Visible = (e.Item == _webColorButton);
                _customColorsPanel.Visible = (e.Item == _customColorButton);
                if (_themeColorsListBox != null)
                    _themeColorsListBox.Visible = (e.Item == _themeColorButton);
                _customColorButton.Selected = (e.Item == _customColorButton);
                _webColorButton.Selected = (e.Item == _webColorButton);
                if (_themeColorButton != null)
                    _themeColorButton.Selected = (e.Item == _themeColorButton);
                if (e.Item == _customColorButton)
                {
                    _colorPage = ColorPage.Custom;
                    _customColorsPanel.Select();
                }
                else if (e.Item == _webColorButton)
                {
                    // The web list is rebuilt every time it is shown, so its selection follows the
                    // current _selectedColor.
                    ResetColorListBoxPallete(ColorListBox.ColorPalette.WebColors);
                    _colorPage = ColorPage.Web;
                    _colorListBox.Select();
                }
                else if (e.Item == _themeColorButton)
                {
                    // Only reached when the theme button exists, so _theme and _themeColorsListBox
                    // are non-null here.
                    ResetThemeColorListBox(_theme.GetColors());
                    _colorPage = ColorPage.Theme;
                    _themeColorsListBox.Select();
                }
            }
            finally
            {
                Invalidate();
                _colorListBox.ResumeLayout(false);
                _suppressColorChangedEvent--;
            }
        }
        /// <summary>
        /// The expression entry always comes before the data visualizer entry. The index checks in
        /// the selection handlers depend on this order.
        /// </summary>
        private void ResetColorListBoxPallete(ColorListBox.ColorPalette colorPalette)
        {
            _colorListBox.Items.Clear();
            if (_supportsExpressions)
                _colorListBox.Items.Add(CommonResources.ValueExpression);
            if (_supportsDataVisualizer)
                _colorListBox.Items.Add(CommonResources.DataVisualizerEditorAction);
            _colorListBox.AddPaletteItems(colorPalette, _selectedColor, _supportsTransparent, _supportsDataVisualizer, _supportsExpressions);
        }

        private void ResetThemeColorListBox(string[][] themeColors)
        {
            _themeColorsListBox.Items.Clear();
            _themeColorsListBox.AddThemeColors(themeColors, _selectedColor);
        }
        /// <summary>
        /// A count rather than a flag, because a page switch and a held arrow key can each raise it
        /// at the same time.
        /// </summary>
        private int _suppressColorChangedEvent;
        private bool _arrowKeyHeld;

        #endregion

        #region Public Implementation

        /// <summary>
        /// Returns None at once without an editor service. For Color, selectedColor is overwritten;
        /// for Theme, expression is overwritten. For Expression and DataVisualizer, neither ref
        /// value changes, and the caller acts on the returned choice.
        /// </summary>
        public static Choice DropDown(IWindowsFormsEditorService winFormsEditService, ITheme theme, ref Color selectedColor,
                                      bool supportsTransparent, ref string expression, IServiceProvider serviceProvider,
                                      bool supportsExpressions, bool supportDataVisualizers)
        {
            if (winFormsEditService == null)
                return Choice.None;

            // A theme manager is passed only when the editor service is the system property grid
            // view. It comes from IPackageService, and is null if that service is not available.
            IThemeManager themeManager = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerServiceHelper.IsSystemPropertyGridView(winFormsEditService) ? (serviceProvider.GetService(typeof(ArDesigner.IPackageService)) as ArDesigner.IPackageService)?.ThemeManager : null;
            // drop down color selector control
            ColorDropDown colorControl =
                new ColorDropDown(winFormsEditService, theme, selectedColor, serviceProvider,
                                  supportsTransparent, supportsExpressions, supportDataVisualizers, themeManager);

            // Shows the control as a drop-down and returns once it is closed, either by
            // CloseDropDown or by the user dismissing it.
            winFormsEditService.DropDownControl(colorControl);
            switch (colorControl._userChoice)
            {
                case Choice.None:
                    break;
                case Choice.Color:
                    selectedColor = colorControl._selectedColor;
                    break;
                case Choice.Expression:
                    break;
                case Choice.Theme:
                    expression = colorControl._expression;
                    break;
                default:
                    break;
            }
            // The choice is read before Dispose, so the control's state is no longer needed
            // afterwards.
            Choice userChoice = colorControl._userChoice;
            colorControl.Dispose();
            return userChoice;
        }

        #endregion

        #region enums
        /// <summary>
        /// The kind of result the user chose. None means the drop-down closed without a pick, or
        /// the selection was cleared.
        /// </summary>
        internal enum Choice
        {
            None,
            Color,
            Expression,
            Theme,
            DataVisualizer
        }
        #endregion

        #region Custom Colors Panel
        /// <summary>
        /// The page currently shown. Its value indexes _headings for the title bar text.
        /// </summary>
        private enum ColorPage
        {
            Custom,
            Web,
            Theme,
        }

        /// <summary>
        /// Lays out a grid of selectable swatches, one per entry of controlRendering.CustomColors,
        /// and raises SelectedColorChanged when a swatch is clicked or Enter is pressed on it.
        /// </summary>
        private sealed class CustomColorsPanel : Panel
        {
            private const int ColorBox_StartX = 6;
            private const int ColorBox_StartY = 7;
            private const int ColorBox_Width = 20;
            private const int ColorBox_Height = 20;
            private const int ColorBox_GapY = 2;
            private readonly bool _supportsTransparent;
            private ColorBox[] _colorBoxes;
            private Color[] _customColors;
            private Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering _controlRendering;

            private CustomColorsPanel()
            { }

            public CustomColorsPanel(Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering controlRendering, bool transparent)
            {
                _supportsTransparent = transparent;
                _controlRendering = controlRendering;
                _customColors = controlRendering.CustomColors;
                BuildCustomColorsGrid(transparent);
            }

            /// <summary>
            /// Places the swatches left to right and wraps once nextX passes Width - 25. At width
            /// 200, swatches sit at x = 6, 26, ... 166. After the ninth, nextX reaches 186, which
            /// is past 175, so each row holds 9 swatches and rows start 22 pixels apart.
            /// </summary>
            private void BuildCustomColorsGrid(bool transparent)
            {
                int x = ColorBox_StartX;
                int y = ColorBox_StartY;

                int nextX = x;
                int nextY = y;

                Controls.Clear();

                // When transparent colors are not supported, the last entry of the custom color
                // array is left out.
                int customColorsLength = transparent ? _customColors.Length : _customColors.Length - 1;
                // create new ones
                _colorBoxes = new ColorBox[customColorsLength];
                for (int i = 0; i < customColorsLength; ++i)
                {
                    _colorBoxes[i] = new ColorBox(_customColors[i], _controlRendering);
                    _colorBoxes[i].Left = nextX;
                    _colorBoxes[i].Top = nextY;
                    _colorBoxes[i].Height = ColorBox_Height;
                    _colorBoxes[i].Width = ColorBox_Width;
                    _colorBoxes[i].Click += new EventHandler(OnCustomColorsPanelClick);
                    _colorBoxes[i].KeyPress += new KeyPressEventHandler(OnCustomColorsPanelKeyPress);
                    _colorBoxes[i].TabStop = true;
                    _colorBoxes[i].TabIndex = i;
                    Controls.Add(_colorBoxes[i]);

                    nextX += ColorBox_Width;
                    if (nextX > (Width - 25))
                    {
                        // move to next line
                        nextX = x;
                        nextY += ColorBox_Height + ColorBox_GapY;
                    }
                }
            }

            /// <summary>
            /// The grid is rebuilt on every resize, so the wrapping follows the new width. The
            /// constructor builds it once before the size is set.
            /// </summary>
            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);
                BuildCustomColorsGrid(_supportsTransparent);
            }

            public event EventHandler SelectedColorChanged;

            public void OnSelectedColorChanged()
            {
                SelectedColorChanged?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// The setter raises SelectedColorChanged on every assignment, even when the value does
            /// not change.
            /// </summary>
            public Color SelectedColor
            {
                get
                {
                    return _selectedColor;
                }
                set
                {
                    _selectedColor = value;
                    OnSelectedColorChanged();
                }
            }

            private void OnCustomColorsPanelClick(object sender, EventArgs e)
            {
                if (!(sender is ColorBox box))
                    return;
                SelectedColor = box.BackColor;
            }

            /// <summary>
            /// Only Enter selects; any other key is ignored.
            /// </summary>
            private void OnCustomColorsPanelKeyPress(object sender, KeyPressEventArgs e)
            {
                if (e.KeyChar != '\r')
                    return;
                if (!(sender is ColorBox box))
                    return;
                SelectedColor = box.BackColor;
            }

            private Color _selectedColor;

            /// <summary>
            /// A panel made selectable, so each swatch can take focus and be reached with Tab.
            /// </summary>
            private sealed class ColorBox : Panel
            {
                private readonly Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering _controlRendering;

                public ColorBox(Color color, Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering controlRendering)
                {
                    SetStyle(ControlStyles.Selectable, true);

                    BackColor = color;
                    _controlRendering = controlRendering;
                }

                /// <summary>
                /// Hover is worked out from the cursor position at paint time. The mouse enter and
                /// leave handlers invalidate, so the highlight follows the pointer. The color is
                /// then drawn inset: a 20 by 20 swatch gets a 15 by 15 fill at (2, 2), with a dark
                /// border.
                /// </summary>
                protected override void OnPaint(PaintEventArgs e)
                {
                    Rectangle clientRectangle = ClientRectangle;
                    if (clientRectangle.Contains(PointToClient(Cursor.Position)))
                    {
                        e.Graphics.FillRectangle(_controlRendering.Brushes.Focused, clientRectangle);
                        e.Graphics.DrawRectangle(_controlRendering.Pens.SelectedText, clientRectangle.X, clientRectangle.Y, clientRectangle.Width - 1, clientRectangle.Height - 1);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(_controlRendering.Brushes.ControlBackground, clientRectangle);
                    }
                    if (Focused)
                    {
                        ControlPaint.DrawFocusRectangle(e.Graphics, clientRectangle);
                    }

                    clientRectangle.X += 2;
                    clientRectangle.Y += 2;
                    clientRectangle.Width -= 5;
                    clientRectangle.Height -= 5;
                    e.Graphics.FillRectangle(new SolidBrush(BackColor), clientRectangle);
                    e.Graphics.DrawRectangle(_controlRendering.Pens.ControlDark, clientRectangle);
                }

                protected override void OnMouseEnter(EventArgs e)
                {
                    base.OnMouseEnter(e);
                    Invalidate();
                }

                protected override void OnMouseLeave(EventArgs e)
                {
                    base.OnMouseLeave(e);
                    Invalidate();
                }

                protected override void OnGotFocus(EventArgs e)
                {
                    base.OnGotFocus(e);
                    Invalidate();
                }

                protected override void OnLostFocus(EventArgs e)
                {
                    base.OnLostFocus(e);
                    Invalidate();
                }

                /// <summary>
                /// Returning true marks Enter as handled, so it is not processed further after the
                /// synthetic KeyPress.
                /// </summary>
                protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
                {
                    // if this isn't here, hitting enter will not raise the OnKeyPress event
                    if (keyData == Keys.Return)
                    {
                        OnKeyPress(new KeyPressEventArgs('\r'));
                        return true;
                    }
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fills the 20-pixel title bar with a vertical gradient and draws the current page's
        /// heading on one line, with an ellipsis if it is too long. It honors right-to-left layout.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Rectangle titleBar = new Rectangle(0, 0, ClientSize.Width, _titleBarHeight);
            using (LinearGradientBrush gb = new LinearGradientBrush(titleBar, _controlRendering.Colors.TitleBarBackgroundStart, _controlRendering.Colors.TitleBarBackgroundEnd, 90.0f))
            {
                pe.Graphics.FillRectangle(gb, titleBar);
            }
            using (StringFormat sf = new StringFormat())
            {
                sf.LineAlignment = StringAlignment.Center;
                if (RightToLeft == RightToLeft.Yes)
                    sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                sf.FormatFlags |= StringFormatFlags.NoWrap;
                sf.Trimming = StringTrimming.EllipsisCharacter;
                sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
                _controlRendering.DrawString(pe.Graphics, _headings[(int)_colorPage], _controlRendering.Fonts.TitleBar, _controlRendering.Brushes.ActiveCaptionText, titleBar, sf);
            }
            // At the default height of 270, this strip runs from y = 240 to 246, just above the
            // toolbar.
            var subBar = new Rectangle(0, ClientSize.Height - 30, ClientSize.Width, ColorDropDown._subBarHeight);
            using (LinearGradientBrush gb = new LinearGradientBrush(titleBar, _controlRendering.Colors.TitleBarBackgroundStart, _controlRendering.Colors.TitleBarBackgroundEnd, 90.0f))
            {
                pe.Graphics.FillRectangle(gb, subBar);
            }
        }
    }
}
