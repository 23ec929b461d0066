/*
 * Popup that turns the designer grid on or off and chooses between dots and lines. Shown calls
 * Sync, which reads the current state through DdrGridMode and DdrDrawGrid for a PageReport, or
 * through the designer's properties otherwise. A radio click sets the mode and turns drawing on.
 * The check box toggles drawing through a designer action.
 */
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// Popup for the grid mode settings.
	/// </summary>
	internal partial class GridModeSettingsPopup : PopUpPanel, IPopUp
	{
		#region Overrides
		// overridden because original control does not draw the border
		protected override void OnPaint(PaintEventArgs e)
		{
			// Light gray border color.
			var panelBorderColor = System.Drawing.Color.FromArgb(224, 224, 224);

			base.OnPaint(e);

			// GetDCEx with the Window flag gives a device context for the whole window, so the
			// border is drawn over the outer edge. The rectangle is one pixel smaller so its right
			// and bottom lines fall inside the window.
			using (var graph = System.Drawing.Graphics.FromHdc(GetDCEx(Handle, IntPtr.Zero, (int)(DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.UseStyle))))
			{
				var rect = new System.Drawing.Rectangle(0, 0, Width - 1, Height - 1);
				using (var pen = new System.Drawing.Pen(panelBorderColor, 1))
					graph.DrawRectangle(pen, rect);
			}
		}
		#endregion
		#region Constructors
		public GridModeSettingsPopup(FlatDesigner r)
		{
			InitializeComponent();
			_reportDesigner = r;
		}
		#endregion
		#region Methods
		public void Sync()
		{
			if (_reportDesigner.Report is PageReport)
			{
				var gridMode = _reportDesigner.DdrGridMode();
				dotsRadioButton.Checked = gridMode == GridMode.Dots;
				linesRadioButton.Checked = gridMode == GridMode.Lines;
				var drawGrid = _reportDesigner.DdrDrawGrid();
				// The mode choice is only enabled while the grid is drawn.
				dotsRadioButton.Enabled = linesRadioButton.Enabled = drawGrid;
				drawCheckBox.Checked = drawGrid;
			}
			else
			{
				dotsRadioButton.Checked = _reportDesigner.GridMode == GridMode.Dots;
				linesRadioButton.Checked = _reportDesigner.GridMode == GridMode.Lines;

				dotsRadioButton.Enabled = linesRadioButton.Enabled = _reportDesigner.DrawGrid;
				drawCheckBox.Checked = _reportDesigner.DrawGrid;
			}
		}

		private void SetGridLines(GridMode mode)
		{
			if (_reportDesigner == null)
				return;

			// Choosing a mode also switches grid drawing on before the action is executed.
			_reportDesigner.DrawGrid = true;
			_reportDesigner.GridMode = mode;
			_reportDesigner.ExecuteAction(DesignerAction.GridMode, mode);
			_reportDesigner.PropertyGrid.Refresh();
		}

		private void ToggleViewGrid()
		{
			if (_reportDesigner == null)
				return;

			_reportDesigner.ExecuteAction(DesignerAction.ToggleViewGrid, null);
			// The enabled state is flipped locally rather than re-read, which relies on Sync
			// having matched the radios to the grid state when the popup was shown.
			dotsRadioButton.Enabled = !dotsRadioButton.Enabled;
			linesRadioButton.Enabled = !linesRadioButton.Enabled;
			_reportDesigner.PropertyGrid.Refresh();
		}
		#endregion
		#region Events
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
		/// Nothing to commit on hide, because each click is applied immediately.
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
