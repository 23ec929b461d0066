/*
 * Shows a titled group of chart-template buttons laid out in a four-column grid. Buttons can be
 * chosen by mouse, arrow keys or Enter. AddButton wraps the caller's action so that a click also
 * marks that template type as selected. Only one button is kept highlighted at a time. While the
 * keyboard moves the highlight, BlockMouseMove stops mouse movement from taking it back until
 * _timer clears the flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class PlotTemplatesGroup : UserControl
	{
		private partial class PlotButton : HoverButton
		{
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public Action Action
			{
				get
				{
					return _action;
				}
				set
				{
					_action = value;
					// The handler reads _action when the button is released, so it runs whatever
					// action is current then, and only for the left button.
					this.MouseUp += new MouseEventHandler((object sender, MouseEventArgs e) =>
					{
						if (e.Button == MouseButtons.Left)
						{
							Action action = _action;
							if (action != null)
							{
								action();
							}
						}
					});
				}
			}

			public event EventHandler ActiveChanged;

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public bool IsSelected
			{
				get
				{
					return _isSelected;
				}
				set
				{
					// Selection is shown by NonActiveColor: light gray marks the chosen template
					// and transparent clears it. Listeners are told only when the value actually
					// changes.
					if (_isSelected != value)
					{
						_isSelected = value;
						if (_isSelected)
						{
							base.NonActiveColor = Color.LightGray;
						}
						else
						{
							base.NonActiveColor = Color.Transparent;
						}
						EventHandler eventHandler = ActiveChanged;
						if (eventHandler == null)
						{
							return;
						}
						eventHandler(this, EventArgs.Empty);
					}
				}
			}

			public DvChartTemplateType Type
			{
				get
				{
					return _type;
				}
				set
				{
					_type = value;
				}
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				// While keyboard navigation blocks mouse movement, hovering does not take the
				// highlight from the key-selected button.
				if (!BlockMouseMove)
				{
					Active = true;
				}
				base.OnMouseEnter(e);
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				if (!BlockMouseMove)
				{
					Active = true;
				}
				base.OnMouseMove(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				Active = false;
				// Leaving the button ends the block, so the next hover highlights normally again.
				BlockMouseMove = false;
				base.OnMouseLeave(e);
			}
		}

		/// <summary>
		/// Timer tick that ends a keyboard-navigation block and stops itself, so it fires once per
		/// Enabled = true.
		/// </summary>
		private void BlockTimerEventHandler(object sender, EventArgs e)
		{
			BlockMouseMove = false;
			_timer.Enabled = false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool BlockMouseMove
		{
			get
			{
				return _block;
			}
			set
			{
				// The flag is pushed to every button, because each button checks its own copy in
				// its mouse handlers.
				_block = value;
				CollectionHelper.ForEach<HoverButton>(GetButtons(), delegate(HoverButton button)
				{
					(button as PlotButton).BlockMouseMove = _block;
				});
			}
		}

		public void HideToolTip(Control control)
		{
			toolTip.SetToolTip(control, "");
		}

		internal void SelectButton(int column, bool firstRow)
		{
			// Row 0 for the first row, or else the row of the last added control. Then the loop
			// scans leftward from the wanted column until a cell holds a button. For example, with
			// 6 buttons in 4 columns, column 3 on the last row falls back to column 1.
			int row = ((!firstRow) ? (tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1]).Row) : 0);
			do
			{
				if (tableLayoutPanel1.GetControlFromPosition(column, row) is HoverButton hoverButton)
				{
					hoverButton.Active = true;
					break;
				}
				column--;
			}
			while (column >= 0);
		}

		internal int GetActiveButtonColumn()
		{
			// Returns 0 when no button is active, the same value as a real column 0.
			foreach (HoverButton button in GetButtons())
			{
				if (button.Active)
				{
					return tableLayoutPanel1.GetPositionFromControl(button).Column;
				}
			}
			return 0;
		}

		private void PlotTemplatesGroup_LostFocus(object sender, EventArgs e)
		{
			CollectionHelper.ForEach<HoverButton>(tableLayoutPanel1.Controls.OfType<HoverButton>(), (HoverButton button) =>
			{
				button.Active = false;
			});
		}

		private void OnPaint(object sender, PaintEventArgs e)
		{
			// Draws through a window device context instead of e.Graphics. The separator line is
			// placed in this control's coordinates by adding panel1's offset. With the designer
			// sizes it runs from x 58 to 256 at y 12, halfway down separatorPanel, stopping 5
			// pixels short of its right edge.
			IntPtr handle = base.Handle;
			IntPtr intPtr = IntPtr.Zero;
			DeviceContextValues deviceContextValues = DeviceContextValues.DCX_WINDOW | DeviceContextValues.DCX_CACHE | DeviceContextValues.DCX_LOCKWINDOWUPDATE;
			IntPtr hdc = GetDCEx(handle, intPtr, (int)deviceContextValues);
			try
			{
				using Graphics graphics = Graphics.FromHdc(hdc);
				Rectangle rect = new Rectangle(separatorPanel.Left + panel1.Left, separatorPanel.Top + separatorPanel.Height / 2 + panel1.Top, separatorPanel.Width, 0);
				using Pen pen = new Pen(SeparatorColor, 1f);
				graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right - 5, rect.Top);
			}
			finally
			{
				ReleaseWindowDC(handle, hdc);
			}
		}

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Label
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
				// The header shows the label upper-cased; a null label gives null header text.
				header.Text = _label?.ToUpper();
			}
		}

		public IEnumerable<HoverButton> GetButtons()
		{
			return tableLayoutPanel1.Controls.OfType<HoverButton>();
		}

		public void AddButton(Bitmap image, DvChartTemplateType plotType, string toolTipText, Action<DvChartTemplateType> action)
		{
			PlotButton plotButton = new PlotButton();
			plotButton.Image = (Image)ImageTools.MakeTransparentCopy(image);
			plotButton.Action = delegate
			{
				// The caller's action runs first, then the clicked type is marked selected and all
				// other buttons are unmarked.
				action(plotType);
				RefreshSelectedPlotBackground(plotType);
			};
			plotButton.Dock = DockStyle.Fill;
			plotButton.BackColor = Color.FromArgb(241, 241, 241);
			plotButton.HoverColor = Color.FromArgb(241, 241, 241);
			plotButton.ActiveColor = Color.FromArgb(216, 216, 216);
			plotButton.NonActiveColor = Color.FromArgb(241, 241, 241);
			plotButton.blockClick = true;
			plotButton.ActiveChanged += Button_ActiveChanged;
			plotButton.Type = plotType;
			toolTip.SetToolTip(plotButton, toolTipText);
			// Only non-empty tooltip texts are kept, so that Button_ActiveChanged can restore a
			// tooltip after HideToolTip has cleared it.
			if (!string.IsNullOrEmpty(toolTipText))
			{
				_tooltips[plotButton] = toolTipText;
			}
			tableLayoutPanel1.Controls.Add(plotButton);
		}

		private void Button_ActiveChanged(object sender, EventArgs e)
		{
			HoverButton hoverButton = sender as HoverButton;
			// An active button takes ActiveColor for both back color and hover color. It gets its
			// tooltip back and gives focus to the group, and every other button is deactivated, so
			// at most one stays active.
			if (hoverButton.Active)
			{
				hoverButton.BackColor = (hoverButton.FlatAppearance.MouseOverBackColor = hoverButton.ActiveColor);
				if (_tooltips.TryGetValue(hoverButton, out var value))
				{
					toolTip.SetToolTip(hoverButton, value);
				}
				Focus();
				CollectionHelper.ForEach<HoverButton>(tableLayoutPanel1.Controls.OfType<HoverButton>(), (HoverButton button) =>
				{
					if (button != hoverButton)
					{
						button.Active = false;
					}
				});
			}
			else
			{
				hoverButton.BackColor = (hoverButton.FlatAppearance.MouseOverBackColor = hoverButton.NonActiveColor);
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Enter runs the action of the active PlotButton, if any, and is consumed even when
			// none is active.
			if (keyData == Keys.Return)
			{
				(from PlotButton e in tableLayoutPanel1.Controls.OfType<PlotButton>()
					where e.Active
					select e)?.FirstOrDefault()?.Action?.Invoke();
				return true;
			}
			if (keyData != Keys.Right && keyData != Keys.Left)
			{
				return base.ProcessDialogKey(keyData);
			}
			// With no active button, navigation starts from the first control.
			HoverButton hoverButton = tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault((HoverButton button) =>
			{
				return button.Active;
			}) ?? (tableLayoutPanel1.Controls[0] as HoverButton);
			// Mouse movement is blocked so that the pointer resting over another button cannot
			// undo the key move. The timer enabled below lifts the block later.
			BlockMouseMove = true;
			HoverButton hoverButton2 = null;
			int index = tableLayoutPanel1.Controls.IndexOf(hoverButton);
			// Left and Right walk the Controls order, not the grid, and wrap around at both ends.
			if (keyData == Keys.Right)
			{
				if (index < tableLayoutPanel1.Controls.Count - 1)
				{
					hoverButton2 = tableLayoutPanel1.Controls[index + 1] as HoverButton;
				}
				else
				{
					hoverButton2 = tableLayoutPanel1.Controls[0] as HoverButton;
				}
			}
			if (keyData == Keys.Left)
			{
				if (index > 0)
				{
					hoverButton2 = tableLayoutPanel1.Controls[index - 1] as HoverButton;
				}
				else
				{
					hoverButton2 = tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1] as HoverButton;
				}
			}
			HideToolTip(hoverButton);
			hoverButton.Active = false;
			hoverButton2.Active = true;
			_timer.Enabled = true;
			return true;
		}

		internal bool ProcessedInsideGroup(Keys keyData)
		{
			if (keyData != Keys.Down && keyData != Keys.Up)
			{
				return false;
			}
			HoverButton hoverButton = tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault((HoverButton button) =>
			{
				return button.Active;
			}) ?? (tableLayoutPanel1.Controls[0] as HoverButton);
			// With no more buttons than columns there is only one row, so vertical movement is
			// left unhandled.
			if (tableLayoutPanel1.Controls.Count - tableLayoutPanel1.ColumnCount <= 0)
			{
				return false;
			}
			BlockMouseMove = true;
			TableLayoutPanelCellPosition positionFromControl = tableLayoutPanel1.GetPositionFromControl(hoverButton);
			// Returning false at the last row for Down, or the first row for Up, leaves the key
			// unhandled by this group.
			if (keyData == Keys.Down && positionFromControl.Row == tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1]).Row)
			{
				return false;
			}
			if (keyData == Keys.Up && positionFromControl.Row == tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[0]).Row)
			{
				return false;
			}
			int y = ((keyData == Keys.Down) ? (positionFromControl.Row + 1) : (positionFromControl.Row - 1));
			int column = positionFromControl.Column;
			HoverButton hoverButton2 = null;
			// If the target row is shorter, the search moves left. For example, from row 0 column
			// 3 with 6 buttons, Down checks columns 3 and 2 of row 1, which are empty, and lands
			// on column 1.
			do
			{
				hoverButton2 = tableLayoutPanel1.GetControlFromPosition(column, y) as HoverButton;
				column--;
				if (hoverButton2 == null && column < 0)
				{
					return false;
				}
			}
			while (hoverButton2 == null);
			HideToolTip(hoverButton);
			hoverButton.Active = false;
			hoverButton2.Active = true;
			_timer.Enabled = true;
			return true;
		}

		public void RefreshSelectedPlotBackground(DvChartTemplateType plotType)
		{
			// Exactly the buttons whose Type equals plotType become selected; every other button
			// is cleared.
			foreach (PlotButton item in GetButtons().OfType<PlotButton>())
			{
				if (plotType == item.Type)
				{
					item.IsSelected = true;
				}
				else
				{
					item.IsSelected = false;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Four 25% columns across a fixed 256-pixel width give 64-pixel cells, matching the
		/// 64-pixel rows. The table auto-sizes in height as rows fill, while the control's width is
		/// fixed at 266 by its minimum and maximum sizes.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip = new System.Windows.Forms.ToolTip(components);
			header = new System.Windows.Forms.Label();
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			panel1 = new System.Windows.Forms.Panel();
			separatorPanel = new System.Windows.Forms.Panel();
			panel1.SuspendLayout();
			SuspendLayout();
			header.AutoSize = true;
			header.Dock = System.Windows.Forms.DockStyle.Left;
			header.Font = new System.Drawing.Font("Microsoft Sans Serif", 10f);
			header.Location = new System.Drawing.Point(0, 0);
			header.Name = "header";
			header.Size = new System.Drawing.Size(53, 17);
			header.TabIndex = 0;
			header.Text = "header";
			header.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.ColumnCount = 4;
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25f));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25f));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25f));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25f));
			tableLayoutPanel1.Location = new System.Drawing.Point(5, 25);
			tableLayoutPanel1.MaximumSize = new System.Drawing.Size(256, 0);
			tableLayoutPanel1.MinimumSize = new System.Drawing.Size(256, 64);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64f));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64f));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64f));
			tableLayoutPanel1.Size = new System.Drawing.Size(256, 64);
			tableLayoutPanel1.TabIndex = 1;
			panel1.Anchor = (((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)) | System.Windows.Forms.AnchorStyles.Right);
			panel1.Controls.Add(separatorPanel);
			panel1.Controls.Add(header);
			panel1.Location = new System.Drawing.Point(5, 4);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(256, 17);
			panel1.TabIndex = 2;
			separatorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			separatorPanel.Location = new System.Drawing.Point(53, 0);
			separatorPanel.Name = "separatorPanel";
			separatorPanel.Size = new System.Drawing.Size(203, 17);
			separatorPanel.TabIndex = 1;
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.AutoSize = true;
			base.Controls.Add(panel1);
			base.Controls.Add(tableLayoutPanel1);
			base.MaximumSize = new System.Drawing.Size(266, 0);
			base.MinimumSize = new System.Drawing.Size(266, 0);
			base.Name = "PlotTemplatesGroup";
			base.Size = new System.Drawing.Size(266, 92);
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
