/*
 * A picture box that changes its BackColor with the mouse. It switches to MainHoverColor on enter,
 * MainClickColor on press, and MainColor on release or leave.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class HoverColorBox : PictureBox
	{
		private IContainer components;

		public Color MainColor { get; set; }

		public Color MainHoverColor { get; set; }

		public Color MainClickColor { get; set; }

		#region Constructors

		public HoverColorBox()
		{
			this.InitializeComponent();

			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
			MouseDown += OnMouseDown;
			MouseUp += OnMouseUp;

			DoubleBuffered = true;
		}

		#endregion
		#region Mouse

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			BackColor = MainClickColor;
		}

		/// <summary>
		/// Returns to MainColor rather than the hover color, even when the pointer is still over
		/// the box.
		/// </summary>
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			BackColor = MainColor;
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			BackColor = MainHoverColor;
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			BackColor = MainColor;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
