/*
 * Builds the WinForms controls used by the designer dialogs so that they share fonts, paddings and
 * row sizes, most of which come from LayoutConstants. Each overload that takes a styler creates
 * the control first and then passes it to the callback, so the callback's settings override the
 * defaults. TableLayoutEditors and VStack arrange the created controls into TableLayoutPanels, and
 * they adjust docking, margins and row styles as they do so. ServiceProvider is read when CheckBox
 * is called and when Colors is first accessed, so it should be set before either is used.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Instance-based factory: the fonts and colours live on the instance, and the layout helpers
    /// read them when they build a panel.
    /// </summary>
    internal class ControlFactory
    {
        /// <summary>
        /// The label, text, button and link fonts all point to the same ApplicationDefaultFont
        /// object, so every control built here starts with the same font.
        /// </summary>
        private readonly Font _labelFont = DefaultFontFactory.ApplicationDefaultFont;
        /// <summary>
        /// This is the only font the factory constructs itself: it uses the default family at size
        /// 10 and is used by Header through TitleFont.
        /// </summary>
        private readonly Font _titleFont = new Font(DefaultFontFactory.ApplicationDefaultFont.FontFamily, 10);
        private readonly Font _textFont = DefaultFontFactory.ApplicationDefaultFont;
        private readonly Font _buttonFont = DefaultFontFactory.ApplicationDefaultFont;
        private readonly Font _linkFont = DefaultFontFactory.ApplicationDefaultFont;

        /// <summary>
        /// These validation colours default to LayoutConstants values and can be overridden on each
        /// factory instance.
        /// </summary>
        public Color ValidBorderColor { get; set; } = LayoutConstants.DefaultTextBoxValidBorderColor;
        public Color InvalidBorderColor { get; set; } = LayoutConstants.DefaultTextBoxInvalidBorderColor;

        public Color ValidBackgroundColor { get; set; } = LayoutConstants.DefaultTextBoxValidBackgroundColor;
        public Color InvalidBackgroundColor { get; set; } = LayoutConstants.DefaultTextBoxInvalidBackgroundColor;

        public Color ButtonsPanelBackColor = Color.FromArgb(238, 238, 238);
        public Color ButtonsPanelToBorderColor = Color.FromArgb(223, 223, 223);
        
        public int RowHeight = 42;
        
        public static readonly Size DefaultAdvancedSize = new Size(514, 422);
        public Font TextFont => _textFont;
        public Font TitleFont => _titleFont;
        public IServiceProvider ServiceProvider { get; set; }

        public ControlColors Colors => ControlRendering.Colors;

        private ControlRendering _controlRendering;
        /// <summary>
        /// Created on the first access to Colors using whatever ServiceProvider holds at that
        /// moment; later changes to ServiceProvider do not reach the cached instance.
        /// </summary>
        private ControlRendering ControlRendering => _controlRendering ??= new ControlRendering(ServiceProvider, null);

        /// <summary>
        /// The styler is called without a null check, so it must not be null here, unlike the Link,
        /// FocusedTextBox and Group overloads, which accept null.
        /// </summary>
        public Label Label(string aLabel, Action<Label> aStyler)
        {
            var label = Label(aLabel);
            aStyler(label);
            return label;
        }

        /// <summary>
        /// Fills its layout cell and anchors the text to the bottom-left, so in a tall row the text
        /// sits on the baseline near the editor beside it.
        /// </summary>
        public Label Label(string aLabel)
        {
            return new Label
            {
                Font = _labelFont,
                Text = aLabel,
                TextAlign = ContentAlignment.BottomLeft,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                AutoSize = true,
                Padding = LayoutConstants.TextBoxPadding
            };
        }

        /// <summary>
        /// This name is given to the text box that FocusedTextBox creates; the constant is public
        /// so other code can match that control by Name.
        /// </summary>
        public const string FocusedControlName = "DefaultFocus";
        public TextBox FocusedTextBox(Action<TextBox> aStyler = null, bool causeValidation = false)
        {
            // The text box gets its name and first tab position before the styler runs, so a
            // styler can still change Name or TabIndex.
            var tb = TextBox(causeValidation);
            tb.Name = FocusedControlName;
            tb.TabIndex = 0;

            if (aStyler != null)
            {
                aStyler(tb);
            }
            return tb;
        }

        public TextBox TextBox(Action<TextBox> aStyler, bool causeValidation = false)
        {
            var textBox = TextBox(causeValidation);
            aStyler(textBox);
            return textBox;
        }

        /// <summary>
        /// Text boxes are multiline with wrapping turned off; causeValidation only hooks the
        /// scrollbar toggle to TextChanged.
        /// </summary>
        public TextBox TextBox(bool causeValidation = false)
        {
            var name = new TextBox
            {
                Margin = Padding.Empty,
                Padding = LayoutConstants.TextBoxPadding,
                Font = _textFont,
                Multiline = true,
                WordWrap = false,
                
            };

            if (causeValidation)
            {
                name.TextChanged += Textbox_TextChanged;
            }

            return name;
        }

        /// <summary>
        /// After each edit the text is measured at the box's width, and the vertical scrollbar is
        /// shown only while the text is taller than the box. For example, text measuring 38 pixels
        /// high in a 25-pixel box gets ScrollBars.Vertical, and deleting lines until it is 25 or
        /// less removes the scrollbar again.
        /// </summary>
        private void Textbox_TextChanged(object sender, EventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                return;
            }

            var currentSize = GetTextDimensions(tb);

            if (currentSize.Height > tb.Height)
            {
                tb.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                tb.ScrollBars = ScrollBars.None;
            }
        }

        /// <summary>
        /// Returns Size.Empty for a null box. Otherwise MeasureString uses the box width as the
        /// maximum line width, so long text wraps and grows in height, and each dimension is
        /// rounded up (37.2 becomes 38). The Graphics object is disposed by the using block.
        /// </summary>
        public static Size GetTextDimensions(TextBox textbox)
        {
            if (textbox == null)
            {
                return Size.Empty;
            }

            var font = textbox.Font;
            var text = textbox.Text;
            int textboxWidth = textbox.Width;

            using (var g = textbox.CreateGraphics())
            {
                var size = g.MeasureString(text, font, textboxWidth);
                return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
            }
        }

        /// <summary>
        /// The styler is optional here; a null styler returns the plain link.
        /// </summary>
        public LinkLabel Link(string aLabel, Action<LinkLabel> aStyler)
        {
            var link = Link(aLabel);
            if (aStyler != null)
            {
                aStyler(link);
            }
            return link;
        }

        public LinkLabel Link(string aLabel)
        {
            return new LinkLabel
            {
                Text = aLabel,
                Font = _linkFont,
                TextAlign = ContentAlignment.BottomLeft,
                Dock = DockStyle.Fill,
                AutoSize = true,
                Margin = Padding.Empty,
                Padding = LayoutConstants.TextBoxPadding
            };
        }

        /// <summary>
        /// Buttons keep the visual-style back colour and only horizontal padding, so their height
        /// comes from the caller or from the containing layout.
        /// </summary>
        public Button Button(string aLabel)
        {
            return new Button
            {
                Text = aLabel,
                Font = _buttonFont,
                TextAlign = ContentAlignment.MiddleCenter,
                UseVisualStyleBackColor = true,
                Margin = Padding.Empty,
                Padding = LayoutConstants.ButtonPadding,
            };
        }

        public Button Button(string aLabel, Action<Button> aStyler)
        {
            var button = Button(aLabel);
            aStyler(button);
            return button;
        }

        /// <summary>
        /// A normal button widened to LayoutConstants.MediumWidth, which is 125 pixels.
        /// </summary>
        public Button WideButton(string aLabel)
        {
            var button = Button(aLabel);
            button.Width = LayoutConstants.MediumWidth;
            return button;
        }

        public RadioButton RadioButton(string aLabel, Action<RadioButton> aStyler)
        {
            var button = RadioButton(aLabel);
            aStyler(button);
            return button;
        }

        public RadioButton RadioButton(string aLabel)
        {
            return new RadioButton
            {
                Text = aLabel,
                Font = _textFont,
                AutoSize = true,
            };
        }

        /// <summary>
        /// A plain CheckBox that needs no ServiceProvider, in contrast with CheckBox below.
        /// </summary>
        public CheckBox DefaultCheckBox(string aLabel)
        {
            return new CheckBox()
            {
                Font = _textFont,
                Text = aLabel,
                TextAlign = ContentAlignment.BottomLeft,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
        }

        /// <summary>
        /// Builds a CheckBoxEx from the ServiceProvider value at the time of the call, and uses the
        /// system flat style.
        /// </summary>
        public CheckBoxEx CheckBox(string aLabel)
        {
            return new CheckBoxEx(ServiceProvider)
            {
                Font = _textFont,
                Text = aLabel,
                Dock = DockStyle.Fill,
                FlatStyle = FlatStyle.System,
            };
        }

        /// <summary>
        /// With true the combo box is editable (DropDown); with the default false the user can only
        /// pick from the list (DropDownList).
        /// </summary>
        public ComboBox ComboBox(bool aIsDropDown = false)
        {
            var comboBox = new ComboBox
            {
                Font = _textFont,
                BackColor = Color.White,
                Dock = DockStyle.Fill,
                DropDownStyle = aIsDropDown ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.Standard
            };
            return comboBox;
        }

        /// <summary>
        /// Docked to the top with a 20-pixel bottom margin, so groups added one after another stack
        /// with a gap between them; the styler is optional.
        /// </summary>
        public GroupBox Group(string aLabel, Action<GroupBox> aStyler = null)
        {
            var gb = new GroupBox()
            {
                Text = aLabel,
                AutoSize = true,
                Padding = LayoutConstants.GroupPaddings,
                Dock = DockStyle.Top,
                Margin = new Padding(1, 3, 1, 20),
            };
            
            aStyler?.Invoke(gb);
            
            return gb;
        }

        /// <summary>
        /// Adds a single content control to a new group that has the default group styling.
        /// </summary>
        public GroupBox Group(string aLabel, Control aContent)
        {
            var result = Group(aLabel);
            result.Controls.Add(aContent);
            return result;
        }

        /// <summary>
        /// A fixed 6-pixel spacer column, the same width as LayoutConstants.EditorsColGap.
        /// </summary>
        public ColumnStyle ColumnGap()
        {
            return new ColumnStyle(SizeType.Absolute, 6);
        }

        public ColumnStyle ColumnFill()
        {
            return new ColumnStyle(SizeType.Percent, 100);
        }

        public ColumnStyle ColumnPercent(int percent)
        {
            return new ColumnStyle(SizeType.Percent, percent);
        }

        public ColumnStyle ColumnAuto()
        {
            return new ColumnStyle(SizeType.AutoSize);
        }

        public ColumnStyle Column(int width)
        {
            return new ColumnStyle(SizeType.Absolute, width);
        }

        /// <summary>
        /// Lays out a grid of editors. Each editor row gets a fixed row of EditorsRowHeight (25
        /// pixels), and a 4-pixel spacer row is inserted before every row after the first. For
        /// three editor rows the styles are 25,4,25,4,25 and the controls go to panel rows 0, 2 and
        /// 4, which is why rowInPanel is counted apart from editorRow.
        /// </summary>
        public TableLayoutPanel TableLayoutEditors(ColumnStyle[] colStyles, params Control[][] rows)
        {
            var panel = new TableLayoutPanel
            {
                RowCount = rows.Length,
                ColumnCount = colStyles.Length,
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                Font = _textFont
            };

            foreach (var colStyle in colStyles)
                panel.ColumnStyles.Add(colStyle);

            var rowInPanel = 0;
            for (var editorRow = 0; editorRow < rows.Length; editorRow++)
            {
                // A RowStyles count above zero means at least one editor row already exists, so
                // the spacer is never placed above the first row.
                if (panel.RowStyles.Count > 0)
                {
                    panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 4));
                    rowInPanel++;
                }

                panel.RowStyles.Add(new RowStyle(SizeType.Absolute, LayoutConstants.EditorsRowHeight));
                
                for (var col = 0; col < rows[editorRow].Length; col++)
                {
                    var child = rows[editorRow][col];
                    // A null cell leaves that column empty, which lets callers skip a cell while
                    // keeping the other columns aligned.
                    if (child == null)
                        continue;

                    // Every placed child is forced to fill its cell, which overrides any Dock the
                    // caller set.
                    child.Dock = DockStyle.Fill;

                    if (child is Label label)
                    {
                        label.Padding = new Padding(4, 4, 4, 6);
                        label.TextAlign = ContentAlignment.TopLeft;
                    }
                    else if (child is Button button)
                    {
                        button.Padding = new Padding(4, 0, 4, 0);
                        button.TextAlign = ContentAlignment.TopCenter;
                        // The 6-pixel gap goes only on the sides that face a neighbouring cell in
                        // this row's array. With three buttons, the first gets +6 on the right,
                        // the middle one gets +6 on both sides and the last gets +6 on the left.
                        if (col != 0)
                            button.Margin = new Padding(button.Margin.Left + LayoutConstants.EditorsColGap, button.Margin.Top, button.Margin.Right, button.Margin.Bottom);
                        if (col < rows[editorRow].Length-1)
                            button.Margin = new Padding(button.Margin.Left, button.Margin.Top, button.Margin.Right + LayoutConstants.EditorsColGap, button.Margin.Bottom);
                    }
                    else if (child is TextBox txt)
                    {
                        txt.Margin = new Padding(1);
                    }
                    else if (child is ComboBox combo)
                    {
                        combo.Margin = new Padding(1, 0, 1, 0);
                    }
                    panel.Controls.Add(child, col, rowInPanel);
                }
                rowInPanel++;
            }
            return panel;
        }

        /// <summary>
        /// A label styled as a section heading: it uses the 10-point title font, docks to the top
        /// and has 9 pixels of padding above and 14 below.
        /// </summary>
        public Label Header(string aContent)
        {
            return Label(aContent,
                label =>
                {
                    label.Dock = DockStyle.Top;
                    label.Font = TitleFont;
                    label.Padding = new Padding(0, 9, 0, 14);
                    label.Margin = Padding.Empty;
                });
        }

        /// <summary>
        /// Stacks controls in a single full-width column and picks each row's style from the
        /// control itself. A Panel with no children (including subclasses such as TableLayoutPanel)
        /// becomes only a fixed row of its own Height and is not added to the panel. A control
        /// docked Fill gets a 100% row, and when there are several such rows they share the
        /// remaining height. Any other control gets an AutoSize row.
        /// </summary>
        public TableLayoutPanel VStack(params Control[] rows)
        {
            var panel = new TableLayoutPanel
            {
                ColumnCount = 1,
                ColumnStyles = {new ColumnStyle{SizeType = SizeType.Percent, Width = 100}},
                Dock = DockStyle.Fill,
                AutoSize = false,
                RowCount = rows.Length,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                Font = _textFont
            };

            for (var i = 0; i < rows.Length; i++)
            {
                var r = rows[i];
                var rowAsPanel = r as Panel;
                // The Panel test is checked before Dock, so a childless Panel becomes a spacer row
                // whatever its Dock value.
                if (rowAsPanel != null && !r.HasChildren)
                {
                    panel.RowStyles.Add(new RowStyle(SizeType.Absolute, rowAsPanel.Height));
                }
                else if(r.Dock == DockStyle.Fill)
                {
                    panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                    panel.Controls.Add(r, 0, i);
                } 
                else
                {
                    panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    panel.Controls.Add(r, 0, i);
                }
            }

            return panel;
        }

        /// <summary>
        /// The styler is called without a null check and must not be null.
        /// </summary>
        public DataGridView DataGridView(object aDataSource, Action<DataGridView> aStyler)
        {
            var dataGridView = DataGridView(aDataSource);
            aStyler(dataGridView);
            return dataGridView;
        }

        /// <summary>
        /// Rows take their height from LayoutConstants.DefaultRowHeight (25 pixels) through the row
        /// template, and the data source is bound as soon as the grid is created.
        /// </summary>
        public DataGridView DataGridView(object aDataSource)
        {
            return new DataGridView
            {
                BackgroundColor = SystemColors.ControlLight,
                BorderStyle = BorderStyle.None,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                DataSource = aDataSource,
                Dock = DockStyle.Fill,
                RowTemplate = new DataGridViewRow { Height = LayoutConstants.DefaultRowHeight },
                Font = _textFont
            };
        }

        // panel to do gaps with size of gap
        public Control RowGap()
        {
            // It has no children, so VStack turns it into a 6-pixel fixed row and does not add the
            // panel itself.
            return new Panel {Height = 6};
        }

        public Control HorizontalSplitter()
        {
            // The splitter fills its cell with the border colour, so its thickness is set by the
            // row or container that holds it.
            return new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = ButtonsPanelToBorderColor,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
        }

    }
}
