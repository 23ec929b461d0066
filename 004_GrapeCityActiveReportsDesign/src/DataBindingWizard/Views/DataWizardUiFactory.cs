/*
 * Builds the WinForms controls and layout styles used by the data binding wizard's views, so that
 * every view gets the same fonts, docking, margins and padding. Most members are static factories
 * that return a new, already configured control. Overloads that take a callback or an accessible
 * name first call the plain factory and then apply their extra settings, so a callback can
 * override any default. The table helpers compose those controls into TableLayoutPanels:
 * fixed-height editor grids, single-column stacks, and panels whose controls are placed at given
 * cells. An instance holds a service provider, which it passes to CheckBoxEx and to a
 * ControlRendering that it creates lazily and whose Colors it exposes.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.Controls;
using GrapeCity.ActiveReports.Viewer.Win;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class DataWizardUiFactory
	{
		private static readonly Font _labelFont = DefaultFontFactory.ApplicationDefaultFont;
		/// <summary>
		/// Title text uses the application default font family at 10 points. The other fonts reuse
		/// the default font object itself.
		/// </summary>
		private static readonly Font _titleFont = new Font(DefaultFontFactory.ApplicationDefaultFont.FontFamily, 10f);
		private static readonly Font _textFont = DefaultFontFactory.ApplicationDefaultFont;
		private static readonly Font _buttonFont = DefaultFontFactory.ApplicationDefaultFont;
		private static readonly Font _linkFont = DefaultFontFactory.ApplicationDefaultFont;
		private ControlRendering _controlRendering;
		/// <summary>
		/// FocusedTextBox and ComboBox(focused: true) assign this name together with TabIndex 0,
		/// which marks the control meant to receive focus first.
		/// </summary>
		public const string FocusedControlName = "DefaultFocus";
		public const int DefaultItemsPanelWidth = 230;
		public const int UpDownButtonsPanelWidth = 40;
		public const int ComboBoxWidthWide = 360;
		public const int DataRegionSelectorItemHeight = 400;
		public const int DataRegionSelectorMargin = 15;
		public static readonly Size DefaultAdvancedSize = new Size(514, 422);

		public static Color ValidBorderColor { get; set; } = ViewSettings.DefaultTextBoxValidBorderColor;

		public static Color InvalidBorderColor { get; set; } = ViewSettings.DefaultTextBoxInvalidBorderColor;

		public static Color ValidBackgroundColor { get; set; } = ViewSettings.DefaultTextBoxValidBackgroundColor;

		public static Color InvalidBackgroundColor { get; set; } = ViewSettings.DefaultTextBoxInvalidBackgroundColor;

		public static Color ButtonsPanelBackColor = Color.FromArgb(238, 238, 238);

		public static Color ButtonsPanelToBorderColor = Color.FromArgb(223, 223, 223);

		public static Color DataRegionSelectorItemColor = Color.FromArgb(236, 237, 237);

		public static Font TextFont { get { return _textFont; } }

		public static Font TitleFont { get { return _titleFont; } }

		public static Padding DefaultMargin { get; set; } = ViewSettings.DefaultMargin;

		/// <summary>
		/// Keeps the left and right values of ViewSettings.DefaultMargin and zeroes top and bottom.
		/// </summary>
		public static Padding DefaultInternalMargin { get; set; } = new Padding(
			ViewSettings.DefaultMargin.Left,
			0,
			ViewSettings.DefaultMargin.Right,
			0);

		/// <summary>
		/// Nothing here assigns this, so it stays 0 unless set elsewhere. TableLayoutEditors uses
		/// it as the vertical padding of buttons and the vertical margin of combo boxes.
		/// </summary>
		public static int DefaultMarginValue { get; set; }

		public IServiceProvider ServiceProvider { get; }

		public ControlColors Colors
		{
			get
			{
				return ControlRendering.Colors;
			}
		}

		private ControlRendering ControlRendering
		{
			get
			{
				// Built on first access to Colors with this factory's ServiceProvider, then reused
				// for the life of the instance.
				return _controlRendering ??= new ControlRendering(ServiceProvider, null);
			}
		}

		public DataWizardUiFactory(IServiceProvider serviceProvider)
		{
			ServiceProvider = serviceProvider;
		}

		public CheckBoxEx CheckBox(string text)
		{
			// Instance shortcut that supplies the service provider given to the constructor.
			return CheckBox(text, ServiceProvider);
		}

		public static CheckBoxEx CheckBox(string text, IServiceProvider serviceProvider)
		{
			return new CheckBoxEx(serviceProvider)
			{
				Font = _textFont,
				Text = text,
				Dock = DockStyle.Fill,
				FlatStyle = FlatStyle.System
			};
		}

		/// <summary>
		/// Creates and configures new Label
		/// </summary>
		public static Label Label(string text, Action<Label> setProperties)
		{
			// Defaults are set before setProperties runs, so the callback wins. Unlike Link, this
			// overload calls the callback directly, so it must not be null.
			var l = Label(text);
			setProperties(l);
			return l;
		}

		public static PictureBox PictureBox()
		{
			return new PictureBox
			{
				Dock = DockStyle.Fill
			};
		}

		public static ProgressBar ProgressBar()
		{
			return new ProgressBar
			{
				Dock = DockStyle.Fill
			};
		}

		public static ListBox ListBox(string displayName = "", bool horizontalScrollbar = false, bool preventFlickering = false)
		{
			// IntegralHeight false lets the docked list fill its cell exactly instead of shrinking
			// to a whole number of items.
			var listbox = new ListBox
			{
				IntegralHeight = false,
				DisplayMember = displayName,
				Dock = DockStyle.Fill,
				HorizontalScrollbar = horizontalScrollbar
			};
			// When preventFlickering is set, the list is repainted synchronously through Update
			// whenever it loses focus.
			if (preventFlickering)
				listbox.Leave += (a, b) => listbox.Update();
			return listbox;
		}

		/// <summary>
		/// Creates and configures new Label
		/// </summary>
		public static Label Label(string text)
		{
			return new Label
			{
				Font = _labelFont,
				Text = text,
				TextAlign = ContentAlignment.BottomLeft,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				AutoSize = true,
				Padding = ViewSettings.LabelPadding
			};
		}

		public static TextBox FocusedTextBox(Action<TextBox> setProperties = null, bool verticalScrollbar = false)
		{
			var textBox = TextBox(verticalScrollbar);
			// Name and TabIndex are set before the callback, so setProperties can still change
			// them.
			textBox.Name = FocusedControlName;
			textBox.TabIndex = 0;
			setProperties?.Invoke(textBox);
			return textBox;
		}

		public static TextBox FocusedTextBox(string accessibleName, Action<TextBox> setProperties = null, bool verticalScrollbar = false)
		{
			var tb = FocusedTextBox(setProperties, verticalScrollbar);
			tb.AccessibleName = accessibleName;
			return tb;
		}

		public static TextBox TextBox(Action<TextBox> setProperties, bool verticalScrollbar = false)
		{
			// The local named font holds the new TextBox, not a Font.
			var font = TextBox(verticalScrollbar);
			setProperties(font);
			return font;
		}

		public static TextBox TextBox(string accessibleName, Action<TextBox> setProperties, bool verticalScrollbar = false)
		{
			var tb = TextBox(setProperties, verticalScrollbar);
			tb.AccessibleName = accessibleName;
			return tb;
		}

		public static TextBox TextBox(bool verticalScrollbar = false)
		{
			// Multiline lets the box take any height from its layout rather than from its font.
			// WordWrap false keeps each line unbroken.
			var textBox = new TextBox
			{
				Margin = Padding.Empty,
				Padding = ViewSettings.TextBoxPadding,
				Font = _textFont,
				Multiline = true,
				WordWrap = false,
			};
			// With verticalScrollbar, the scrollbar is not shown permanently; the handler turns it
			// on or off as the text changes.
			if (verticalScrollbar)
				textBox.TextChanged += Textbox_TextChanged;
			return textBox;
		}

		public static TextBox TextBox(string accessibleName, bool verticalScrollbar = false)
		{
			var tb = TextBox(verticalScrollbar);
			tb.AccessibleName = accessibleName;
			return tb;
		}

		/// <summary>
		/// Measures the text right away, then applies the ScrollBars change in a call posted
		/// through BeginInvoke, outside the current TextChanged handling. For example, text
		/// measuring 60 px high in a 25 px box gets ScrollBars.Vertical; once it shrinks back to 20
		/// px it gets ScrollBars.None. The property is written only when the value actually
		/// changes.
		/// </summary>
		private static void Textbox_TextChanged(object sender, EventArgs e)
		{
			if (sender is not TextBox textBox)
				return;
			var sz = GetTextDimensions(textBox);
			textBox.BeginInvoke(new Action(() =>
			{
				var sb = sz.Height > textBox.Height ? ScrollBars.Vertical : ScrollBars.None;
				if (textBox.ScrollBars != sb)
					textBox.ScrollBars = sb;
			}));
		}

		/// <summary>
		/// Returns Size.Empty for a null box. Otherwise the text is measured with GDI+, wrapped at
		/// the box's current width, and each side is rounded up; a measurement of 120.3 by 15.2
		/// becomes 121 by 16.
		/// </summary>
		public static Size GetTextDimensions(TextBox textBox)
		{
			if (textBox == null)
				return Size.Empty;

			var font = textBox.Font;
			var text = textBox.Text;
			var width = textBox.Width;

			using var graphics = textBox.CreateGraphics();
			var size = graphics.MeasureString(text, font, width);
			return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
		}

		/// <summary>
		/// Creates and configures new LinkLabel
		/// </summary>
		public static LinkLabel Link(string text, Action<LinkLabel> configure)
		{
			var label = Link(text);
			// A null configure is allowed here and simply skipped.
			configure?.Invoke(label);
			return label;
		}

		public static LinkLabel Link(string text)
		{
			// Uses the text box padding rather than the label padding, so a link lines up with
			// adjacent text boxes.
			return new LinkLabel
			{
				Text = text,
				Font = _linkFont,
				TextAlign = ContentAlignment.BottomLeft,
				Dock = DockStyle.Fill,
				AutoSize = true,
				Margin = Padding.Empty,
				Padding = ViewSettings.TextBoxPadding
			};
		}

		public static Button Button(string text)
		{
			return new Button
			{
				Text = text,
				Font = _buttonFont,
				TextAlign = ContentAlignment.MiddleCenter,
				// No image: the caption alone. Mono lays an overlaid caption 4 px in from each edge and drops a line that
				// does not fit whole, so the wizard's 22 px high buttons would show none; beside an image it takes its own height.
				TextImageRelation = TextImageRelation.ImageBeforeText,
				UseVisualStyleBackColor = true,
				Margin = Padding.Empty,
				Padding = ViewSettings.ButtonPadding
			};
		}

		public static Button Button(string text, Action<Button> configure)
		{
			var button = Button(text);
			configure(button);
			return button;
		}

		public static Button WideButton(string text)
		{
			var button = Button(text);
			// The fixed 125 px width only holds where the parent does not resize the button;
			// TableLayoutEditors, for example, docks every control to Fill.
			button.Width = 125;
			return button;
		}

		public static RadioButton RadioButton(string text, Action<RadioButton> setup)
		{
			var c = RadioButton(text);
			setup(c);
			return c;
		}

		public static RadioButton RadioButton(string text)
		{
			return new RadioButton
			{
				Text = text,
				Font = _textFont,
				AutoSize = true,
			};
		}

		public static CheckBox DefaultCheckBox(string text, DockStyle dockStyle = DockStyle.Fill)
		{
			// A plain CheckBox that needs no service provider, unlike the CheckBoxEx produced by
			// CheckBox.
			return new CheckBox
			{
				Font = _textFont,
				Text = text,
				TextAlign = ContentAlignment.BottomLeft,
				AutoSize = true,
				Dock = dockStyle
			};
		}

		public static CheckedListBox CheckedListBox(bool checkOnClick = false, bool horizontalScrollbar = false)
		{
			// Anchor and Dock exclude each other in WinForms and Dock is assigned last, so the
			// control ends up docked to Fill.
			return new CheckedListBox
			{
				Font = _textFont,
				Anchor = AnchorStyles.Top,
				Dock = DockStyle.Fill,
				CheckOnClick = checkOnClick,
				HorizontalScrollbar = horizontalScrollbar
			};
		}

		public static ComboBox ComboBox(bool formattingEnabled = false, bool focused = false)
		{
			var comboBox = new ComboBox
			{
				Font = _textFont,
				BackColor = Color.White,
				Dock = DockStyle.Fill,
				DropDownStyle = formattingEnabled ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList,
				FormattingEnabled = formattingEnabled,
				FlatStyle = FlatStyle.Standard
			};
			if (focused)
			{
				comboBox.Name = FocusedControlName;
				comboBox.TabIndex = 0;
			}
			return comboBox;
		}

		public static GroupBox Group(string title, Action<GroupBox> config = null)
		{
			// AutoSize lets the group grow to fit its content, and the 20 px bottom margin
			// separates groups stacked with Dock Top. config runs last, so it can override these
			// values.
			var gb = new GroupBox
			{
				Text = title,
				AutoSize = true,
				Padding = ViewSettings.GroupPaddings,
				Dock = DockStyle.Top,
				Margin = new Padding(1, 3, 1, 20)
			};
			config?.Invoke(gb);
			return gb;
		}

		public static GroupBox Group(string title, Control ctrl)
		{
			var gb = Group(title);
			// The added control keeps its own Dock setting, which decides where it sits inside the
			// group.
			gb.Controls.Add(ctrl);
			return gb;
		}

		public static ColumnStyle ColumnGap()
		{
			return new ColumnStyle(SizeType.Absolute, 6);
		}

		public static ColumnStyle ColumnFill()
		{
			return new ColumnStyle(SizeType.Percent, 100);
		}

		public static ColumnStyle ColumnPercent(float width)
		{
			return new ColumnStyle(SizeType.Percent, width);
		}

		public static ColumnStyle ColumnAuto()
		{
			return new ColumnStyle(SizeType.AutoSize);
		}

		public static ColumnStyle Column(int widthPx)
		{
			return new ColumnStyle(SizeType.Absolute, widthPx);
		}

		public static RowStyle RowFill()
		{
			return new RowStyle(SizeType.Percent, 100);
		}

		public static RowStyle RowPercent(int height)
		{
			// Percent rows share whatever height the absolute and auto rows leave over, so two
			// RowPercent(50) rows split it evenly.
			return new RowStyle(SizeType.Percent, height);
		}

		public static RowStyle RowAuto()
		{
			return new RowStyle(SizeType.AutoSize);
		}

		public static RowStyle Row(int heightPx)
		{
			return new RowStyle(SizeType.Absolute, heightPx);
		}

		/// <summary>
		/// Each editor row gets a 25 px absolute layout row, and every editor row after the first
		/// is preceded by a 4 px gap row. rowsCount tracks the real layout row index. With three
		/// editor rows, the controls land in layout rows 0, 2 and 4, and the gaps are rows 1 and 3.
		/// </summary>
		public static TableLayoutPanel TableLayoutEditors(ColumnStyle[] columnStyles, params Control[][] controls)
		{
			var layout = new TableLayoutPanel
			{
				RowCount = controls.Length,
				ColumnCount = columnStyles.Length,
				Dock = DockStyle.Top,
				AutoSize = true,
				Padding = Padding.Empty,
				Margin = Padding.Empty,
				Font = _textFont
			};

			foreach (var style in columnStyles)
				layout.ColumnStyles.Add(style);
			int rowsCount = 0;
			for (var rowNumber = 0; rowNumber < controls.Length; rowNumber++)
			{
				// A new panel has no row styles, so the gap is skipped for the first editor row
				// only.
				if (layout.RowStyles.Count > 0)
				{
					layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 4));
					rowsCount++; // gap
				}
				layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
				for (var columnNumber = 0; columnNumber < controls[rowNumber].Length; columnNumber++)
				{
					var ctrl = controls[rowNumber][columnNumber];
					// A null entry leaves its cell empty while the column index still advances,
					// which lets a row skip a column.
					if (ctrl == null) continue;
					ctrl.Dock = DockStyle.Fill;
					switch (ctrl)
					{
						case Label label:
							label.TextAlign = ContentAlignment.TopLeft;
							break;
						case Button button:
							button.Padding = new Padding(4, DefaultMarginValue, 4, DefaultMarginValue);
							button.TextAlign = ContentAlignment.TopCenter;
							// Buttons gain 6 px on each side that faces another cell. In a row of
							// three, the middle button gets both extra margins and each outer
							// button gets one.
							if (columnNumber != 0)
								button.Margin = new Padding(button.Margin.Left + 6, button.Margin.Top, button.Margin.Right, button.Margin.Bottom);
							if (columnNumber < controls[rowNumber].Length - 1)
								button.Margin = new Padding(button.Margin.Left, button.Margin.Top, button.Margin.Right + 6, button.Margin.Bottom);
							break;
						case TextBox textBox:
							textBox.Margin = new Padding(1);
							break;
						case ComboBox combobox:
							combobox.Margin = new Padding(1, DefaultMarginValue, 1, DefaultMarginValue);
							break;
					}

					layout.Controls.Add(ctrl, columnNumber, rowsCount);
				}
				rowsCount++;
			}
			return layout;
		}

		public static Label Header(string text)
		{
			// A top-docked label in the 10 point title font, with 9 px of padding above and 14 px
			// below.
			return Label(text, l =>
			{
				l.Dock = DockStyle.Top;
				l.Font = TitleFont;
				l.Padding = new Padding(0, 9, 0, 14);
				l.Margin = Padding.Empty;
			});
		}

		public static TableLayoutPanel VStack(params Control[] controls)
		{
			return SetControlsToVStack(DefaultTableLayout(), controls);
		}

		public static TableLayoutPanel DefaultTableLayout()
		{
			return SetDefaultTableLayoutSettings(new TableLayoutPanel());
		}

		public static TableLayoutPanel DefaultTableLayout(int columnCount, Func<int, RowStyle> getRowStyle, Action<TableLayoutColumnStyleCollection> setColumnProperties, params (Control control, int columnPostion, int rowPosition)[] controls)
		{
			return SetControlsToTableLayout(DefaultTableLayout(), columnCount, getRowStyle, setColumnProperties, controls);
		}

		private static TableLayoutPanel SetControlsToTableLayout(TableLayoutPanel panel, int columnCount, Func<int, RowStyle> getRowStyle, Action<TableLayoutColumnStyleCollection> setColumnProperties, params (Control control, int columnPostion, int rowPosition)[] controls)
		{
			panel.ColumnCount = columnCount;
			// The callback receives the panel's ColumnStyles collection and must fill it; it is
			// not checked for null.
			setColumnProperties(panel.ColumnStyles);
			for (int i = 0; i < controls.Length; i++)
			{
				var control = controls[i].control;
				var columnPosition = controls[i].columnPostion;
				var rowPosition = controls[i].rowPosition;
				// A row style is appended only when the control's row is not yet covered, so the
				// controls are expected in row order without skipped rows. For rows 0, 0, 1, the
				// first control adds a style from getRowStyle(0), the second adds none, and the
				// third adds one from getRowStyle(1).
				if (panel.RowStyles.Count <= rowPosition)
					panel.RowStyles.Add(getRowStyle(rowPosition));
				panel.Controls.Add(control, columnPosition, rowPosition);
			}
			return panel;
		}

		private static TableLayoutPanel SetDefaultTableLayoutSettings(TableLayoutPanel source)
		{
			// With Dock Fill and AutoSize off, the panel takes its parent's space instead of
			// sizing itself to its content.
			source.Dock = DockStyle.Fill;
			source.AutoSize = false;
			source.Margin = Padding.Empty;
			source.Padding = Padding.Empty;
			source.Font = _textFont;
			return source;
		}

		public static ColumnStyle DefaultColumnStyle => new(SizeType.Percent, 100);

		public static RowStyle DefaultRowStyle => new(SizeType.AutoSize);

		/// <summary>
		/// A childless Panel is not added to the stack. It only produces an absolute row of its own
		/// Height, leaving its row empty as a spacer. Fill-docked controls get a 100 percent row,
		/// and several of them split the remaining height evenly; every other control gets an
		/// AutoSize row. VStack(Header(...), RowGap(), grid) gives an auto row, a 6 px gap, then a
		/// row filling the rest.
		/// </summary>
		private static TableLayoutPanel SetControlsToVStack(TableLayoutPanel panel, params Control[] controls)
		{
			panel.RowCount = controls.Length;
			panel.ColumnCount = 1;
			panel.ColumnStyles.Add(new ColumnStyle { SizeType = SizeType.Percent, Width = 100 });
			for (int i = 0; i < controls.Length; i++)
			{
				var control = controls[i];
				//use height of empty panels as manual spacer
				if (control is Panel spacer && !control.HasChildren)
					panel.RowStyles.Add(new RowStyle(SizeType.Absolute, spacer.Height));
				else
				{
					panel.RowStyles.Add(control.Dock == DockStyle.Fill ? new RowStyle(SizeType.Percent, 100) : new RowStyle(SizeType.AutoSize));
					panel.Controls.Add(control, 0, i);
				}
			}

			return panel;
		}

		public static DataGridView DataGridView(object dataSource, Action<DataGridView> setProperties)
		{
			var dataGridView = DataGridView(dataSource);
			setProperties(dataGridView);

			return dataGridView;
		}

		public static DataGridView DataGridView(object dataSource)
		{
			// The 25 px row template matches the height of the editor rows in TableLayoutEditors.
			return new DataGridView
			{
				BackgroundColor = SystemColors.ControlLight,
				BorderStyle = BorderStyle.None,
				ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
				DataSource = dataSource,
				Dock = DockStyle.Fill,
				RowTemplate = new DataGridViewRow
				{
					Height = 25
				},
				Font = _textFont
			};
		}

		public static Control RowGap(int height = 0)
		{
			// A height of 0 means the default of 6 px. The panel is empty, so SetControlsToVStack
			// turns it into a spacer row of that height.
			return new Panel { Height = (height == 0 ? 6 : height) };
		}

		public static Control HorizontalSplitter()
		{
			// The line's thickness comes from the cell it is placed in. Because it has no
			// children, VStack would treat it as a spacer and leave it out, so its colour only
			// shows in other layouts.
			return new Panel
			{
				Dock = DockStyle.Fill,
				BackColor = DataWizardUiFactory.ButtonsPanelToBorderColor,
				Padding = Padding.Empty,
				Margin = Padding.Empty		
			};
		}

		public static PictureBox IconAtWideClickablePanel(Image image)
		{
			// MaximumSize stops the anchors from stretching the icon beyond 34 by 39, and
			// CenterImage shows the image unscaled in the middle.
			return new PictureBox
			{
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left,
				Margin = new Padding(7),
				Size = new Size(34, 39),
				MaximumSize = new Size(34, 39),
				SizeMode = PictureBoxSizeMode.CenterImage,
				Image = image
			};
		}

		public static Panel Panel(bool autoScroll = true)
		{
			return new ScrollablePanel
			{
				Dock = DockStyle.Fill,
				AutoScroll = autoScroll,
				AutoSize = false,
				BorderStyle = BorderStyle.FixedSingle,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Font = _textFont,
			};
		}
		
		/// <summary>
		/// The percent rows above and below share the leftover height equally, which centres the
		/// auto-sized title, description and optional hint rows vertically. The icon sits in column
		/// 0, spanning rows 0 to 3, and the text goes in the filling column 1.
		/// </summary>
		public static TableLayoutPanel WideClickablePanelWithIcon(string caption, string description, Image image, WizardButtonHint? hint = null)
		{
			var icon = IconAtWideClickablePanel(image);
			var panel = new TableLayoutPanel
			{
				Dock = DockStyle.Fill,
				RowStyles = { RowPercent(50), RowAuto(), RowAuto(), RowAuto(), RowPercent(50), },
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				ColumnStyles = { ColumnAuto(), ColumnFill() },
				BackColor = Color.Transparent
			};

			var title = Label(caption, x =>
			{
				// Each call creates a new bold Font from the shared text font.
				x.Font = new Font(TextFont, FontStyle.Bold);
				x.Dock = DockStyle.Fill;
				x.AutoEllipsis = true;
				x.TabStop = false;
			});

			var desc = Label(description, x =>
			{
				x.Dock = DockStyle.Fill;
				x.AutoEllipsis = true;
				x.TabStop = false;
			});

			panel.Controls.Add(icon, 0, 0);
			panel.SetRowSpan(icon, 4);
			panel.Controls.Add(title, 1, 1);
			panel.Controls.Add(desc, 1, 2);

			// A missing hint or blank hint text skips the link row entirely.
			if (!string.IsNullOrWhiteSpace(hint?.Hint))
			{
				var link = Link(hint?.Hint, x =>
				{
					// The hint is drawn 2 points smaller than the text font. Links[0] is the
					// default link LinkLabel creates over the whole text; here it is narrowed to
					// the given start and length and carries the hint's link as its data.
					x.Font = new Font(TextFont.FontFamily, TextFont.Size - 2);
					x.Dock = DockStyle.Top;
					x.TabStop = false;
					x.Links[0].LinkData = hint?.Link;
					x.Links[0].Start = hint?.StartOfLinkName ?? 0;
					x.Links[0].Length = hint?.LengthOfLinkName ?? 0;
				});
				panel.Controls.Add(link, 1, 3);
			}

			return panel;
		}
	}
}
