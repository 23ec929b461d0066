/*
 * Shows a borderless, centered wait image while a supplied action runs on a BackgroundWorker, and
 * closes itself by setting DialogResult to OK once the worker finishes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal class WaitForm : Form
    {
        private Action _action;
        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        /// <summary>
        /// The form's AliceBlue background is its TransparencyKey, so hiding the image leaves
        /// nothing of the form visible.
        /// </summary>
        public void SetVisibleIcon(bool isShow)
        {
            pictureBox1.Visible = isShow;
        }
        private BackgroundWorker _worker = new BackgroundWorker();
        public WaitForm(Action action)
        {
            InitializeComponent();
            _action = action;
            pictureBox1.Image = CommonResources.WaitNotification;
        }
        /// <summary>
        /// The action starts only once the form is on screen. The completion handler runs on the UI
        /// thread that called RunWorkerAsync and sets DialogResult there; it ignores the event
        /// arguments, so an exception from the action still ends with OK.
        /// </summary>
        private void WaitForm_Shown(object sender, EventArgs e)
        {
            _worker.DoWork += (_, __) =>
            {
                _action.Invoke();
            };
            _worker.RunWorkerCompleted += (_, __) =>
            {
                DialogResult = DialogResult.OK;
            };
            _worker.RunWorkerAsync();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pictureBox1 = new PictureBox();
            ((ISupportInitialize) pictureBox1).BeginInit();
            SuspendLayout();
            // pictureBox1
            pictureBox1.Dock = DockStyle.Fill;
            pictureBox1.Location = new Point(0, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(292, 262);
            pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // WaitForm
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.AliceBlue;
            ClientSize = new Size(292, 262);
            Controls.Add(pictureBox1);
            FormBorderStyle = FormBorderStyle.None;
            Name = "WaitForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "WaitForm";
            TransparencyKey = BackColor;
            Shown += WaitForm_Shown;
            ((ISupportInitialize) pictureBox1).EndInit();
            ResumeLayout(false);
        }
    }
}
