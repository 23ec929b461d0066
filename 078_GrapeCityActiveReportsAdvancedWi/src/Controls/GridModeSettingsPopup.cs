/*
 * Pop-up that shows and changes a report designer's grid drawing (on or off) and its grid mode
 * (dots or lines). Shown calls Sync, which loads the current state into the check box and radio
 * buttons: through DesignerUtils for a PageReport, and straight from the Designer otherwise.
 * Clicks write back to the designer. The check box toggles grid drawing and flips the radio
 * buttons' enabled state; a radio button turns the grid on and sets its mode. Both paths then
 * refresh the designer's property grid. OnPaint draws a light gray one-pixel outline over the
 * window through a device context from GetDCEx.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	internal class GridModeSettingsPopup : PopUpPanel, IPopUp
	{
		/// <summary>
		/// SetGridLines and ToggleViewGrid do nothing while this is null, but Sync reads it without
		/// a null check, so Shown needs a designer.
		/// </summary>
		private FlatDesigner _reportDesigner;

		private IContainer components;

		private CheckBox drawCheckBox;

		private RadioButton dotsRadioButton;

		private RadioButton linesRadioButton;

		[DllImport("User32.dll")]
		internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);

		[DllImport("User32.dll")]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			IntPtr handle = ((Control)this).Handle;
			IntPtr hRgn = IntPtr.Zero;
			DeviceContextValues flags = DeviceContextValues.Cache | DeviceContextValues.ClipSiblings | DeviceContextValues.Window;
			IntPtr hdc = GetDCEx(handle, hRgn, (int)flags);
			using (Graphics graphics = Graphics.FromHdc(hdc))
			{
				// DrawRectangle's outline reaches one pixel past the given width and height. For a
				// 92x74 panel the rectangle therefore runs from (0,0) to (91,73), the last visible
				// pixels.
				Rectangle rect = new Rectangle(0, 0, ((Control)this).Width - 1, ((Control)this).Height - 1);
				using Pen pen = new Pen(Color.FromArgb(224, 224, 224));
				graphics.DrawRectangle(pen, rect);
			}
			// The device context obtained from GetDCEx is returned here, after the Graphics built
			// on it has been disposed.
			ReleaseDC(handle, hdc);
		}

		public GridModeSettingsPopup(FlatDesigner reportDesigner)
		{
			InitializeComponent();
			_reportDesigner = reportDesigner;
		}

		public void Sync()
		{
			if (((Designer)_reportDesigner).Report is PageReport)
			{
				GridMode gridMode = DesignerUtils.DdrGridMode(_reportDesigner);
				dotsRadioButton.Checked = gridMode == GridMode.Dots;
				linesRadioButton.Checked = gridMode == GridMode.Lines;
				bool drawGrid = DesignerUtils.DdrDrawGrid(_reportDesigner);
				// The mode buttons are enabled only while the grid is drawn.
				dotsRadioButton.Enabled = (linesRadioButton.Enabled = drawGrid);
				drawCheckBox.Checked = drawGrid;
				return;
			}
			dotsRadioButton.Checked = ((Designer)_reportDesigner).GridMode == GridMode.Dots;
			linesRadioButton.Checked = ((Designer)_reportDesigner).GridMode == GridMode.Lines;
			dotsRadioButton.Enabled = (linesRadioButton.Enabled = ((Designer)_reportDesigner).DrawGrid);
			drawCheckBox.Checked = ((Designer)_reportDesigner).DrawGrid;
		}

		private void SetGridLines(GridMode gridMode)
		{
			if (_reportDesigner != null)
			{
				((Designer)_reportDesigner).DrawGrid = true;
				((Designer)_reportDesigner).GridMode = gridMode;
				((Designer)_reportDesigner).ExecuteAction(DesignerAction.GridMode, gridMode);
				((Control)((Designer)_reportDesigner).PropertyGrid).Refresh();
			}
		}

		private void ToggleViewGrid()
		{
			if (_reportDesigner != null)
			{
				((Designer)_reportDesigner).ExecuteAction(DesignerAction.ToggleViewGrid);
				// The enabled states are flipped rather than read back from the designer. They
				// stay correct only if they matched the grid state before the toggle, as Sync
				// leaves them when the pop-up is shown.
				dotsRadioButton.Enabled = !dotsRadioButton.Enabled;
				linesRadioButton.Enabled = !linesRadioButton.Enabled;
				((Control)((Designer)_reportDesigner).PropertyGrid).Refresh();
			}
		}

		/// <summary>
		/// Wired to drawCheckBox's Click in InitializeComponent, despite its name.
		/// </summary>
		private void noneCheckBox_Click(object sender, EventArgs e)
		{
			ToggleViewGrid();
		}

		private void linesRadioButton_Click(object sender, EventArgs e)
		{
			SetGridLines(GridMode.Lines);
		}

		private void dotsRadioButton_Click(object sender, EventArgs e)
		{
			SetGridLines(GridMode.Dots);
		}

		/// <summary>
		/// Nothing to do on hide, since each click already applies its change to the designer.
		/// </summary>
		public void Hided()
		{
		}

		public void Shown()
		{
			Sync();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			drawCheckBox = new CheckBox();
			dotsRadioButton = new RadioButton();
			linesRadioButton = new RadioButton();
			((Control)this).SuspendLayout();
			((Control)drawCheckBox).AutoSize = true;
			drawCheckBox.FlatStyle = FlatStyle.Flat;
			((Control)drawCheckBox).Location = new System.Drawing.Point(7, 7);
			((Control)drawCheckBox).Name = "drawCheckBox";
			((Control)drawCheckBox).Size = new System.Drawing.Size(75, 17);
			((Control)drawCheckBox).TabIndex = 1;
			((Control)drawCheckBox).Text = "Draw Grid";
			((ButtonBase)drawCheckBox).UseVisualStyleBackColor = true;
			((Control)drawCheckBox).Click += new EventHandler(noneCheckBox_Click);
			((Control)dotsRadioButton).AutoSize = true;
			dotsRadioButton.FlatStyle = FlatStyle.Flat;
			((Control)dotsRadioButton).Location = new System.Drawing.Point(19, 27);
			((Control)dotsRadioButton).Name = "dotsRadioButton";
			((Control)dotsRadioButton).Size = new System.Drawing.Size(48, 17);
			((Control)dotsRadioButton).TabIndex = 3;
			dotsRadioButton.TabStop = true;
			((Control)dotsRadioButton).Text = "Dots";
			dotsRadioButton.UseVisualStyleBackColor = true;
			((Control)dotsRadioButton).Click += new EventHandler(dotsRadioButton_Click);
			((Control)linesRadioButton).AutoSize = true;
			linesRadioButton.FlatStyle = FlatStyle.Flat;
			((Control)linesRadioButton).Location = new System.Drawing.Point(19, 47);
			((Control)linesRadioButton).Name = "linesRadioButton";
			((Control)linesRadioButton).Size = new System.Drawing.Size(49, 17);
			((Control)linesRadioButton).TabIndex = 4;
			linesRadioButton.TabStop = true;
			((Control)linesRadioButton).Text = "Lines";
			linesRadioButton.UseVisualStyleBackColor = true;
			((Control)linesRadioButton).Click += new EventHandler(linesRadioButton_Click);
			((ContainerControl)this).AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			((ContainerControl)this).AutoScaleMode = AutoScaleMode.Dpi;
			((Control)this).BackColor = Color.FromArgb(241, 241, 241);
			((Control)this).Controls.Add((Control)(object)linesRadioButton);
			((Control)this).Controls.Add((Control)(object)dotsRadioButton);
			((Control)this).Controls.Add((Control)(object)drawCheckBox);
			((Control)this).MinimumSize = new System.Drawing.Size(92, 74);
			((Control)this).Name = "GridModeSettingsPopup";
			((Control)this).Size = new System.Drawing.Size(92, 74);
			((Control)this).ResumeLayout(false);
			((Control)this).PerformLayout();
		}
	}
}
