using DesignMetrics = GrapeCity.ActiveReports.Design.Win.Internal.LayoutConstants;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Win;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Windows forms factory
    /// </summary>
    internal class ControlFactory
    {
        /// <summary>
        /// Label, text, button and link fonts all share the application default font object, so
        /// these fields must not be disposed or swapped one by one.
        /// </summary>
        private static readonly Font _labelFont = DefaultFontFactory.ApplicationDefaultFont;
        /// <summary>
        /// The title font keeps the default font family but uses a fixed size of 10 points, so
        /// headers stay larger than body text.
        /// </summary>
        private static readonly Font _titleFont = new Font(DefaultFontFactory.ApplicationDefaultFont.FontFamily, 10f);
        private static readonly Font _textFont = DefaultFontFactory.ApplicationDefaultFont;
        private static readonly Font _buttonFont = DefaultFontFactory.ApplicationDefaultFont;
        private static readonly Font _linkFont = DefaultFontFactory.ApplicationDefaultFont;

        /// <summary>
        /// Default size of the main form in advanced mode.
        /// </summary>
        public static readonly Size DefaultAdvancedSize = new Size(514, 422);

        /// <summary>
        /// Border color for the valid text box.
        /// </summary>
        public static Color ValidBorderColor { get; set; } = DesignMetrics.DefaultTextBoxValidBorderColor;

        /// <summary>
        /// Border color for the invalid text box.
        /// </summary>
        public static Color InvalidBorderColor { get; set; } = DesignMetrics.DefaultTextBoxInvalidBorderColor;

        /// <summary>
        /// Background color for the valid text box.
        /// </summary>
        public static Color ValidBackgroundColor { get; set; } = DesignMetrics.DefaultTextBoxValidBackgroundColor;

        /// <summary>
        /// Background color for the invalid text box.
        /// </summary>
        public static Color InvalidBackgroundColor { get; set; } = DesignMetrics.DefaultTextBoxInvalidBackgroundColor;

        /// <summary>
        /// Gets the <see cref="T:System.Drawing.Font"/> used by the <see cref="T:System.Windows.Forms.Label"/>.
        /// </summary>
        /// <returns></returns>
        public static Font TextFont => _textFont;

        /// <summary>
        /// Gets the <see cref="T:System.Drawing.Font"/> used by the header text.
        /// </summary>
        /// <returns></returns>
        public static Font TitleFont => _titleFont;

        /// <summary>
        /// Background color for the internal panel
        /// </summary>
        public static Color ButtonsPanelBackColor = Color.FromArgb(0xEE, 0xEE, 0xEE);

        /// <summary>
        /// Border color for the internal panel
        /// </summary>
        public static Color ButtonsPanelToBorderColor = Color.FromArgb(0xDF, 0xDF, 0xDF);

        /// <summary>
        /// Margin copied from the design metrics when the type is first used; later changes affect
        /// only controls created after the change.
        /// </summary>
        public static Padding DefaultMargin { get; set; } = DesignMetrics.DefaultMargin;

        /// <summary>
        /// Keeps only the horizontal part of the default margin, with top and bottom at zero, so
        /// stacked controls sit flush vertically.
        /// </summary>
        public static Padding DefaultInternalMargin { get; set; } = new Padding(DesignMetrics.DefaultMargin.Left, 0, DesignMetrics.DefaultMargin.Right, 0);
        /// <summary>
        /// Vertical padding for buttons and combo boxes placed by TableLayoutEditors. It defaults
        /// to zero until a caller sets it.
        /// </summary>
        public static int DefaultMarginValue { get; set; }

        public IServiceProvider ServiceProvider { get; }

        public ControlColors Colors => this.ControlRendering.Colors;

        /// <summary>
        /// Created on first access and then cached for the life of this factory. The rendering
        /// object is built from the same service provider passed to the constructor.
        /// </summary>
        private ControlRendering ControlRendering => _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));
        private ControlRendering _controlRendering;

        /// <summary>
        /// Dialogs look up the control with this name to give it initial focus. Factory methods
        /// that set it also set TabIndex to 0.
        /// </summary>
        public const string FocusedControlName = "DefaultFocus";
        /// <summary>
        /// Default row height
        /// </summary>
        public const int RowHeight = 42;

        /// <summary>
        /// Default width of left <see cref="T:System.Windows.Forms.ListBox"/> panel with items.
        /// </summary>
        public const int DefaultItemsPanelWidth = 230;

        /// <summary>
        /// Default width in normal mode of internal panel with Up and Down buttons
        /// </summary>
        public const int UpDownButtonsPanelWidth = 40;

        /// <summary>
        /// Default width of <see cref="T:System.Windows.Forms.ComboBox"/>
        /// </summary>
        public const int ComboBoxWidthWide = 360;

        /// <summary>
        /// Initializes a new instance of the ControlFactory class.
        /// </summary>
        public ControlFactory(IServiceProvider serviceProvider)
        {
            // May be null; it is passed unchanged to CheckBoxEx and ControlRendering.
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CheckBoxEx"/>. Uses <see cref="ServiceProvider"/> constructor parameter value.
        /// </summary>
        /// <param name="labelText" />
        /// <returns></returns>
        public CheckBoxEx CheckBox(string labelText)
        {
            // Forwards the provider this instance was created with, so callers need not pass it
            // again.
            return CheckBox(labelText, ServiceProvider);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CheckBoxEx"/>.
        /// </summary>
        /// <returns></returns>
        public static CheckBoxEx CheckBox(string labelText, IServiceProvider serviceProvider)
        {
            return new CheckBoxEx(serviceProvider) {
                Font = _textFont,
                Text = labelText,
                Dock = DockStyle.Fill,
                FlatStyle = FlatStyle.System
            };
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.Label"/>.
        /// </summary>
        /// <returns></returns>
        public static Label Label(string text, Action<Label> labelAction)
        {
            Label label = Label(text);
            // The callback runs after the defaults are set, so any property it assigns wins over
            // the factory defaults. The callback must not be null.
            labelAction(label);
            return label;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.PictureBox"/>.
        /// </summary>
        /// <returns></returns>
        public static PictureBox PictureBox()
        {
            return new PictureBox {
                Dock = DockStyle.Fill
            };
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.ListBox"/>.
        /// </summary>
        /// <returns></returns>
        public static ListBox ListBox(string displayMember = "", bool horizontalScrollbar = false, bool updateBoundsOnLeave = false)
        {
            var listbox = new ListBox {
                IntegralHeight = false,
                DisplayMember = displayMember,
                Dock = DockStyle.Fill,
                HorizontalScrollbar = horizontalScrollbar,
            };
            // Forces a repaint when focus leaves, so the visible bounds update after the list has
            // been scrolled or edited.
            if (updateBoundsOnLeave)
            {
                // The handler captures the list box itself and stays attached for the life of the
                // control.
                listbox.Leave += (_, __) => listbox.Update();
            }

            return listbox;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.Label"/>.
        /// </summary>
        /// <returns></returns>
        public static Label Label(string text)
        {
            // AutoSize together with Dock Fill lets the label take the height it needs in
            // auto-sized rows while filling the cell width.
            return new Label {
                Font = _labelFont,
                Text = text,
                TextAlign = ContentAlignment.BottomLeft,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                AutoSize = true,
                Padding = DesignMetrics.LabelPadding
            };
        }

        /// <summary>
        /// Creates a <see cref="T:System.Windows.Forms.TextBox"/> and waits for a tab order manipulation by the receiver side.
        /// </summary>
        /// <param name="textboxAction"></param>
        /// <returns></returns>
        public static TextBox FocusedTextBox(Action<TextBox> textboxAction = null, bool textWrap = false)
        {
            // Builds the base text box first, then applies the focus name and tab index, and only
            // then runs the callback, so the callback can still override the name or tab index.
            var textbox = TextBox(textWrap);
            textbox.Name = FocusedControlName;
            textbox.TabIndex = 0;
            textboxAction?.Invoke(textbox);
            return textbox;
        }

        /// <summary>
        /// Creates a <see cref="T:System.Windows.Forms.TextBox"/> and waits for a tab order manipulation by the receiver side.
        /// </summary>
        /// <param name="textboxAction"></param>
        /// <returns></returns>
        public static TextBox FocusedTextBox(string accessibleName, Action<TextBox> textboxAction = null, bool textWrap = false)
        {
            // AccessibleName is assigned after the callback runs, so this parameter wins over any
            // name the callback sets.
            var textBox = FocusedTextBox(textboxAction, textWrap);
            textBox.AccessibleName = accessibleName;
            return textBox;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.TextBox"/>.
        /// </summary>
        /// <param name="textboxAction"></param>
        /// <returns></returns>
        public static TextBox TextBox(Action<TextBox> textboxAction, bool textWrap = false)
        {
            var textbox = TextBox(textWrap);
            // The callback is required here; a null callback throws.
            textboxAction(textbox);
            return textbox;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.TextBox"/>.
        /// </summary>
        /// <param name="textboxAction"></param>
        /// <returns></returns>
        public static TextBox TextBox(string accessibleName, Action<TextBox> textboxAction, bool textWrap = false)
        {
            // AccessibleName is set last and overrides anything the callback assigned.
            var textBox = TextBox(textboxAction, textWrap);
            textBox.AccessibleName = accessibleName;
            return textBox;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.TextBox"/>.
        /// </summary>
        /// <returns></returns>
        public static TextBox TextBox(bool textWrap = false)
        {
            // Multiline is always on, even for single-line inputs, so the Padding and explicit
            // height are honored. WordWrap starts off; callers enable it themselves.
            var textbox = new TextBox {
                Margin = Padding.Empty,
                Padding = DesignMetrics.TextBoxPadding,
                Font = _textFont,
                Multiline = true,
                WordWrap = false
            };

            // Only with textWrap does the box show a vertical scroll bar automatically when the
            // text grows taller than the box.
            if (textWrap) {
                textbox.TextChanged += Textbox_TextChanged;
            }

            return textbox;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Forms.TextBox"/>.
        /// </summary>
        /// <returns></returns>
        public static TextBox TextBox(string accessibleName, bool textWrap = false)
        {
            var textBox = TextBox(textWrap);
            textBox.AccessibleName = accessibleName;
            return textBox;
        }

        /// <summary>
        /// Shows the vertical scroll bar only when the measured text height exceeds the box height,
        /// and hides it otherwise.
        /// </summary>
        private static void Textbox_TextChanged(object sender, EventArgs e)
        {
            if (!(sender is TextBox textBox)) {
                return;
            }

            // Measures now, while the text is current. The scroll-bar change is deferred through
            // BeginInvoke so it does not run inside the TextChanged handler. This requires the
            // control handle to exist.
            Size dimensions = GetTextDimensions(textBox);
            textBox.BeginInvoke(new Action(() => {
                ScrollBars scrollBars = dimensions.Height > textBox.Height ? ScrollBars.Vertical : ScrollBars.None;
                // Assigns only on a real change, because setting ScrollBars recreates the handle
                // and would cause flicker and another layout pass.
                if (textBox.ScrollBars != scrollBars)
                    textBox.ScrollBars = scrollBars;
            }));
        }

        /// <summary>
        /// Returns the pixel size of the text when wrapped to the current box width, with both
        /// values rounded up. For example, a measured 101.2 by 33.4 becomes 102 by 34. A null box
        /// yields Size.Empty.
        /// </summary>
        public static Size GetTextDimensions(TextBox textBox)
        {
            if (textBox == null)
                return Size.Empty;

            Font font = textBox.Font;
            string text = textBox.Text;
            int width = textBox.Width;
            // CreateGraphics needs a window handle and can create one; the Graphics object is
            // disposed right after measuring.
            using (Graphics graphics = textBox.CreateGraphics()) {
                SizeF sizeF = graphics.MeasureString(text, font, width);
                return new Size((int)Math.Ceiling(sizeF.Width), (int)Math.Ceiling(sizeF.Height));
            }
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.LinkLabel"/>.
        /// </summary>
        /// <returns></returns>
        public static LinkLabel Link(string text, Action<LinkLabel> linkAction)
        {
            LinkLabel link = Link(text);
            // The callback is optional here, unlike in the Label and Button overloads.
            linkAction?.Invoke(link);
            return link;
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.LinkLabel"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static LinkLabel Link(string text)
        {
            return new LinkLabel {
                Text = text,
                Font = _linkFont,
                TextAlign = ContentAlignment.BottomLeft,
                Dock = DockStyle.Fill,
                AutoSize = true,
                Margin = Padding.Empty,
                Padding = DesignMetrics.TextBoxPadding
            };
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.Button"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static Button Button(string text)
        {
            return new Button {
                Text = text,
                Font = _buttonFont,
                TextAlign = ContentAlignment.MiddleCenter,
                UseVisualStyleBackColor = true,
                Margin = Padding.Empty,
                Padding = DesignMetrics.ButtonPadding,
            };
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.Button"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="buttonAction"/>
        /// <returns></returns>
        public static Button Button(string text, Action<Button> buttonAction)
        {
            var button = Button(text);
            // The callback is required; it runs after the default styling is applied.
            buttonAction(button);
            return button;
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.Button"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static Button WideButton(string text)
        {
            var button = Button(text);
            // A fixed width of 125 pixels, not scaled here, so buttons with longer captions get a
            // uniform size.
            button.Width = 125;
            return button;
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.RadioButton"/>.
        /// </summary>
        /// <returns></returns>
        public static RadioButton RadioButton(string text, Action<RadioButton> radioButtonAction)
        {
            var radioButton = RadioButton(text);
            radioButtonAction(radioButton);
            return radioButton;
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.RadioButton"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static RadioButton RadioButton(string text)
        {
            return new RadioButton
            {
                Text = text,
                Font = _textFont,
                AutoSize = true
            };
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.CheckBox"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="dock"></param>
        /// <returns></returns>
        public static CheckBox DefaultCheckBox(string text, DockStyle dock = DockStyle.Fill)
        {
            // Unlike CheckBox(string), this creates a plain WinForms CheckBox and needs no service
            // provider.
            return new CheckBox {
                Font = _textFont,
                Text = text,
                TextAlign = ContentAlignment.BottomLeft,
                AutoSize = true,
                Dock = dock
            };
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.CheckedListBox"/>.
        /// </summary>
        /// <param name="checkOnClick"></param>
        /// <param name="horizontalScrollbar"></param>
        /// <returns></returns>
        public static CheckedListBox CheckedListBox(bool checkOnClick = false, bool horizontalScrollbar = false)
        {
            // Anchor Top is ignored while Dock is Fill; it takes effect only if a caller later
            // sets Dock to None.
            return new CheckedListBox {
                Font = _textFont,
                Anchor = AnchorStyles.Top,
                Dock = DockStyle.Fill,
                CheckOnClick = checkOnClick,
                HorizontalScrollbar = horizontalScrollbar
            };
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.ComboBox"/>.
        /// </summary>
        /// <param name="dropDownMode"></param>
        /// <param name="focused"></param>
        /// <returns></returns>
        public static ComboBox ComboBox(bool dropDownMode = false, bool focused = false)
        {
            // When dropDownMode is false the list is read-only (DropDownList), so users can only
            // pick existing items.
            var comboBox = new ComboBox
            {
                Font = _textFont,
                BackColor = Color.White,
                Dock = DockStyle.Fill,
                DropDownStyle = dropDownMode ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.Standard
            };
            // Marks the combo box as the initial focus target, the same way FocusedTextBox does.
            if (focused)
            {
                comboBox.Name = FocusedControlName;
                comboBox.TabIndex = 0;
            }

            return comboBox;
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.GroupBox"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="groupBoxAction"></param>
        /// <returns></returns>
        public static GroupBox Group(string text, Action<GroupBox> groupBoxAction = null)
        {
            // Dock Top with AutoSize makes groups stack vertically and shrink to their content.
            // The 20-pixel bottom margin separates consecutive groups.
            var groupBox = new GroupBox {
                Text = text,
                AutoSize = true,
                Padding = DesignMetrics.GroupPaddings,
                Dock = DockStyle.Top,
                Margin = new Padding(1, 3, 1, 20)
            };
            groupBoxAction?.Invoke(groupBox);
            return groupBox;
        }

        /// <summary>
        /// Appends the <see cref="System.Windows.Forms.Control"/> in the <see cref="System.Windows.Forms.GroupBox"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="control"></param>
        /// <returns></returns>
        public static GroupBox Group(string text, Control control)
        {
            var groupBox = Group(text);
            // The control is added without docking; its Dock setting decides how it fills the
            // group.
            groupBox.Controls.Add(control);
            return groupBox;
        }

        /// <summary>
        /// Column with a constant width of 6.
        /// </summary>
        /// <returns></returns>
        public static ColumnStyle ColumnGap()
        {
            return new ColumnStyle(SizeType.Absolute, 6f);
        }

        /// <summary>
        /// Column with 100% width available for growing after others have completed resizing.
        /// </summary>
        /// <returns></returns>
        public static ColumnStyle ColumnFill()
        {
            return new ColumnStyle(SizeType.Percent, 100);
        }

        /// <summary>
        /// Column with a percentual width.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ColumnStyle ColumnPercent(int value)
        {
            return new ColumnStyle(SizeType.Percent, value);
        }

        /// <summary>
        /// Column that will auto size.
        /// </summary>
        /// <returns></returns>
        public static ColumnStyle ColumnAuto()
        {
            return new ColumnStyle(SizeType.AutoSize);
        }

        /// <summary>
        /// Column with a constant width.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ColumnStyle Column(int value)
        {
            return new ColumnStyle(SizeType.Absolute, value);
        }

        /// <summary>
        /// Row that will fill all available space.
        /// </summary>
        /// <returns></returns>
        public static RowStyle RowFill()
        {
            return new RowStyle(SizeType.Percent, 100);
        }

        /// <summary>
        /// Row with a percentual height.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static RowStyle RowPercent(int value)
        {
            return new RowStyle(SizeType.Percent, value);
        }

        /// <summary>
        /// Row that will auto size.
        /// </summary>
        /// <returns></returns>
        public static RowStyle RowAuto()
        {
            return new RowStyle(SizeType.AutoSize);
        }

        /// <summary>
        /// Row with a constant height.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static RowStyle Row(int value)
        {
            return new RowStyle(SizeType.Absolute, value);
        }
        /// <summary>
        /// Table layout panel based on controls
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static TableLayoutPanel TableLayoutEditors(ColumnStyle[] columns, params Control[][] rows)
        {
            // RowCount is set to the number of editor rows, but the loop below also inserts spacer
            // rows, so the panel grows past this count. For example, 3 rows give 5 row styles.
            TableLayoutPanel tableLayout = new TableLayoutPanel {
                RowCount = rows.Length,
                ColumnCount = columns.Length,
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                Font = _textFont
            };
            foreach (var columnStyle in columns)
            {
                tableLayout.ColumnStyles.Add(columnStyle);
            }

            int rowIndex = 0;
            for (int row = 0; row < rows.Length; row++)
            {
                // A 4-pixel spacer row goes before every row except the first, so spacing appears
                // only between rows. The check relies on RowStyles starting empty.
                if (tableLayout.RowStyles.Count > 0)
                {
                    tableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 4)); //internal intervals
                    // rowIndex tracks the real grid row including spacers, while row indexes the
                    // input array; the two differ from the second row on.
                    rowIndex++;
                }
                // Every editor row has a fixed height of 25 pixels, regardless of control size.
                tableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
                // Rows may have different lengths and may contain null cells. A null leaves its
                // cell empty, but the column index still advances.
                for (int col = 0; col < rows[row].Length; col++)
                {
                    Control control = rows[row][col];
                    if (control != null)
                    {
                        // Every placed control is forced to Dock Fill. This overrides whatever
                        // docking the caller set.
                        control.Dock = DockStyle.Fill;
                        switch (control)
                        {
                            case Label label:
                                label.TextAlign = ContentAlignment.TopLeft;
                                break;
                            case Button button:
                                // Overwrites any padding set by Button(); the vertical part comes
                                // from DefaultMarginValue.
                                button.Padding = new Padding(4, DefaultMarginValue, 4, DefaultMarginValue);
                                button.TextAlign = ContentAlignment.TopCenter;
                                // Adds a 6-pixel gap to the left of buttons not in the first
                                // column and to the right of buttons not in the last column.
                                // Adjacent buttons therefore end up 12 pixels apart.
                                if (col != 0)
                                {
                                    button.Margin = new Padding(button.Margin.Left + 6,
                                        button.Margin.Top, button.Margin.Right, button.Margin.Bottom);
                                }
                                if (col < rows[row].Length - 1)
                                {
                                    button.Margin = new Padding(button.Margin.Left, button.Margin.Top,
                                        button.Margin.Right + 6, button.Margin.Bottom);
                                }
                                break;
                            case TextBox textbox:
                                textbox.Margin = new Padding(1);
                                break;
                            case ComboBox comboBox:
                                comboBox.Margin = new Padding(1, DefaultMarginValue, 1, DefaultMarginValue);
                                break;
                        }

                        // Columns beyond the number of column styles still get a cell; the panel
                        // sizes them with its default style.
                        tableLayout.Controls.Add(control, col, rowIndex);
                    }
                }

                rowIndex++;
            }

            return tableLayout;
        }
        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.Label"/> used as a header on panels.
        /// </summary>
        /// <returns></returns>
        public static Label Header(string text)
        {
            // Overrides the label defaults with the larger title font and fixed top and bottom
            // spacing of 9 and 14 pixels.
            return Label(text, delegate (Label label) {
                label.Dock = DockStyle.Top;
                label.Font = TitleFont;
                label.Padding = new Padding(0, 9, 0, 14);
                label.Margin = Padding.Empty;
            });
        }

        /// <summary>
        /// Creates an instance of the <see cref="TableLayoutPanel"/>, adds rows and fills them using the <see cref="Action"/> paramteres of the function.
        /// </summary>
        /// <param name="colCount"></param>
        /// <param name="rowStyleFunc"></param>
        /// <param name="configAction"></param>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static TableLayoutPanel DefaultTableLayout(int colCount, Func<RowStyle> rowStyleFunc, Action<TableLayoutColumnStyleCollection> configAction, params (Control control, int col, int row)[] rows)
        {
            // Adds one row style per placed control, not per distinct row. Several controls in the
            // same row therefore still add several styles.
            var tableLayout = DefaultTableLayout();
            tableLayout.ColumnCount = colCount;
            // Column styles are left entirely to configAction, which must add as many as colCount
            // needs; a null action throws.
            configAction(tableLayout.ColumnStyles);
            for (var index = 0; index < rows.Length; index++)
            {
                var (control, col, row) = rows[index];
                tableLayout.RowStyles.Add(rowStyleFunc());
                tableLayout.Controls.Add(control, col, row);
            }

            return tableLayout;
        }

        /// <summary>
        /// Creates an instance of the <see cref="TableLayoutPanel"/> with default settings.
        /// </summary>
        /// <returns></returns>
        public static TableLayoutPanel DefaultTableLayout()
        {
            // Fills its parent without auto-sizing, unlike TableLayoutEditors, which auto-sizes
            // and docks to the top.
            return new TableLayoutPanel {
                Dock = DockStyle.Fill,
                AutoSize = false,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                Font = _textFont,
            };
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.ColumnStyle"/> with predefined settings.
        /// </summary>
        /// <returns></returns>
        public static ColumnStyle DefaultColumnStyle => new ColumnStyle(SizeType.Percent, 100);

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.RowStyle"/> with predefined settings.
        /// </summary>
        /// <returns></returns>
        public static RowStyle DefaultRowStyle => new RowStyle(SizeType.AutoSize);

        /// <summary>
        /// Returns an instance of the <see cref="TableLayoutPanel"/> containing the predefined <see cref="T:System.Windows.Forms.ColumnStyle"/>, <see cref="ColumnCount" />, <see cref="RowCount"/> and parammetrized controls.
        /// </summary>
        /// <param name="controls"></param>
        /// <returns></returns>
        public static TableLayoutPanel VStack(params Control[] controls)
        {
            // Builds a single 100% column with one row per input control, in the given order.
            var panel = DefaultTableLayout();
            panel.RowCount = controls.Length;
            panel.ColumnCount = 1;
            panel.ColumnStyles.Add(new ColumnStyle
            {
                SizeType = SizeType.Percent,
                Width = 100
            });
            for (var index = 0; index < controls.Length; index++)
            {
                var control = controls[index];
                // A Panel with no children is treated as a spacer, such as one made by RowGap. It
                // reserves a fixed row of its current height and is not added to the layout
                // itself.
                if (control is Panel p && !control.HasChildren)
                {
                    panel.RowStyles.Add(new RowStyle(SizeType.Absolute, p.Height));
                }
                else
                {
                    // A Fill-docked control takes a percent row and absorbs the spare height;
                    // other controls get auto-sized rows.
                    panel.RowStyles.Add(control.Dock == DockStyle.Fill
                        ? new RowStyle(SizeType.Percent, 100)
                        : new RowStyle(SizeType.AutoSize));
                    panel.Controls.Add(control, 0, index);
                }
            }

            return panel;
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.DataGridView"/>.
        /// </summary>
        /// <returns></returns>
        public static DataGridView DataGridView(object dataSource, Action<DataGridView> dataGridViewAction)
        {
            var dataGridView = DataGridView(dataSource);
            dataGridViewAction(dataGridView);
            return dataGridView;
        }

        /// <summary>
        /// Returns an instance of the <see cref="T:System.Windows.Forms.DataGridView"/>.
        /// </summary>
        /// <returns></returns>
        public static DataGridView DataGridView(object dataSource)
        {
            // Rows use a fixed height of 25 pixels, matching the editor row height in
            // TableLayoutEditors.
            return new DataGridView {
                BackgroundColor = SystemColors.ControlLight,
                BorderStyle = BorderStyle.None,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                DataSource = dataSource,
                Dock = DockStyle.Fill,
                RowTemplate = new DataGridViewRow {
                    Height = 25
                },
                Font = _textFont
            };
        }

        /// <summary>
        /// Empty space control for dividing items in rows
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Control RowGap(int height = 0)
        {
            // A height of 0 selects the default gap of 6 pixels; any other value, including a
            // negative one, is passed through.
            return new Panel {
                Height = height == 0 ? 6 : height
            };
        }

        /// <summary>
        /// Empty space control for dividing panels
        /// </summary>
        /// <returns></returns>
        public static Control HorizontalSplitter()
        {
            return new Panel {
                Dock = DockStyle.Fill,
                BackColor = ControlFactory.ButtonsPanelToBorderColor,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Windows.Form.PictureBox"/>. Sets anchor as <see cref="T:System.AnchorStyles.Top" />, <see cref="T:System.AnchorStyles.Bottom" /> and <see cref="T:System.AnchorStyles.Left" />.
        /// </summary>
        /// <param name="iconImage"></param>
        /// <returns></returns>
        public static PictureBox IconAtWideClickablePanel(Image iconImage)
        {
            // MaximumSize equals Size, which fixes the icon box at 34 by 39 pixels even while the
            // anchors stretch it vertically.
            return new PictureBox {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left,
                Margin = new Padding(7),
                Size = new Size(34, 39),
                MaximumSize = new Size(34, 39),
                SizeMode = PictureBoxSizeMode.CenterImage,
                Image = iconImage
            };
        }

        /// <summary>
        /// Returns a <see cref="T:System.Windows.Forms.TableLayout"/> with the initialized <see cref="T:System.Windows.Forms.Label"/>.
        /// </summary>
        /// <param name="topText"></param>
        /// <param name="descriptionText"></param>
        /// <param name="iconImage"></param>
        /// <returns></returns>
        public static TableLayoutPanel WideClickablePanelWithIcon(string topText, string descriptionText, Image iconImage)
        {
            var image = IconAtWideClickablePanel(iconImage);
            // The two 50% rows above and below the auto-sized text rows center the title and
            // description vertically.
            var panelLayout = new TableLayoutPanel {
                Dock = DockStyle.Fill,
                RowStyles = { ControlFactory.RowPercent(50), ControlFactory.RowAuto(), ControlFactory.RowAuto(), ControlFactory.RowPercent(50) },
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                ColumnStyles = { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill() },
                BackColor = Color.Transparent
            };

            var topLabel = Label(topText, delegate (Label label) {
                // A new bold Font object is created for every panel.
                label.Font = new Font(TextFont, FontStyle.Bold);
                label.Dock = DockStyle.Fill;
                label.AutoEllipsis = true;
                label.TabStop = false;
            });

            var descriptionLabel = Label(descriptionText, delegate (Label label) {
                label.Dock = DockStyle.Fill;
                label.AutoEllipsis = true;
                label.TabStop = false;
            });

            panelLayout.Controls.Add(image, 0, 0);
            // The icon spans all four rows, so it stays at the left across the full panel height.
            panelLayout.SetRowSpan(image, 4);

            panelLayout.Controls.Add(topLabel, 1, 1);
            panelLayout.Controls.Add(descriptionLabel, 1, 2);
            return panelLayout;
        }
    }
}
