// Written from its callers (ChooseColorToolBtn hosts it in its drop-down at 208 x 228 and listens to Picked;
// the toolbars read the colour from the Picked arguments) and from the ColorPicker tab captions in
// Globalization.strings: a tab of custom colours (a swatch grid with "..." for the colour dialog), a tab of
// web colours and a tab of system colours, both shown in a ColorListBox.
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	[System.ComponentModel.ToolboxItem(false)]
	internal class ColorPicker : UserControl
	{
		private const int Columns = 8;

		private const int CellSize = 24;

		private static readonly Color[] customColors =
		{
			Color.White, Color.FromArgb(255, 192, 192), Color.FromArgb(255, 224, 192), Color.FromArgb(255, 255, 192), Color.FromArgb(192, 255, 192), Color.FromArgb(192, 255, 255), Color.FromArgb(192, 192, 255), Color.FromArgb(255, 192, 255),
			Color.FromArgb(224, 224, 224), Color.FromArgb(255, 128, 128), Color.FromArgb(255, 192, 128), Color.FromArgb(255, 255, 128), Color.FromArgb(128, 255, 128), Color.FromArgb(128, 255, 255), Color.FromArgb(128, 128, 255), Color.FromArgb(255, 128, 255),
			Color.Silver, Color.Red, Color.FromArgb(255, 128, 0), Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Fuchsia,
			Color.Gray, Color.FromArgb(192, 0, 0), Color.FromArgb(192, 64, 0), Color.FromArgb(192, 192, 0), Color.FromArgb(0, 192, 0), Color.FromArgb(0, 192, 192), Color.FromArgb(0, 0, 192), Color.FromArgb(192, 0, 192),
			Color.FromArgb(64, 64, 64), Color.Maroon, Color.FromArgb(128, 64, 0), Color.Olive, Color.Green, Color.Teal, Color.Navy, Color.Purple,
			Color.Black, Color.FromArgb(64, 0, 0), Color.FromArgb(128, 64, 64), Color.FromArgb(64, 64, 0), Color.FromArgb(0, 64, 0), Color.FromArgb(0, 64, 64), Color.FromArgb(0, 0, 64), Color.FromArgb(64, 0, 64)
		};

		private readonly TabControl tabs = new TabControl();

		private readonly Panel customPanel = new Panel();

		private readonly ColorListBox webList = new ColorListBox();

		private readonly ColorListBox systemList = new ColorListBox();

		private int hotCell = -1;

		public event ItemEventHandler Picked;

		public ColorPicker()
		{
			customPanel.Dock = DockStyle.Fill;
			customPanel.Paint += customPanel_Paint;
			customPanel.MouseMove += customPanel_MouseMove;
			customPanel.MouseLeave += (s, e) => SetHotCell(-1);
			customPanel.MouseClick += customPanel_MouseClick;

			foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
			{
				Color color = Color.FromKnownColor(known);
				if (color.IsSystemColor)
					systemList.Items.Add(color);
				else if (color.A != 0)
					webList.Items.Add(color);
			}
			// Transparent is offered first among the web colours, as it is a valid backdrop colour.
			webList.Items.Insert(0, Color.Transparent);
			foreach (ColorListBox list in new[] { webList, systemList })
			{
				list.Dock = DockStyle.Fill;
				list.BorderStyle = BorderStyle.None;
				list.IntegralHeight = false;
				list.MouseClick += (s, e) => PickFromList((ColorListBox)s);
				list.KeyDown += (s, e) =>
				{
					if (e.KeyCode == Keys.Return)
						PickFromList((ColorListBox)s);
				};
			}

			tabs.Dock = DockStyle.Fill;
			tabs.TabPages.Add(CreatePage(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ColorPickerCustomColorsTabText, customPanel));
			tabs.TabPages.Add(CreatePage(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ColorPickerWebColorsTabText, webList));
			tabs.TabPages.Add(CreatePage(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ColorPickerSystemColorsTabText, systemList));
			Controls.Add(tabs);
			Size = new Size(208, 228);
		}

		private static TabPage CreatePage(string text, Control content)
		{
			TabPage page = new TabPage(text);
			page.Controls.Add(content);
			return page;
		}

		/// <summary>
		/// The preset swatches fill the grid row by row; the cell after the last swatch opens the colour dialog.
		/// </summary>
		private Rectangle GetCellBounds(int index)
		{
			return new Rectangle(2 + (index % Columns) * CellSize, 2 + (index / Columns) * CellSize, CellSize, CellSize);
		}

		private int HitTestCell(Point location)
		{
			for (int i = 0; i <= customColors.Length; i++)
			{
				if (GetCellBounds(i).Contains(location))
					return i;
			}
			return -1;
		}

		private void SetHotCell(int cell)
		{
			if (hotCell != cell)
			{
				hotCell = cell;
				customPanel.Invalidate();
			}
		}

		private void customPanel_Paint(object sender, PaintEventArgs e)
		{
			for (int i = 0; i <= customColors.Length; i++)
			{
				Rectangle cell = GetCellBounds(i);
				Rectangle swatch = Rectangle.Inflate(cell, -3, -3);
				if (i == hotCell)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, cell);
				}
				if (i < customColors.Length)
				{
					using (Brush brush = new SolidBrush(customColors[i]))
						e.Graphics.FillRectangle(brush, swatch);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
				}
				else
				{
					TextRenderer.DrawText(e.Graphics, "...", Font, swatch, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
				}
			}
		}

		private void customPanel_MouseMove(object sender, MouseEventArgs e)
		{
			SetHotCell(HitTestCell(e.Location));
		}

		private void customPanel_MouseClick(object sender, MouseEventArgs e)
		{
			int cell = HitTestCell(e.Location);
			if (cell < 0)
				return;
			if (cell < customColors.Length)
			{
				OnPicked(customColors[cell]);
				return;
			}
			// The drop-down is closed first, so the modal dialog does not fight it for the focus.
			CloseDropDown();
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.FullOpen = true;
				if (dialog.ShowDialog() == DialogResult.OK)
					OnPicked(dialog.Color);
			}
		}

		private void PickFromList(ColorListBox list)
		{
			if (list.SelectedIndex >= 0)
				OnPicked((Color)list.Items[list.SelectedIndex]);
		}

		protected virtual void OnPicked(Color color)
		{
			Picked?.Invoke(this, new ColorChangedEventArgs(color));
			CloseDropDown();
		}

		/// <summary>
		/// The picker is hosted in a ToolStripDropDown; a pick closes it like the other drop-down pickers do.
		/// </summary>
		private void CloseDropDown()
		{
			for (Control parent = Parent; parent != null; parent = parent.Parent)
			{
				ToolStripDropDown dropDown = parent as ToolStripDropDown;
				if (dropDown != null)
				{
					dropDown.Close();
					return;
				}
			}
		}
	}
}
