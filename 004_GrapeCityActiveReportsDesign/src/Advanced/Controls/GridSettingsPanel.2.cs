/*
 * Popup panel for snap-to-grid, snap-to-lines, dimension lines and grid spacing. The three toggles
 * run designer actions on mouse up and refresh the property grid. The spacing text is validated
 * and committed when the box loses focus, when Enter is pressed and when the popup hides. For
 * dashboards the spacing section is hidden and UpdateGridSpacing returns without doing anything.
 * Shown re-reads the toggle states.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// Panel for the grid setting
	/// </summary>
	internal partial class GridSettingsPanel : PopUpPanel, IPopUp
	{
		#region Overrides
		/// <summary>
		/// Releases the device context that OnPaint obtains from GetDCEx.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

		// overridden because original control does not draw the border
		protected override void OnPaint(PaintEventArgs e)
		{
			var panelBorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
			base.OnPaint(e);

			var hdc = GetDCEx(Handle, IntPtr.Zero, (int)(DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.UseStyle));
			try
			{
				using (var graph = System.Drawing.Graphics.FromHdc(hdc))
				{
					var rect = new System.Drawing.Rectangle(0, 0, Width - 1, Height - 1);
					using (var pen = new System.Drawing.Pen(panelBorderColor, 1))
						graph.DrawRectangle(pen, rect);
				}
			}
			finally
			{
				// In finally so the device context is released even if drawing throws.
				ReleaseWindowDC(Handle, hdc);
			}
		}
		#endregion
		#region Constructors
		public GridSettingsPanel(Designer r)
		{
			InitializeComponent();
			_reportDesigner = r;
			UpdateGridSpacingVisibility();
			UpdatePanel();
			// Focusing the box reloads the designer's current spacing, which discards any
			// uncommitted text.
			gridSizeTextBox.GotFocus += (sender, args) => gridSizeTextBox.Text = _reportDesigner.GetGridSpacing();
		}
		#endregion
		#region Methods
		private void UpdatePanel()
		{
			snapToGridBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleSnapToGrid);
			snapToLinesBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleSnapToLines);
			dimensionLinesBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleDimensionLines);
			if (_reportDesigner.ReportType != DesignerReportType.Dashboard)
				gridSizeTextBox.Text = _reportDesigner.GetGridSpacing();
		}

		private void gridSizeTextBox_Leave(object sender, EventArgs e)
		{
			UpdateGridSpacing();
		}

		public void UpdateGridSpacingVisibility()
		{
			pagePanel.Visible = _reportDesigner.ReportType != DesignerReportType.Dashboard;
			// Example: with pagePanel visible, the height is commonPanel.Height plus
			// pagePanel.Height; for a dashboard it is commonPanel.Height alone.
			Height = commonPanel.Height + (pagePanel.Visible ? pagePanel.Height : 0);
		}

		public void UpdateGridSpacing()
		{
			if (_reportDesigner.ReportType == DesignerReportType.Dashboard)
				return;
			// An unparsable length shows a message and leaves the designer unchanged.
			var length = new Length(gridSizeTextBox.Text);
			if (!length.IsValid)
			{
				MessageBox.Show(this, AdvancedResources.InvalidLengthArgument, AdvancedResources.GridSettings);
				return;
			}

			// The value must lie within GridHelper.MinGridSpacing and MaxGridSpacing, inclusive.
			// Outside that range the message shows both bounds and nothing is applied.
			if (length < GridHelper.MinGridSpacing || length > GridHelper.MaxGridSpacing)
			{
				var message = string.Format(AdvancedResources.OutOfRange, GridHelper.MinGridSpacing, GridHelper.MaxGridSpacing);
				MessageBox.Show(this, message, AdvancedResources.GridSettings);
				return;
			}

			// The raw text, not the parsed Length, is passed to the designer.
			_reportDesigner.SetGridSpacing(gridSizeTextBox.Text);
			_reportDesigner.PropertyGrid.Refresh();
		}

		private void gridSizeTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter)
			{
				UpdateGridSpacing();
				// SuppressKeyPress keeps the Enter key from continuing into the text box's
				// KeyPress handling.
				e.Handled = e.SuppressKeyPress = true;
			}
		}

		public void Hided()
		{
			// Closing the popup commits the typed spacing, so an invalid value shows its message
			// box at this point.
			UpdateGridSpacing();
		}

		public void Shown()
		{
			UpdatePanel();
		}

		private void snapToGridBtn_MouseUp(object sender, MouseEventArgs e)
		{
			// Runs on release of any mouse button, because the button in e is not checked.
			_reportDesigner.ExecuteAction(DesignerAction.ToggleSnapToGrid, null);
			_reportDesigner.PropertyGrid.Refresh();
		}

		private void snapToLinesBtn_MouseUp(object sender, MouseEventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.ToggleSnapToLines, null);
			_reportDesigner.PropertyGrid.Refresh();
		}

		private void dimensionLinesBtn_MouseUp(object sender, MouseEventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.ToggleDimensionLines, null);
			_reportDesigner.PropertyGrid.Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
