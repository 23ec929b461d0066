/*
 * A colour picker panel with three pages: a grid of custom swatches, a web palette list and a
 * theme colour list, switched from a toolbar. Selection handlers write the shared _selectedColor,
 * _userChoice and _expression fields. A click or Enter then commits the choice. When hosted by an
 * editor service it closes the drop-down, and the static DropDown reads those fields back; when
 * standalone it raises SelectedColorChanged. The _suppressColorChangedEvent counter silences that
 * event while arrow keys are held and while pages are switched.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Viewer.Win.Theming;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal partial class ColorDropDown : Panel
    {
        /// <summary>
        /// Null when built through the standalone constructor. Its presence decides whether a
        /// commit closes the drop-down or raises SelectedColorChanged.
        /// </summary>
        private readonly IWindowsFormsEditorService _winFormsEditService;
        /// <summary>
        /// Stops auto-repeated KeyDown events from incrementing the suppression counter more than
        /// once per press, so the single decrement in KeyUp balances it.
        /// </summary>
        private bool _arrowKeyHeld;

        public ColorDropDown(
                IWindowsFormsEditorService s,
                ITheme theme,
                Color color,
                IServiceProvider serviceProvider,
                bool supportsTransparent,
                bool supportsExpressions,
                bool supportsDataVisualizer,
                IThemeManager themeManager = null)
        {
            _headings = new[]
            {
                CommonResources.ColorDialogTabCustom,
                CommonResources.ColorDialogTabWeb,
                CommonResources.ColorDialogTabTheme,
            };
            // The theme manager may be null. Every later use goes through ?. so the lists are then
            // simply not registered for theming.
            _themeManager = themeManager;
            _winFormsEditService = s;
            _supportsTransparent = supportsTransparent;
            _theme = theme;
            // The theme page is offered only when a theme object exists and reports a theme
            // attached.
            if (theme != null && theme.ThemeAttached)
                _supportsTheme = true;
            _selectedColor = color;
            _serviceProvider = serviceProvider;
            _controlRendering = new ControlRendering(_serviceProvider, _themeManager);
            // The web page is the initial page. OnPaint uses _colorPage to pick the title, so it
            // must be set before the first paint.
            _colorPage = ColorPage.Web;
            _supportsExpressions = supportsExpressions;
            _supportsDataVisualizer = supportsDataVisualizer;
            InitializeComponent();
            _themeManager?.AddControl(_colorListBox);
            // Each list is unregistered from the theme manager when it is disposed, so the manager
            // does not keep references to dead controls.
            _colorListBox.Disposed += (_, __) => _themeManager?.RemoveControl(_colorListBox);
            if (_themeColorsListBox != null)
            {
                _themeManager?.AddControl(_themeColorsListBox);
                _themeColorsListBox.Disposed += (_, __) => _themeManager?.RemoveControl(_themeColorsListBox);
            }
            // An empty colour clears the list selection, so no palette entry appears preselected.
            if (color.IsEmpty)
                _colorListBox.SelectedIndex = -1;
        }

        public ColorDropDown(
            ITheme theme,
            Color color,
            IServiceProvider serviceProvider,
            bool supportsTransparent,
            bool supportsExpressions,
            bool supportsDataVisualizer)
            : this(null, theme, color, serviceProvider, supportsTransparent, supportsExpressions, supportsDataVisualizer)
        {
        }

        /// <summary>
        /// Runs on every selection move and only records the pending choice. Committing happens in
        /// OnColorListBoxColorChanged. The event raised at the end is swallowed while the
        /// suppression counter is above zero.
        /// </summary>
        private void OnColorListIndexChanged(object sender, EventArgs e)
        {
            if (!(sender is ColorListBox))
                return;

            var colorListBox = (ColorListBox)sender;

            if (colorListBox.SelectedIndex == -1)
            {
                _userChoice = Choice.None;
            }
            else
            {
                var item = colorListBox.Items[colorListBox.SelectedIndex];
                if (item is Color || item is string[])
                {
                    SetColorListSelectedItem(colorListBox);
                }
                else
                {
                    // When expressions are supported, row 0 is the value-expression entry and row
                    // 1 the data visualizer entry (see ResetColorListBoxPallete). A non-colour row
                    // at index 1 with visualizer support is therefore FormatString; any other
                    // non-colour row is Expression.
                    _userChoice = _supportsDataVisualizer && colorListBox.SelectedIndex == 1
                        ? Choice.FormatString
                        : Choice.Expression;
                }
            }

            OnSelectedColorChanged();
        }

        /// <summary>
        /// Plain colours come from the web palette. string[] entries are theme rows, whose first
        /// string is parsed as an HTML colour text.
        /// </summary>
        private void SetColorListSelectedItem(ColorListBox colorListBox)
        {
            var item = colorListBox.Items[colorListBox.SelectedIndex];
            if (item is Color)
            {
                SetColor((Color)item);
            }
            else if (item is string[])
            {
                string[] colorStrings = (string[])item;
                var color = ColorTranslator.FromHtml(colorStrings[0]);
                SetThemeColor(color, colorListBox.SelectedIndex);
            }
        }

        private void SetThemeColor(Color color, int index)
        {
            _selectedColor = color;
            // The row index is cast to Colors.BaseColor, so theme list rows must be in enum order.
            // For example, row 2 yields "=Theme.Colors!" followed by the name of BaseColor value
            // 2.
            _expression = string.Format("=Theme.Colors!{0}", (Colors.BaseColor)index);
            _userChoice = Choice.Theme;
        }

        private void SetColor(Color color)
        {
            _selectedColor = color;
            _userChoice = Choice.Color;
        }

        private void OnColorListBoxClick(object sender, EventArgs e)
        {
            if (sender is ColorListBox)
            {
                OnColorListBoxColorChanged(sender);
            }
        }

        private void OnColorListBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                if (sender is ColorListBox)
                {
                    OnColorListBoxColorChanged(sender);
                }
            }
        }

        /// <summary>
        /// While Up or Down is held, the selection moves row by row without notifying listeners;
        /// only _userChoice and _selectedColor keep updating.
        /// </summary>
        private void OnColorListBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                if (!_arrowKeyHeld)
                {
                    _arrowKeyHeld = true;
                    _suppressColorChangedEvent++;
                }
            }
        }

        /// <summary>
        /// Releases the suppression taken in KeyDown. The _arrowKeyHeld check keeps the counter
        /// from going negative when a key-up arrives without a matching down.
        /// </summary>
        private void OnColorListBoxKeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && _arrowKeyHeld)
            {
                _arrowKeyHeld = false;
                _suppressColorChangedEvent--;
            }
        }

        /// <summary>
        /// Commits the current row on a click or Enter. Hosted, it just closes the drop-down: the
        /// choice was already recorded by the index-changed handler, and DropDown reads it after
        /// DropDownControl returns. Standalone, it recomputes the choice and raises the event.
        /// </summary>
        private void OnColorListBoxColorChanged(object sender)
        {
            var colorListBox = (ColorListBox)sender;

            // A click on empty space with nothing selected commits nothing.
            if (colorListBox.SelectedIndex < 0)
                return;

            if (_winFormsEditService == null)
            {
                if (colorListBox.SelectedIndex == -1)
                {
                    _userChoice = Choice.None;
                }
                else
                {
                    var item = colorListBox.Items[colorListBox.SelectedIndex];
                    if (item is Color || item is string[])
                    {
                        SetColorListSelectedItem(colorListBox);
                    }
                    else
                    {
                        _userChoice = _supportsDataVisualizer && colorListBox.SelectedIndex == 1
                            ? Choice.FormatString
                            : Choice.Expression;
                    }
                }

                OnSelectedColorChanged();
            }
            else
            {
                _winFormsEditService.CloseDropDown();
            }
        }

        /// <summary>
        /// Custom swatches always produce a plain colour choice, never an expression.
        /// </summary>
        private void OnCustomColorChanged(object sender, EventArgs e)
        {
            var control = sender as CustomColorsPanel;
            if (control == null)
                return;

            _selectedColor = control.SelectedColor;
            _userChoice = Choice.Color;

            if (_winFormsEditService != null)
            {
                _winFormsEditService.CloseDropDown();
            }
            else
            {
                OnSelectedColorChanged();
            }
        }

        public event EventHandler SelectedColorChanged;
        /// <summary>
        /// Listeners are notified only when no suppression is active. A counter is used rather than
        /// a flag so that arrow-key browsing and page switching can overlap.
        /// </summary>
        public void OnSelectedColorChanged()
        {
            if (_suppressColorChangedEvent > 0)
                return;

            SelectedColorChanged?.Invoke(this, EventArgs.Empty);
        }

        public Color SelectedColor => _selectedColor;

        public Choice UserChoice => _userChoice;

        internal string Expression => _expression;

        /// <summary>
        /// Shows exactly one page and marks its button selected. The theme button and list are
        /// null-checked because they may be absent.
        /// </summary>
        private void OnToolbarItemCommand(ToolbarEx source, ToolbarEx.ItemCommandArgs arg)
        {
            _colorListBox.SuspendLayout();
            // Repopulating a list changes its selection, which would otherwise fire
            // SelectedColorChanged for a change the user did not make.
            _suppressColorChangedEvent++;
            try
            {
                _colorListBox.Visible = arg.Item == _webColorButton;
                _customColorsPanel.Visible = arg.Item == _customColorButton;
                if (_themeColorsListBox != null)
                    _themeColorsListBox.Visible = arg.Item == _themeColorButton;

                _customColorButton.Selected = arg.Item == _customColorButton;
                _webColorButton.Selected = arg.Item == _webColorButton;
                if (_themeColorButton != null)
                    _themeColorButton.Selected = arg.Item == _themeColorButton;

                if (arg.Item == _customColorButton)
                {
                    _colorPage = ColorPage.Custom;
                    _customColorsPanel.Select();
                }
                else if (arg.Item == _webColorButton)
                {
                    // The web list is rebuilt on each visit, so the entry matching the current
                    // _selectedColor can be preselected.
                    ResetColorListBoxPallete(ColorListBox.ColorPalette.WebColors);
                    _colorPage = ColorPage.Web;
                    _colorListBox.Select();
                }
                else if (arg.Item == _themeColorButton)
                {
                    ResetThemeColorListBox(_theme.GetColors());
                    _colorPage = ColorPage.Theme;
                    _themeColorsListBox.Select();
                }
            }
            finally
            {
                // The finally block restores layout and the suppression count even if repopulating
                // throws. Invalidate repaints the title for the new page.
                Invalidate();
                _colorListBox.ResumeLayout(false);
                _suppressColorChangedEvent--;
            }
        }

        /// <summary>
        /// Non-colour entries are added before the palette, in a fixed order: value expression,
        /// then data visualizer. The index checks in the selection handlers depend on this order.
        /// </summary>
        private void ResetColorListBoxPallete(ColorListBox.ColorPalette palette)
        {
            _colorListBox.Items.Clear();
            if (_supportsExpressions)
                _colorListBox.Items.Add(CommonResources.ValueExpression);
            if (_supportsDataVisualizer)
                _colorListBox.Items.Add(CommonResources.DataVisualizerEditorAction);
            _colorListBox.AddPaletteItems(palette, _selectedColor, _supportsTransparent, _supportsDataVisualizer, _supportsExpressions);
        }

        private void ResetThemeColorListBox(string[][] _themes)
        {
            _themeColorsListBox.Items.Clear();
            _themeColorsListBox.AddThemeColors(_themes, _selectedColor);
        }

        /// <summary>
        /// Shows the picker modally in the editor service's drop-down, because DropDownControl
        /// returns only after the drop-down closes. Then it writes back only the field that fits
        /// the choice. A Color choice updates color, a Theme choice updates expression, and
        /// Expression or FormatString leave both refs untouched. A null service returns None
        /// without showing anything.
        /// </summary>
        public static Choice DropDown(
            IWindowsFormsEditorService svc,
            ITheme theme,
            ref Color color,
            bool supportsTransparent,
            ref string expression,
            IServiceProvider serviceProvider,
            bool supportsExpressions,
            bool supportsDataVisualizer)
        {
            if (svc == null)
                return Choice.None;

            // A theme manager is fetched from IPackageService only when IsSystemPropertyGridView
            // reports true; otherwise the lists stay unthemed.
            var themeManager = svc.IsSystemPropertyGridView() ? (serviceProvider.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager : null;
            var control = new ColorDropDown(svc, theme, color, serviceProvider, supportsTransparent, supportsExpressions, supportsDataVisualizer, themeManager);

            svc.DropDownControl(control);

            if (control._userChoice == Choice.Color)
            {
                color = control._selectedColor;
            }
            else if (control._userChoice == Choice.Theme)
            {
                expression = control._expression;
            }
            return control._userChoice;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Title bar
            var rect = new Rectangle(0, 0, ClientSize.Width, _titleBarHeight);
            // A 90-degree gradient runs from the start colour at the top to the end colour at the
            // bottom of the title bar.
            using (var brush = new LinearGradientBrush(rect,
                _controlRendering.Colors.TitleBarBackgroundStart, _controlRendering.Colors.TitleBarBackgroundEnd, 90))
                e.Graphics.FillRectangle(brush, rect);

            using (var sf = new StringFormat())
            {
                sf.LineAlignment = StringAlignment.Center;
                // Text is vertically centred and kept to one line, with an ellipsis when it is too
                // long. Hiding the hotkey prefix stops an '&' in a heading from becoming an
                // underline. The heading is picked by _colorPage's integer value, so _headings
                // must follow the ColorPage order: Custom, Web, Theme.
                if (RightToLeft == RightToLeft.Yes)
                    sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                sf.FormatFlags |= StringFormatFlags.NoWrap;
                sf.Trimming = StringTrimming.EllipsisCharacter;
                sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
                _controlRendering.DrawString(e.Graphics, _headings[(int)_colorPage], _controlRendering.Fonts.TitleBar, _controlRendering.Brushes.ActiveCaptionText, rect, sf);
            }

            // size grip
            {
                // The grip is a 6-pixel band starting 30 pixels above the bottom edge, spanning
                // the full width.
                var grip = new Rectangle(0, ClientSize.Height - 30, ClientSize.Width, 6);
                using (var brush = new LinearGradientBrush(rect,
                    _controlRendering.Colors.TitleBarBackgroundStart, _controlRendering.Colors.TitleBarBackgroundEnd, 90))
                    e.Graphics.FillRectangle(brush, grip);
            }
        }


        private sealed partial class CustomColorsPanel : Panel
        {
            /// <summary>
            /// The private parameterless constructor cannot be used from outside, so any other code
            /// must supply rendering settings and the transparency flag.
            /// </summary>
            private CustomColorsPanel()
            {
            }

            public CustomColorsPanel(ControlRendering controlRendering, bool supportsTransparent)
            {
                _supportsTransparent = supportsTransparent;
                _controlRendering = controlRendering;

                _customColors = controlRendering.CustomColors;

                BuildCustomColorsGrid(supportsTransparent);
            }

            /// <summary>
            /// The swatch grid is rebuilt on every resize so that it fits the new client area.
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

            public Color SelectedColor
            {
                get => _selectedColor;
                // Setting the colour always raises the event, even when the value is unchanged.
                // Clicking the current swatch therefore still commits it.
                set
                {
                    _selectedColor = value;
                    OnSelectedColorChanged();
                }
            }

            private void OnCustomColorsPanelClick(object sender, EventArgs e)
            {
                var colorBox = sender as ColorBox;
                if (colorBox == null)
                    return;

                SelectedColor = colorBox.BackColor;
            }

            /// <summary>
            /// Only Enter selects a swatch, so focus moves between swatches without committing a
            /// colour.
            /// </summary>
            private void OnCustomColorsPanelKeyPress(object sender, KeyPressEventArgs e)
            {
                if (e.KeyChar != '\r')
                    return;

                var colorBox = sender as ColorBox;
                if (colorBox == null)
                    return;

                SelectedColor = colorBox.BackColor;
            }

            private sealed partial class ColorBox : Panel
            {
                public ColorBox(Color color, ControlRendering controlRendering)
                {
                    SetStyle(ControlStyles.Selectable, true);
                    BackColor = color;
                    _controlRendering = controlRendering;
                }

                /// <summary>
                /// A hovered box gets a focused-style fill and border; a keyboard-focused box also
                /// gets a focus rectangle. The swatch is then inset. For a 20x20 box it fills 15x15
                /// from (2,2), and its outline reaches pixel 17, leaving a 2-pixel margin on every
                /// side.
                /// </summary>
                protected override void OnPaint(PaintEventArgs e)
                {
                    var rc = ClientRectangle;

                    if (rc.Contains(PointToClient(Control.MousePosition)))
                    {
                        e.Graphics.FillRectangle(_controlRendering.Brushes.Focused, rc);
                        e.Graphics.DrawRectangle(_controlRendering.Pens.SelectedText, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(_controlRendering.Brushes.ControlBackground, rc);
                    }

                    if (Focused)
                    {
                        ControlPaint.DrawFocusRectangle(e.Graphics, rc);
                    }

                    rc.X += 2;
                    rc.Y += 2;
                    rc.Width -= 5;
                    rc.Height -= 5;
                    using (var brush = new SolidBrush(BackColor))
                        e.Graphics.FillRectangle(brush, rc);
                    e.Graphics.DrawRectangle(_controlRendering.Pens.ControlDark, rc);
                }

                /// <summary>
                /// Hover and focus change the look of the box, so each of these overrides forces a
                /// repaint.
                /// </summary>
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
                /// Enter is handled as a command key and would not reach KeyPress on its own. A
                /// carriage-return KeyPress is therefore raised here, and returning true stops any
                /// further handling of the key.
                /// </summary>
                protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
                {
                    if (keyData == Keys.Enter)
                    {
                        OnKeyPress(new KeyPressEventArgs('\r'));
                        return true;
                    }
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }
        }
    }
}
