/*
 * Draws the side button of an edit box and tracks its pressed and hover state. The button's
 * rectangle and the remaining content rectangle both come from ControlRendering, using the same
 * Flat, ButtonWidth and ButtonAlign values, so the two areas fit together. A left press sets the
 * pressed flag only when the cursor is over the button, and release clears it. OnPaint then draws
 * the button from that flag and from the hover and focus state.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	internal abstract partial class ButtonEditBaseEx : EditBaseEx
	{
		protected ButtonEditBaseEx(System.IServiceProvider serviceProvider, IThemeManager themeManager = null) : base(serviceProvider, themeManager)
		{
			// The width is kept in 96-DPI units, and ButtonWidth converts it through
			// ScaleToCurrentDpiX on every read.
			_buttonWidthAt96Dpi = 16;
			_buttonAlign = ButtonAlign.Right;
		}

		public Rectangle GetButtonRect(Rectangle rect)
		{
			return ControlRendering.GetButtonRect(rect, Flat, ButtonWidth, ButtonAlign);
		}

		protected Rectangle GetPaintRect()
		{
			// One pixel is taken off each size so that an outline drawn on these edges stays
			// inside the client area; a 100x20 client gives 0,0,99,19.
			return new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
		}

		protected override Rectangle GetContentRect()
		{
			return ControlRendering.GetContentRect(GetPaintRect(), Flat, ButtonWidth, ButtonAlign);
		}

		protected bool IsMouseOverButton
		{
			get
			{
				Rectangle rect = GetButtonRect(ClientRectangle);
				// Cursor.Position is in screen coordinates, so it is converted to client
				// coordinates before the hit test.
				return rect.Contains(PointToClient(Cursor.Position));
			}
		}

		public virtual ButtonAlign ButtonAlign
		{
			get => _buttonAlign;
			set
			{
				_buttonAlign = value;
				// Layout depends on the button's side, so it is recomputed before the repaint.
				SetPosTextBox();
				Invalidate();
			}
		}

		public virtual int ButtonWidth => ControlRendering.ScaleToCurrentDpiX(_buttonWidthAt96Dpi);

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics graphics = e.Graphics;

			Rectangle buttonRect = GetButtonRect(ClientRectangle);
			ControlRendering.DrawButton(graphics, buttonRect, null, _isPressed, Focused || IsMouseOver,
				IsMouseOverButton, Enabled, Flat, ControlRendering.Colors);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if ((e.Button & MouseButtons.Left) > 0)
			{
				// A press on the text area clears the flag, so only a press that lands on the
				// button draws it pressed.
				_isPressed = IsMouseOverButton;
				Focus();
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if ((e.Button & MouseButtons.Left) > 0)
			{
				_isPressed = false;
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (Flat)
			{
				// In flat style every move repaints, so the button's hover look follows
				// IsMouseOverButton.
				Invalidate();
			}
		}
	}
}
