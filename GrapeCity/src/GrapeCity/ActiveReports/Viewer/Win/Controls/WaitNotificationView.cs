/*
 * A control that fills its parent with a centered wait image on a white background. It starts
 * hidden, so callers show it by setting Visible, and it disposes its picture box along with
 * itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    sealed class WaitNotificationView : Control
    {
        private readonly PictureBox _pictureBox;

        public WaitNotificationView()
        {
            SuspendLayout();
            Dock = DockStyle.Fill;
            _pictureBox = new PictureBox();
            _pictureBox.Image = Properties.Resources.WaitNotification;
            _pictureBox.BackColor = Color.White;
            // The size is taken from the image, but the Fill dock set below governs the final
            // bounds.
            _pictureBox.Size = new Size(_pictureBox.Image.Width, _pictureBox.Image.Height);
            _pictureBox.TabStop = false;
            _pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            _pictureBox.Dock = DockStyle.Fill;
            Controls.Add(_pictureBox);
            Name = "WaitNotificationView";
            Visible = false;
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                // The picture box is created in the constructor, so it is always present to
                // dispose here.
                _pictureBox.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
