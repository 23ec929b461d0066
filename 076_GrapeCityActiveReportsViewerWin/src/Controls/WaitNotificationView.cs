/*
 * A full-fill overlay that shows the wait image centred on white. It starts hidden and owns its
 * picture box.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Properties;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
	internal sealed class WaitNotificationView : Control
	{
		private readonly PictureBox _pictureBox;
		public WaitNotificationView()
		{
			SuspendLayout();

			Dock = DockStyle.Fill;
			_pictureBox = new PictureBox();
			_pictureBox.Image = Resources.WaitNotification;
			_pictureBox.BackColor = Color.White;
			_pictureBox.Size = new Size(_pictureBox.Image.Width, _pictureBox.Image.Height);
			_pictureBox.TabStop = false;
			_pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			_pictureBox.Dock = DockStyle.Fill;
			Controls.Add(_pictureBox);
			Name = "WaitNotificationView";
			// Starts hidden; the control hosting it decides when to show it.
			Visible = false;
			ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The picture box is disposed only on an explicit Dispose, not during
				// finalization.
				_pictureBox.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
