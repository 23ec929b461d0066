/*
 * Shows a borderless, centered, transparent-backed form with a wait image while a given action
 * runs on a BackgroundWorker thread. When the worker completes, the form sets its DialogResult,
 * which ends a modal show with OK on success or Abort on error.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal partial class WaitForm : Form
	{
		public WaitForm(Action action)
		{
			_worker = new System.ComponentModel.BackgroundWorker();
			InitializeComponent();
			_action = action;
			pictureBox1.Image = Design.Resources.CommonResources.WaitNotification;
		}

		/// <summary>
		/// 指定した値を visible プロパティに設定します。
		/// </summary>
		/// <param name="visible">指定する値。</param>
		public void SetVisibleIcon(bool visible)
		{
			pictureBox1.Visible = visible;
		}

		private void WaitForm_Shown(object sender, EventArgs e)
		{
			// Work starts only once the form is on screen. The action runs on a worker thread, so
			// it must not touch controls directly, and a null action fails there and yields Abort.
			_worker.DoWork += (_, __) => {
				_action();
			};
			_worker.RunWorkerCompleted += (_, e) => {
				// Setting DialogResult on a modally shown form closes it, so ShowDialog returns
				// once the action finishes. An exception from the action is not rethrown here;
				// the result is Abort instead of OK.
				DialogResult = e.Error == null ? DialogResult.OK : DialogResult.Abort;
			};
			_worker.RunWorkerAsync();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			this.SuspendLayout();
			// pictureBox1
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(292, 262);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// WaitForm
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(292, 262);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "WaitForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WaitForm";
			this.TransparencyKey = this.BackColor;
			this.Shown += new System.EventHandler(this.WaitForm_Shown);
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			this.ResumeLayout(false);

		}
	}
}
