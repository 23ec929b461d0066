// Written for the build: the zoom dialog of the label designer (ConfigManager's Zoom menu). It
// edits a copy of the label's grid, so m_Grid is replaced only when the user presses OK.
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class EditZoom : FormEx
	{
		/// <summary>The grid of the label: handed in, and after OK a copy with the new zoom.</summary>
		public SlpGrid m_Grid;

		private Label labelZoomX;
		private Label labelZoomY;
		private NumericUpDown numericZoomX;
		private NumericUpDown numericZoomY;
		private ButtonEx buttonOK;
		private ButtonEx buttonCancel;

		public EditZoom()
		{
			labelZoomX = new Label();
			labelZoomY = new Label();
			numericZoomX = new NumericUpDown();
			numericZoomY = new NumericUpDown();
			buttonOK = new ButtonEx();
			buttonCancel = new ButtonEx();
			SuspendLayout();
			labelZoomX.Location = new Point(12, 16);
			labelZoomX.Size = new Size(120, 20);
			labelZoomX.Text = ResourceManage.GetString("Horizontal zoom (%)");
			labelZoomY.Location = new Point(12, 46);
			labelZoomY.Size = new Size(120, 20);
			labelZoomY.Text = ResourceManage.GetString("Vertical zoom (%)");
			numericZoomX.Location = new Point(138, 14);
			numericZoomX.Size = new Size(70, 20);
			numericZoomY.Location = new Point(138, 44);
			numericZoomY.Size = new Size(70, 20);
			foreach (NumericUpDown numeric in new NumericUpDown[] { numericZoomX, numericZoomY })
			{
				numeric.Minimum = 10;
				numeric.Maximum = 1000;
				numeric.Increment = 10;
			}
			buttonOK.Location = new Point(226, 12);
			buttonOK.Size = new Size(75, 23);
			buttonOK.Text = ResourceManage.GetString("btnOK");
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Location = new Point(226, 42);
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.Text = ResourceManage.GetString("btnCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(313, 80);
			Controls.AddRange(new Control[] { labelZoomX, labelZoomY, numericZoomX, numericZoomY, buttonOK, buttonCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Zoom");
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (m_Grid == null)
				m_Grid = new SlpGrid();
			numericZoomX.Value = Math.Max(numericZoomX.Minimum, Math.Min(numericZoomX.Maximum, m_Grid.m_nZoomX));
			numericZoomY.Value = Math.Max(numericZoomY.Minimum, Math.Min(numericZoomY.Maximum, m_Grid.m_nZoomY));
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			SlpGrid grid = new SlpGrid();
			grid.Copy(m_Grid);
			grid.m_nZoomX = (int)numericZoomX.Value;
			grid.m_nZoomY = (int)numericZoomY.Value;
			m_Grid = grid;
			DialogResult = DialogResult.OK;
		}
	}
}
