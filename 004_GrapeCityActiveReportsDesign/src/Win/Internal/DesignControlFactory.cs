/*
 * Builds preconfigured WinForms controls and TableLayoutPanel row and column styles for designer
 * dialogs, applying the shared static fonts, docking and LayoutConstants paddings. Most overloads
 * chain: a base overload creates the control with defaults, and a richer one then runs a caller
 * callback or sets an accessible name, so caller settings win over the defaults.
 * TableLayoutEditors, VStack and DefaultTableLayout place given controls into grids, adding row
 * styles as controls arrive. The instance side only keeps a service provider, used for CheckBoxEx
 * and for a lazily created ControlRendering that exposes Colors.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Nearly every member is static; an instance is needed only for the CheckBox overload that
	/// uses ServiceProvider and for Colors.
	/// </summary>
	internal class DesignControlFactory
	{
		/// <summary>
		/// Stays null until ControlRendering is first read, then holds the one instance reused by
		/// later reads.
		/// </summary>
		private ControlRendering _controlRendering;

		/// <summary>
		/// FocusedTextBox and ComboBox(focused: true) write the same literal directly rather than
		/// reading this constant, so editing it changes neither.
		/// </summary>
		public const string FocusedControlName = "DefaultFocus";

		public const int DefaultItemsPanelWidth = 230;

		public const int UpDownButtonsPanelWidth = 40;

		public const int ComboBoxWidthWide = 360;

		public const int DataRegionSelectorItemHeight = 400;

		public const int DataRegionSelectorMargin = 15;

		private static readonly Font _labelFont;

		private static readonly Font _titleFont;

		private static readonly Font _textFont;

		private static readonly Font _buttonFont;

		private static readonly Font _linkFont;

		public static readonly Size DefaultAdvancedSize;

		public static Font TextFont => _textFont;

		public static Font TitleFont => _titleFont;

		public static Color ValidBorderColor { get; set; }

		public static Color InvalidBorderColor { get; set; }

		public static Color ValidBackgroundColor { get; set; }

		public static Color InvalidBackgroundColor { get; set; }

		public static Padding DefaultMargin { get; set; }

		public static Padding DefaultInternalMargin { get; set; }

		/// <summary>
		/// TableLayoutEditors reads this for button top and bottom padding and for combo box
		/// vertical margins; it is 0 until something sets it.
		/// </summary>
		public static int DefaultMarginValue { get; set; }

		public IServiceProvider ServiceProvider { get; }

		public ControlColors Colors => ControlRendering.Colors;

		/// <summary>
		/// The first read creates the renderer from ServiceProvider with a null second argument,
		/// and later reads return the cached instance.
		/// </summary>
		private ControlRendering ControlRendering => _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));

		public static Color ButtonsPanelBackColor;

		/// <summary>
		/// HorizontalSplitter copies this color when it creates a panel, so changing it later does
		/// not recolor splitters that already exist.
		/// </summary>
		public static Color ButtonsPanelToBorderColor;

		public static Color DataRegionSelectorItemColor;

		public DesignControlFactory(IServiceProvider serviceProvider)
		{
			ServiceProvider = serviceProvider;
		}

		public CheckBoxEx CheckBox(string text)
		{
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
		/// setProperties is invoked without a null check, so passing null throws
		/// NullReferenceException; the Link overload, by contrast, accepts a null callback.
		/// </summary>
		public static Label Label(string text, Action<Label> setProperties)
		{
			Label label = Label(text);
			setProperties(label);
			return label;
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

		/// <summary>
		/// IntegralHeight is false so the docked list fills its cell exactly instead of snapping
		/// its height to whole items.
		/// </summary>
		public static ListBox ListBox(string displayName = "", bool horizontalScrollbar = false, bool preventFlickering = false)
		{
			ListBox listbox = new ListBox
			{
				IntegralHeight = false,
				DisplayMember = displayName,
				Dock = DockStyle.Fill,
				HorizontalScrollbar = horizontalScrollbar
			};
			if (preventFlickering)
			{
				// On Leave, Update forces the pending invalidated area to repaint at once; the
				// handler captures this list box in a closure.
				listbox.Leave += delegate
				{
					listbox.Update();
				};
			}
			return listbox;
		}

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
				Padding = LayoutConstants.LabelPadding
			};
		}

		/// <summary>
		/// Name and TabIndex are set before setProperties runs, so the callback can still override
		/// either of them.
		/// </summary>
		public static TextBox FocusedTextBox(Action<TextBox> setProperties = null, bool verticalScrollbar = false)
		{
			TextBox textBox = TextBox(verticalScrollbar);
			textBox.Name = "DefaultFocus";
			textBox.TabIndex = 0;
			setProperties?.Invoke(textBox);
			return textBox;
		}

		/// <summary>
		/// The accessible name is applied after the callback, so it replaces any AccessibleName
		/// that setProperties assigned.
		/// </summary>
		public static TextBox FocusedTextBox(string accessibleName, Action<TextBox> setProperties = null, bool verticalScrollbar = false)
		{
			TextBox textBox = FocusedTextBox(setProperties, verticalScrollbar);
			textBox.AccessibleName = accessibleName;
			return textBox;
		}

		public static TextBox TextBox(Action<TextBox> setProperties, bool verticalScrollbar = false)
		{
			TextBox textBox = TextBox(verticalScrollbar);
			setProperties(textBox);
			return textBox;
		}

		public static TextBox TextBox(string accessibleName, Action<TextBox> setProperties, bool verticalScrollbar = false)
		{
			TextBox textBox = TextBox(setProperties, verticalScrollbar);
			textBox.AccessibleName = accessibleName;
			return textBox;
		}

		public static TextBox TextBox(bool verticalScrollbar = false)
		{
			TextBox textBox = new TextBox
			{
				Margin = Padding.Empty,
				Padding = LayoutConstants.TextBoxPadding,
				Font = _textFont,
				Multiline = true,
				WordWrap = false
			};
			// The scroll bar handler is attached only on request; otherwise ScrollBars keeps the
			// TextBox default and never changes with the text.
			if (verticalScrollbar)
			{
				textBox.TextChanged += Textbox_TextChanged;
			}
			return textBox;
		}

		public static TextBox TextBox(string accessibleName, bool verticalScrollbar = false)
		{
			TextBox textBox = TextBox(verticalScrollbar);
			textBox.AccessibleName = accessibleName;
			return textBox;
		}

		/// <summary>
		/// The text size is measured right away, but the ScrollBars change is queued with
		/// BeginInvoke, so it runs after the current TextChanged handling has finished.
		/// </summary>
		private static void Textbox_TextChanged(object sender, System.EventArgs e)
		{
			if (!(sender is TextBox textBox))
			{
				return;
			}
			Size sz = GetTextDimensions(textBox);
			textBox.BeginInvoke((MethodInvoker)delegate
			{
				// Example: text measuring 60 px high in a 40 px tall box turns the vertical bar
				// on; once it shrinks to 30 px the bar is removed again.
				ScrollBars scrollBars = ((sz.Height > textBox.Height) ? ScrollBars.Vertical : ScrollBars.None);
				// Assigns only when the value differs, so repeated edits that keep the same need
				// leave the property untouched.
				if (textBox.ScrollBars != scrollBars)
				{
					textBox.ScrollBars = scrollBars;
				}
			});
		}

		/// <summary>
		/// Returns Size.Empty for null; otherwise MeasureString wraps the text at the box's current
		/// width, and each dimension is rounded up, so 12.2 by 30.01 becomes 13 by 31.
		/// </summary>
		public static Size GetTextDimensions(TextBox textBox)
		{
			if (textBox == null)
			{
				return Size.Empty;
			}
			Font font = textBox.Font;
			string text = textBox.Text;
			int width = textBox.Width;
			using Graphics graphics = textBox.CreateGraphics();
			SizeF sizeF = graphics.MeasureString(text, font, width);
			return new Size((int)System.Math.Ceiling(sizeF.Width), (int)System.Math.Ceiling(sizeF.Height));
		}

		public static LinkLabel Link(string text, Action<LinkLabel> configure)
		{
			LinkLabel linkLabel = Link(text);
			configure?.Invoke(linkLabel);
			return linkLabel;
		}

		public static LinkLabel Link(string text)
		{
			return new LinkLabel
			{
				Text = text,
				Font = _linkFont,
				TextAlign = ContentAlignment.BottomLeft,
				Dock = DockStyle.Fill,
				AutoSize = true,
				Margin = Padding.Empty,
				Padding = LayoutConstants.TextBoxPadding
			};
		}

		/// <summary>
		/// No Dock is set, unlike most controls here, so the button keeps its own size unless a
		/// layout helper docks it.
		/// </summary>
		public static Button Button(string text)
		{
			return new Button
			{
				Text = text,
				Font = _buttonFont,
				TextAlign = ContentAlignment.MiddleCenter,
				UseVisualStyleBackColor = true,
				Margin = Padding.Empty,
				Padding = LayoutConstants.ButtonPadding
			};
		}

		public static Button Button(string text, Action<Button> configure)
		{
			Button button = Button(text);
			configure(button);
			return button;
		}

		public static Button WideButton(string text)
		{
			Button button = Button(text);
			// A fixed 125 px width replaces the default button width.
			button.Width = 125;
			return button;
		}

		public static RadioButton RadioButton(string text, Action<RadioButton> setup)
		{
			RadioButton radioButton = RadioButton(text);
			setup(radioButton);
			return radioButton;
		}

		public static RadioButton RadioButton(string text)
		{
			RadioButton radioButton = new RadioButton();
			radioButton.Text = text;
			radioButton.Font = _textFont;
			radioButton.AutoSize = true;
			return radioButton;
		}

		/// <summary>
		/// Unlike CheckBox, this creates a plain WinForms CheckBox that needs no service provider,
		/// and the caller chooses the docking.
		/// </summary>
		public static CheckBox DefaultCheckBox(string text, DockStyle dockStyle = DockStyle.Fill)
		{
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
			ComboBox comboBox = new ComboBox
			{
				Font = _textFont,
				BackColor = Color.White,
				Dock = DockStyle.Fill,
				DropDownStyle = (formattingEnabled ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList),
				FormattingEnabled = formattingEnabled,
				FlatStyle = FlatStyle.Standard
			};
			if (focused)
			{
				comboBox.Name = "DefaultFocus";
				comboBox.TabIndex = 0;
			}
			return comboBox;
		}

		/// <summary>
		/// The group sizes itself to its content and docks to the top; the 20 px bottom margin
		/// separates stacked groups, and config runs last when it is given.
		/// </summary>
		public static GroupBox Group(string title, Action<GroupBox> config = null)
		{
			GroupBox groupBox = new GroupBox
			{
				Text = title,
				AutoSize = true,
				Padding = LayoutConstants.GroupPaddings,
				Dock = DockStyle.Top,
				Margin = new Padding(1, 3, 1, 20)
			};
			if (config != null)
			{
				config(groupBox);
			}
			return groupBox;
		}

		/// <summary>
		/// The child is added with whatever Dock it already has; nothing here sizes it.
		/// </summary>
		public static GroupBox Group(string title, Control ctrl)
		{
			GroupBox groupBox = Group(title);
			groupBox.Controls.Add(ctrl);
			return groupBox;
		}

		public static ColumnStyle ColumnGap()
		{
			return new ColumnStyle(SizeType.Absolute, 6f);
		}

		public static ColumnStyle ColumnFill()
		{
			return new ColumnStyle(SizeType.Percent, 100f);
		}

		/// <summary>
		/// Percent widths are shared in proportion among all Percent columns in the same panel; the
		/// int is widened to float.
		/// </summary>
		public static ColumnStyle ColumnPercent(int width)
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
			return new RowStyle(SizeType.Percent, 100f);
		}

		public static RowStyle RowPercent(int height)
		{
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
		/// ColumnCount comes from columnStyles.Length, and each caller row gets a fixed 25 px row.
		/// A null entry is skipped, which leaves its cell empty but keeps later controls in their
		/// own column index.
		/// </summary>
		public static TableLayoutPanel TableLayoutEditors(ColumnStyle[] columnStyles, params Control[][] controls)
		{
			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel
			{
				RowCount = controls.Length,
				ColumnCount = columnStyles.Length,
				Dock = DockStyle.Top,
				AutoSize = true,
				Padding = Padding.Empty,
				Margin = Padding.Empty,
				Font = _textFont
			};
			foreach (ColumnStyle item in columnStyles)
			{
				tableLayoutPanel.ColumnStyles.Add(item);
			}
			// Two counters are kept: callerRow indexes the caller's rows and panelRow indexes the panel's
			// rows. A 4px spacer row goes between the caller's rows, so caller row k lands in
			// panel row 2k. For example, three input rows fill panel rows 0, 2 and 4.
			int panelRow = 0;
			int callerRow = 0;
			while (callerRow < controls.Length)
			{
				// RowStyles is still empty on the first pass, so spacer rows appear only before
				// the second and later caller rows.
				if (tableLayoutPanel.RowStyles.Count > 0)
				{
					tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 4f));
					panelRow++;
				}
				tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25f));
				for (int j = 0; j < controls[callerRow].Length; j++)
				{
					Control control = controls[callerRow][j];
					if (control == null)
					{
						continue;
					}
					// Every placed control is forced to fill its cell, overriding any Dock that a
					// factory method set.
					control.Dock = DockStyle.Fill;
					switch (control)
					{
						case Label label:
							label.TextAlign = ContentAlignment.TopLeft;
							break;
						case Button button:
							{
								button.Padding = new Padding(4, DefaultMarginValue, 4, DefaultMarginValue);
								button.TextAlign = ContentAlignment.TopCenter;
								// Buttons get 6 px of extra margin on each side that faces a
								// neighbour. In a row of three, the first gains right margin, the
								// middle gains both sides and the last gains left margin. Position
								// counts null cells too.
								if (j != 0)
								{
									Padding margin = button.Margin;
									margin.Left = button.Margin.Left + 6;
									button.Margin = margin;
								}
								if (j < controls[callerRow].Length - 1)
								{
									Padding margin = button.Margin;
									margin.Right = button.Margin.Right + 6;
									button.Margin = margin;
								}
								break;
							}
						case TextBox textBox:
							textBox.Margin = new Padding(1);
							break;
						case ComboBox comboBox:
							comboBox.Margin = new Padding(1, DefaultMarginValue, 1, DefaultMarginValue);
							break;
					}
					tableLayoutPanel.Controls.Add(control, j, panelRow);
				}
				callerRow++;
				panelRow++;
			}
			return tableLayoutPanel;
		}

		/// <summary>
		/// Reuses the Label defaults, then switches to top docking, the title font and fixed
		/// vertical padding for a section heading.
		/// </summary>
		public static Label Header(string text)
		{
			return Label(text, delegate(Label l)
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

		/// <summary>
		/// Each tuple places one control at an explicit column and row; row styles come from
		/// getRowStyle as new rows appear.
		/// </summary>
		public static TableLayoutPanel DefaultTableLayout(int columnCount, System.Func<int, RowStyle> getRowStyle, Action<TableLayoutColumnStyleCollection> setColumnProperties, params (Control control, int columnIndex, int rowIndex)[] controls)
		{
			return SetControlsToTableLayout(DefaultTableLayout(), columnCount, getRowStyle, setColumnProperties, controls);
		}

		private static TableLayoutPanel SetControlsToTableLayout(TableLayoutPanel panel, int columnCount, System.Func<int, RowStyle> getRowStyle, Action<TableLayoutColumnStyleCollection> setColumnProperties, params (Control control, int columnIndex, int rowIndex)[] controls)
		{
			panel.ColumnCount = columnCount;
			// setColumnProperties is always invoked and must add the column styles itself; passing
			// null throws.
			setColumnProperties(panel.ColumnStyles);
			for (int i = 0; i < controls.Length; i++)
			{
				var (item, column, row) = controls[i];
				// A style is added only when the row index reaches the current count, and it is
				// appended at the end rather than at that index. Controls at rows 0, 0, 1 add one
				// style per row, but if the first control were at row 2 its style would land at
				// index 0, so rows should arrive in ascending order.
				if (panel.RowStyles.Count <= row)
				{
					panel.RowStyles.Add(getRowStyle(row));
				}
				panel.Controls.Add(item, column, row);
			}
			return panel;
		}

		private static TableLayoutPanel SetDefaultTableLayoutSettings(TableLayoutPanel source)
		{
			source.Dock = DockStyle.Fill;
			source.AutoSize = false;
			source.Margin = Padding.Empty;
			source.Padding = Padding.Empty;
			source.Font = _textFont;
			return source;
		}

		public static ColumnStyle DefaultColumnStyle => new ColumnStyle(SizeType.Percent, 100f);

		public static RowStyle DefaultRowStyle => new RowStyle(SizeType.AutoSize);

		private static TableLayoutPanel SetControlsToVStack(TableLayoutPanel panel, params Control[] controls)
		{
			panel.RowCount = controls.Length;
			panel.ColumnCount = 1;
			TableLayoutColumnStyleCollection columnStyles = panel.ColumnStyles;
			ColumnStyle columnStyle = new ColumnStyle();
			columnStyle.SizeType = SizeType.Percent;
			columnStyle.Width = 100f;
			columnStyles.Add(columnStyle);
			for (int i = 0; i < controls.Length; i++)
			{
				Control control = controls[i];
				// A Panel with no children counts as a spacer, and that includes RowGap and an
				// empty Panel(). Its height becomes an absolute row, and the panel itself is not
				// added, so row i stays empty.
				if (control is Panel spacer && !control.HasChildren)
				{
					panel.RowStyles.Add(new RowStyle(SizeType.Absolute, spacer.Height));
					continue;
				}
				// Fill-docked controls get 100% rows that share the leftover height, and other
				// controls size to their content. VStack(header, RowGap(), fillGrid) gives
				// AutoSize, Absolute 6 and Percent 100.
				panel.RowStyles.Add((control.Dock == DockStyle.Fill) ? new RowStyle(SizeType.Percent, 100f) : new RowStyle(SizeType.AutoSize));
				panel.Controls.Add(control, 0, i);
			}
			return panel;
		}

		public static DataGridView DataGridView(object dataSource, Action<DataGridView> setProperties)
		{
			DataGridView dataGridView = DataGridView(dataSource);
			setProperties(dataGridView);
			return dataGridView;
		}

		public static DataGridView DataGridView(object dataSource)
		{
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

		/// <summary>
		/// A height of 0 means the 6 px default; any other value is used as given.
		/// </summary>
		public static Control RowGap(int height = 0)
		{
			return new Panel
			{
				Height = ((height == 0) ? 6 : height)
			};
		}

		/// <summary>
		/// The panel fills its layout cell, so its thickness comes from the row or column that
		/// holds it.
		/// </summary>
		public static Control HorizontalSplitter()
		{
			return new Panel
			{
				Dock = DockStyle.Fill,
				BackColor = ButtonsPanelToBorderColor,
				Padding = Padding.Empty,
				Margin = Padding.Empty
			};
		}

		public static PictureBox IconAtWideClickablePanel(Image image)
		{
			return new PictureBox
			{
				Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left),
				Margin = new Padding(7),
				Size = new Size(34, 39),
				MaximumSize = new Size(34, 39),
				SizeMode = PictureBoxSizeMode.CenterImage,
				Image = image
			};
		}

		public static Panel Panel(bool autoScroll = true)
		{
			return new NoAutoScrollPanel
			{
				Dock = DockStyle.Fill,
				AutoScroll = autoScroll,
				AutoSize = false,
				BorderStyle = BorderStyle.FixedSingle,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Font = _textFont
			};
		}

		/// <summary>
		/// The icon sits in an auto-width column spanning rows 0 to 3, and the text fills column 1.
		/// Rows 0 and 4 each take 50%, which centres the caption, description and hint vertically
		/// between them.
		/// </summary>
		public static TableLayoutPanel WideClickablePanelWithIcon(string caption, string description, Image image, HintLink? hint = null)
		{
			PictureBox pictureBox = IconAtWideClickablePanel(image);
			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel
			{
				Dock = DockStyle.Fill
			};
			tableLayoutPanel.RowStyles.Add(RowPercent(50));
			tableLayoutPanel.RowStyles.Add(RowAuto());
			tableLayoutPanel.RowStyles.Add(RowAuto());
			tableLayoutPanel.RowStyles.Add(RowAuto());
			tableLayoutPanel.RowStyles.Add(RowPercent(50));
			tableLayoutPanel.Margin = Padding.Empty;
			tableLayoutPanel.Padding = Padding.Empty;
			tableLayoutPanel.ColumnStyles.Add(ColumnAuto());
			tableLayoutPanel.ColumnStyles.Add(ColumnFill());
			tableLayoutPanel.BackColor = Color.Transparent;
			Label control = Label(caption, delegate(Label x)
			{
				// A new bold Font is built from TextFont on every call.
				x.Font = new Font(TextFont, FontStyle.Bold);
				x.Dock = DockStyle.Fill;
				x.AutoEllipsis = true;
				x.TabStop = false;
			});
			Label control2 = Label(description, delegate(Label x)
			{
				x.Dock = DockStyle.Fill;
				x.AutoEllipsis = true;
				x.TabStop = false;
			});
			tableLayoutPanel.Controls.Add(pictureBox, 0, 0);
			tableLayoutPanel.SetRowSpan(pictureBox, 4);
			tableLayoutPanel.Controls.Add(control, 1, 1);
			tableLayoutPanel.Controls.Add(control2, 1, 2);
			// The hint row gets a control only when the hint text is not blank; otherwise the
			// auto-sized row 3 stays empty.
			if (!string.IsNullOrWhiteSpace(hint?.Hint))
			{
				LinkLabel control3 = Link(hint?.Hint, delegate(LinkLabel x)
				{
					// The hint font is 2 units smaller than TextFont's size, in TextFont's own
					// units.
					x.Font = new Font(TextFont.FontFamily, TextFont.Size - 2f);
					x.Dock = DockStyle.Top;
					x.TabStop = false;
					// The LinkLabel's single default link is narrowed to the given span, with 0
					// used when a value is null. LinkData carries the hint's Link value, and no
					// LinkClicked handler is attached here.
					x.Links[0].LinkData = hint?.Link;
					x.Links[0].Start = hint?.StartOfLinkName ?? 0;
					x.Links[0].Length = hint?.LengthOfLinkName ?? 0;
				});
				tableLayoutPanel.Controls.Add(control3, 1, 3);
			}
			return tableLayoutPanel;
		}
	}
}
