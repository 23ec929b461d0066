/*
 * Draws a flat push button with a centred image, a focus rectangle when focused, and a face that
 * is sunken while the left button holds mouse capture and raised otherwise. Every mouse press,
 * release and focus change invalidates the control, so OnPaint redraws the matching state.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	internal class SleekButton : System.Windows.Forms.UserControl
	{
		private System.Drawing.Image m_image = null;
		private System.ComponentModel.Container components = null;

        public SleekButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Double buffering with all painting done in WM_PAINT leaves OnPaint to draw the whole
            // face without flicker.
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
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
			this.components = new System.ComponentModel.Container();
		}

		protected override void OnMouseDown(MouseEventArgs a) 
		{
			// Capture doubles as the pressed state that OnPaint reads. Invalidating after the base
			// call makes the sunken face appear.
			if (a.Button == MouseButtons.Left)
				Capture = true;
			base.OnMouseDown (a);
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs a) 
		{
			if (a.Button == MouseButtons.Left)
				Capture = false;
			base.OnMouseUp (a);
			Invalidate();
		}

		protected override void OnGotFocus(System.EventArgs a)
		{
			base.OnGotFocus (a);
			Invalidate();
		}

		protected override void OnLostFocus (System.EventArgs a)
		{
			base.OnLostFocus (a);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs a)
		{
			try
			{
				Graphics g = a.Graphics;
				Rectangle r = Rectangle.Empty;
				r.Width = Width;
				r.Height = Height;

				Rectangle.Inflate(r, -SystemInformation.Border3DSize.Width, 
					-SystemInformation.Border3DSize.Height);

				if(Capture)
					ControlPaint.DrawBorder3D(g, r, Border3DStyle.SunkenInner, Border3DSide.All);
				else
					ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedOuter, Border3DSide.All);

				if(this.Image != null)
				{
					// The image is centred unscaled: a 16×16 image on a 24×24 control lands at
					// (4,4). A larger image gets negative offsets and is clipped.
					Rectangle dest = new Rectangle((r.Width - m_image.Width) / 2, (r.Height - m_image.Height) / 2,
						m_image.Width, m_image.Height);
					g.DrawImageUnscaled(m_image, dest);
				}

				if(this.Focused)
					ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(r,-2,-2));
			}
			catch(Exception)
			{
			}
		}

		public Image Image
		{
			get {return m_image;}
			// Setting Image does not invalidate the control, so the new image appears only on the
			// next repaint.
			set {m_image = value;}
		}
	}
}
