/*
 * Renders a live preview of a four-sided border and reports which edge the user clicks. The owner
 * fills m_borderContext. The background pass draws the sunken frame, the corner markers and
 * centred sample text. The paint pass turns the context into a Border and renders it between the
 * markers, in inches. A left click near an edge raises BorderClick with that edge, followed by the
 * normal Click.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;

	internal class BorderPreview
		: UserControl
	{
		internal struct BorderContext
		{
			public FormatDialogBorderLineStyle LeftStyle;
			public Color LeftColor;

			public FormatDialogBorderLineStyle TopStyle;
			public Color TopColor;

			public FormatDialogBorderLineStyle RightStyle;
			public Color RightColor;

			public FormatDialogBorderLineStyle BottomStyle;
			public Color BottomColor;

			public bool Shadow;
		}

		/// <summary>
		/// This field is read on every OnPaint. Assigning it does not trigger a repaint, so a
		/// change shows only after the control is next painted.
		/// </summary>
		internal BorderContext m_borderContext;

		/// <summary>
		/// Pixel inset from each control edge to the corner markers. The same rectangle is the base
		/// for both border drawing and hit testing.
		/// </summary>
		private readonly int MARKERMARGIN = 10;
		/// <summary>
		/// Click tolerance in pixels around each edge when hit testing.
		/// </summary>
		private readonly int BORDERGRAVITY = 12;

		public BorderPreview()
		{
			BackColor = Color.FromKnownColor(KnownColor.ControlLightLight);
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		protected override void OnPaintBackground(PaintEventArgs a)
		{
			Graphics g = a.Graphics;

			Rectangle baseRect = new Rectangle(0, 0, Width, Height);

			SolidBrush backBrush = new SolidBrush(BackColor);
			SolidBrush textBrush = new SolidBrush(ForeColor);

			ControlPaint.DrawBorder3D(g, baseRect, Border3DStyle.Sunken, Border3DSide.All);

			Rectangle r1 = Rectangle.Inflate(baseRect,
				-SystemInformation.Border3DSize.Width,
				-SystemInformation.Border3DSize.Height);

			g.FillRectangle(backBrush, r1);

			Rectangle r2 = Rectangle.Inflate(baseRect, -MARKERMARGIN, -MARKERMARGIN);
			DrawMarker(g, r2.Left, r2.Top);
			DrawMarker(g, r2.Left, r2.Bottom);
			DrawMarker(g, r2.Right, r2.Top);
			DrawMarker(g, r2.Right, r2.Bottom);

			string text = "Text";
			// The text is measured within the marker rectangle and centred relative to it. The
			// MARKERMARGIN offset then shifts those coordinates into control space.
			SizeF s = new SizeF(r2.Size.Width, r2.Size.Height);
			s = g.MeasureString(text, Font, s);
			PointF p = PointF.Empty;
			p.X = (r2.Width - s.Width) / 2;
			p.Y = (r2.Height - s.Height) / 2;

			RectangleF r = new RectangleF(p, s);
			r.Offset(MARKERMARGIN, MARKERMARGIN);

			g.DrawString(text, Font, textBrush, r);

			textBrush.Dispose();
			backBrush.Dispose();
		}

		protected override void OnPaint(PaintEventArgs a)
		{
			Graphics g = a.Graphics;
			Border borders = new Border();
			// Undefined becomes None, and every other value is cast directly, so the two enums
			// must share numeric values. A side's colour is copied only when its style is defined.
			borders.LeftStyle = m_borderContext.LeftStyle == FormatDialogBorderLineStyle.Undefined ? BorderLineStyle.None : (BorderLineStyle)m_borderContext.LeftStyle;
			if (m_borderContext.LeftStyle != FormatDialogBorderLineStyle.Undefined)
				borders.LeftColor = m_borderContext.LeftColor;
			borders.TopStyle = m_borderContext.TopStyle == FormatDialogBorderLineStyle.Undefined ? BorderLineStyle.None : (BorderLineStyle)m_borderContext.TopStyle;
			if (m_borderContext.TopStyle != FormatDialogBorderLineStyle.Undefined)
				borders.TopColor = m_borderContext.TopColor;
			borders.RightStyle = m_borderContext.RightStyle == FormatDialogBorderLineStyle.Undefined ? BorderLineStyle.None : (BorderLineStyle)m_borderContext.RightStyle;
			if (m_borderContext.RightStyle != FormatDialogBorderLineStyle.Undefined)
				borders.RightColor = m_borderContext.RightColor;
			borders.BottomStyle = m_borderContext.BottomStyle == FormatDialogBorderLineStyle.Undefined ? BorderLineStyle.None : (BorderLineStyle)m_borderContext.BottomStyle;
			if (m_borderContext.BottomStyle != FormatDialogBorderLineStyle.Undefined)
				borders.BottomColor = m_borderContext.BottomColor;

			var rect = new Rectangle(0, 0, Width, Height);
			rect.Inflate(-MARKERMARGIN, -MARKERMARGIN);
			// The rectangle is shrunk on each side by half of that side's margin from GetMargins
			// at scale 1.
			var width = borders.GetMargins(1f);
			rect = Rectangle.FromLTRB(
				rect.Left + width.Left / 2,
				rect.Top + width.Top / 2,
				rect.Right - width.Right / 2,
				rect.Bottom - width.Bottom / 2);
			// BorderRenderer works in inches, so pixel values are divided by the device DPI. For
			// example, x = 10 at 96 DPI becomes about 0.104 in.
			var rectInch = new RectangleF(rect.X / g.DpiX, rect.Y / g.DpiY, rect.Width / g.DpiX, rect.Height / g.DpiY);
			BorderRenderer.Render(borders, g, rectInch, false);
		}

		static private void DrawMarker(Graphics g, int x, int y)
		{
			Pen p = new Pen(Color.FromKnownColor(KnownColor.ControlDark), 1);
			g.DrawLine(p, x - 3, y, x + 3, y);
			g.DrawLine(p, x, y - 3, x, y + 3);
			p.Dispose();
		}

		protected override void OnMouseDown(MouseEventArgs a)
		{
			// Buttons other than the left one raise Click with no edge test.
			if (a.Button != MouseButtons.Left)
			{
				OnClick(a);
				return;
			}

			Point p = new Point(a.X, a.Y);
			Rectangle baseRect = new Rectangle(0, 0, Width, Height);
			baseRect.Inflate(-MARKERMARGIN, -MARKERMARGIN);

			// Edges are tested in the order top, left, right, bottom, and the first band
			// containing the point wins. Take a 100×80 control: baseRect is (10,10,80,60), and the
			// top band covers y −2..21 for x 10..89. A click at (15,15) therefore selects Top, and
			// (5,40) selects Left. A left click outside every band raises neither event.
			Rectangle r = baseRect;
			r.Y -= BORDERGRAVITY;
			r.Height = 2 * BORDERGRAVITY;
			if (r.Contains(p))
			{
				OnBorderClick(FormatBorderDialog.BorderEdges.Top);
				OnClick(a);
				return;
			}

			r = baseRect;
			r.X -= BORDERGRAVITY;
			r.Width = 2 * BORDERGRAVITY;
			if (r.Contains(p))
			{
				OnBorderClick(FormatBorderDialog.BorderEdges.Left);
				OnClick(a);
				return;
			}

			r = baseRect;
			r.Width += BORDERGRAVITY;
			// Setting X after widening keeps the width, so the band starts BORDERGRAVITY pixels
			// left of baseRect.Right.
			r.X = r.Right - 2 * BORDERGRAVITY;
			if (r.Contains(p))
			{
				OnBorderClick(FormatBorderDialog.BorderEdges.Right);
				OnClick(a);
				return;
			}

			r = baseRect;
			r.Height += BORDERGRAVITY;
			r.Y = r.Bottom - 2 * BORDERGRAVITY;
			if (r.Contains(p))
			{
				OnBorderClick(FormatBorderDialog.BorderEdges.Bottom);
				OnClick(a);
				return;
			}
		}

		internal delegate void BorderClickHandler(FormatBorderDialog.BorderEdges edge);

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Action"), System.ComponentModel.Description("Occurs when a border edge of the previewed border is clicked on.")]
		internal event BorderClickHandler BorderClick;

		/// <summary>
		/// Raises BorderClick only when a handler is attached.
		/// </summary>
		internal virtual void OnBorderClick(FormatBorderDialog.BorderEdges edge)
		{
			if (BorderClick!= null)
				BorderClick(edge);
		}
	}
}
