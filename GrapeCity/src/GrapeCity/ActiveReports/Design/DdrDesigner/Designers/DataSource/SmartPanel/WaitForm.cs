/*
 * A borderless wait form that shows a centered wait image and, once shown, runs the given action
 * on a BackgroundWorker. When the worker finishes, DialogResult becomes OK if the action threw
 * nothing and Abort if it threw, which closes a form opened with ShowDialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	partial class WaitForm : Form
	{
		Action _action;
		public void SetVisibleIcon(bool flag)
		{
			pictureBox1.Visible = flag;
		}
		BackgroundWorker _worker = new BackgroundWorker();
		public WaitForm(Action action)
		{
			InitializeComponent();
			this._action = action;

			pictureBox1.Image = CommonResources.WaitNotification;			
		}

		private void WaitForm_Shown(object sender, EventArgs e)
		{
			_worker.DoWork += (a, b) =>
			{
				_action.Invoke();
			};

			_worker.RunWorkerCompleted += (a, b) =>
			{
				this.DialogResult = b.Error == null ? DialogResult.OK : DialogResult.Abort;
			};

			_worker.RunWorkerAsync();
		}
	}
}
