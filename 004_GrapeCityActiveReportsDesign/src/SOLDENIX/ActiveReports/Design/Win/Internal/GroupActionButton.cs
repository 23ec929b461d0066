/*
 * Makes a picture box act as a flat button by switching its background color as the mouse enters,
 * presses, releases and leaves. The owner sets the three colors, and both release and leave
 * restore MainColor.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed partial class GroupActionButton : PictureBox
	{
		private System.ComponentModel.IContainer components = null;

		public Color MainColor { get; set; }

		public Color MainHoverColor { get; set; }

		public Color MainClickColor { get; set; }

		public GroupActionButton()
		{
			this.InitializeComponent();

			this.MouseEnter += OnMouseEnter;
			this.MouseLeave += OnMouseLeave;
			this.MouseDown += OnMouseDown;
			this.MouseUp += OnMouseUp;
			this.DoubleBuffered = true;
		}

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			this.BackColor = MainClickColor;
		}

		/// <summary>
		/// Release restores MainColor even while the pointer is still over the button, so the hover
		/// color comes back only on the next MouseEnter.
		/// </summary>
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			this.BackColor = MainColor;
		}

		private void OnMouseEnter(object sender, System.EventArgs e)
		{
			this.BackColor = MainHoverColor;
		}

		private void OnMouseLeave(object sender, System.EventArgs e)
		{
			this.BackColor = MainColor;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			this.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this).EndInit();
			this.ResumeLayout(false);
		}
	}
}
