// Written for the build: the progress window of the preset key import (TextImport.AutomatedPresetKey.cs). The
// import sets the record count, shows the window, counts each record up and stops when Cancel
// has been pressed. Laid out as ImportProgressShow.
using System;
using System.Windows.Forms;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
	public class ImportProgressShowForPresets : Form
	{
		public int nProgressMaxCount;
		public bool m_bCancel = false;

		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button buttonCancel;

		public ImportProgressShowForPresets()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// progressBar1
			//
			this.progressBar1.Location = new System.Drawing.Point(10, 22);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(426, 23);
			this.progressBar1.TabIndex = 0;
			//
			// buttonCancel
			//
			this.buttonCancel.Location = new System.Drawing.Point(188, 69);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(71, 24);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			//
			// ImportProgressShowForPresets
			//
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(448, 116);
			this.ControlBox = false;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportProgressShowForPresets";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import";
			this.Shown += new System.EventHandler(this.ImportProgressShowForPresets_Shown);
			this.ResumeLayout(false);
		}

		private void ImportProgressShowForPresets_Shown(object sender, EventArgs e)
		{
			this.Text = ResourceManage.GetString("Import from Text File");
			this.progressBar1.Minimum = 0;
			this.progressBar1.Maximum = Math.Max(nProgressMaxCount, 1);
			this.progressBar1.Value = 0;
		}

		/// <summary>
		/// Moves the bar one record on.
		/// </summary>
		public void CountUp()
		{
			if (this.progressBar1.Value < this.progressBar1.Maximum)
			{
				this.progressBar1.Value++;
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			m_bCancel = true;
		}
	}
}
