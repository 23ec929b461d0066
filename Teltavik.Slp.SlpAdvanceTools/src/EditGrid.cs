// Written for the build: the grid dialog of the label designer (ConfigManager's Grid menu): grid
// size, whether the grid is shown and whether new units snap to it. It edits a copy of the
// label's grid, so m_Grid is replaced only when the user presses OK.
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class EditGrid : FormEx
	{
		/// <summary>The grid of the label: handed in, and after OK a copy with the new settings.</summary>
		public SlpGrid m_Grid;

		private Label labelWidth;
		private Label labelHeight;
		private NumericUpDown numericWidth;
		private NumericUpDown numericHeight;
		private CheckBox checkDispGrid;
		private CheckBox checkSnapToGrid;
		private ButtonEx buttonOK;
		private ButtonEx buttonCancel;

		public EditGrid()
		{
			labelWidth = new Label();
			labelHeight = new Label();
			numericWidth = new NumericUpDown();
			numericHeight = new NumericUpDown();
			checkDispGrid = new CheckBox();
			checkSnapToGrid = new CheckBox();
			buttonOK = new ButtonEx();
			buttonCancel = new ButtonEx();
			SuspendLayout();
			labelWidth.Location = new Point(12, 16);
			labelWidth.Size = new Size(120, 20);
			labelWidth.Text = ResourceManage.GetString("Grid width");
			labelHeight.Location = new Point(12, 46);
			labelHeight.Size = new Size(120, 20);
			labelHeight.Text = ResourceManage.GetString("Grid height");
			numericWidth.Location = new Point(138, 14);
			numericWidth.Size = new Size(70, 20);
			numericHeight.Location = new Point(138, 44);
			numericHeight.Size = new Size(70, 20);
			foreach (NumericUpDown numeric in new NumericUpDown[] { numericWidth, numericHeight })
			{
				numeric.Minimum = 1;
				numeric.Maximum = 1000;
			}
			checkDispGrid.Location = new Point(12, 76);
			checkDispGrid.Size = new Size(196, 20);
			checkDispGrid.Text = ResourceManage.GetString("Show grid");
			checkSnapToGrid.Location = new Point(12, 102);
			checkSnapToGrid.Size = new Size(196, 20);
			checkSnapToGrid.Text = ResourceManage.GetString("Snap to grid");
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
			ClientSize = new Size(313, 134);
			Controls.AddRange(new Control[] { labelWidth, labelHeight, numericWidth, numericHeight, checkDispGrid, checkSnapToGrid, buttonOK, buttonCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Grid");
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (m_Grid == null)
				m_Grid = new SlpGrid();
			numericWidth.Value = Math.Max(numericWidth.Minimum, Math.Min(numericWidth.Maximum, m_Grid.m_nGridWidth));
			numericHeight.Value = Math.Max(numericHeight.Minimum, Math.Min(numericHeight.Maximum, m_Grid.m_nGridHeight));
			checkDispGrid.Checked = m_Grid.m_bDispGrid;
			checkSnapToGrid.Checked = m_Grid.m_bSnapToGrid;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			SlpGrid grid = new SlpGrid();
			grid.Copy(m_Grid);
			grid.m_nGridWidth = (int)numericWidth.Value;
			grid.m_nGridHeight = (int)numericHeight.Value;
			grid.m_bDispGrid = checkDispGrid.Checked;
			grid.m_bSnapToGrid = checkSnapToGrid.Checked;
			m_Grid = grid;
			DialogResult = DialogResult.OK;
		}
	}
}
