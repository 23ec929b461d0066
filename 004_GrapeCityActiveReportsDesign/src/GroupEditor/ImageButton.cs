using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	/// <summary>
	/// Written from its caller (the group editor's item): an image that acts as a button, its
	/// background in MainColor, MainHoverColor under the mouse and MainClickColor while pressed.
	/// </summary>
	internal class ImageButton : PictureBox
	{
		private Color _mainColor = SystemColors.Control;
		private bool _hover;
		private bool _pressed;

		public Color MainColor
		{
			get { return _mainColor; }
			set { _mainColor = value; UpdateBackColor(); }
		}

		public Color MainHoverColor { get; set; }

		public Color MainClickColor { get; set; }

		protected override void OnMouseEnter(EventArgs e)
		{
			_hover = true;
			UpdateBackColor();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_hover = _pressed = false;
			UpdateBackColor();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_pressed = e.Button == MouseButtons.Left;
			UpdateBackColor();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_pressed = false;
			UpdateBackColor();
			base.OnMouseUp(e);
		}

		private void UpdateBackColor()
		{
			BackColor = _pressed ? MainClickColor : _hover ? MainHoverColor : _mainColor;
		}
	}
}
