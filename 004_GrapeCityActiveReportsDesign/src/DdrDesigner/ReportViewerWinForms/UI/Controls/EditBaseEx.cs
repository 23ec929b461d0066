/*
 * An abstract control that hosts a TextBox and keeps its Text and BackColor matched both ways. It
 * hides the box while disabled and places it inside an inset content rectangle on every resize. It
 * paints either a flat one-pixel border or a sunken 3D border. Focus, mouse and size events
 * trigger repaints, so the flat border colour follows hover and focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	/// <summary>
	/// Container for a text box 
	/// Always sets TextBox.BackColor equal to BackColor
	/// In addition, the following events are handled: 
	///		PaintEvent -> border is painted according to Flat property
	///		MouseEnter, MouseLeave -> for Flat border color highlighting
	///		TextChanged -> Text Property is set
	/// </summary>
	internal abstract partial class EditBaseEx : Control
	{
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
			TextBox.BackColor = BackColor;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			TextBox.Text = Text;
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			// A disabled control hides the box, and OnPaint fills the background instead.
			TextBox.Visible = base.Enabled;
			base.Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			TextBox.Focus();
			if (Flat)
				base.Invalidate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// The box is repositioned before the base handler raises SizeChanged, so listeners see
			// the new layout.
			SetPosTextBox();
			base.OnSizeChanged (e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			// Width and height are cut by one because DrawRectangle draws one pixel past its size:
			// a 100x20 control gives 0,0,99,19, which covers pixels 0 to 99.
			Rectangle rectangle1 = new Rectangle(0, 0, base.Width - 1, base.Height - 1);
			if (!base.Enabled)
			{
				g.FillRectangle(ControlRendering.Brushes.ControlBackground, rectangle1);
			}
			Color color1 = ControlRendering.Colors.ControlDark;
			if (Flat)
			{
				// The highlight colour needs HotFocus and either hover or focus on the control or
				// its box.
				if ((IsMouseOver || Focused) && HotFocus)
					color1 = ControlRendering.Colors.SelectedText;
				using (Pen pen1 = new Pen(color1))
				{
					g.DrawRectangle(pen1, rectangle1.X, rectangle1.Y, rectangle1.Width, rectangle1.Height);
				}
			}
			else
			{
				// The 3D border takes the full control size, so the earlier one-pixel cut is
				// undone.
				rectangle1.Width++;
				rectangle1.Height++;
				ControlPaint.DrawBorder3D(g, rectangle1, Border3DStyle.Sunken);
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			if (Flat)
				base.Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			if (Flat)
				base.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			if (Flat)
				base.Invalidate();
		}

		private void InvokeMouseEnter(object sender, EventArgs e)
		{
			OnMouseEnter(e);
		}

		private void InvokeMouseLeave(object sender, EventArgs e)
		{
			OnMouseLeave(e);
		}

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			// Edits typed in the box are copied to the outer Text, which OnTextChanged pushes back
			// to the box.
			Text = TextBox.Text;
		}

		private void TextBox_GotFocus(object sender, EventArgs e)
		{
			base.Invalidate();
		}

		private void TextBox_LostFocus(object sender, EventArgs e)
		{
			base.Invalidate();
		}

		private void TextBox_SizeChanged(object sender, EventArgs e)
		{
			// A change in the box's height, for example from a font change, needs recentering and
			// a repaint of the border.
			SetPosTextBox();
			base.Invalidate();
		}

		protected ControlRendering ControlRendering => _controlRendering;

		#region Properties

		/// <summary>
		/// Whether the border is painted flat or not
		/// </summary>
		public virtual bool Flat
		{
			get { return _flat; }
			set
			{
				_flat = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Whether the mouse is over the control or not
		/// </summary>
		public virtual bool IsMouseOver => ClientRectangle.Contains(PointToClient(Cursor.Position));

		/// <summary>
		/// Change the border color when it is on the focus
		/// </summary>
		public bool HotFocus
		{
			get { return _hotFocus; }
			set { _hotFocus = value; }
		}

		public override bool Focused
		{
			// Focus in the inner box counts as focus here, so the flat border stays highlighted
			// while typing.
			get { return base.Focused || TextBox.Focused; }
		}

		protected virtual Rectangle GetContentRect()
		{
			// The content area sits 2 pixels inside every edge, leaving room for the border.
			return new Rectangle(2, 2, base.Width - 4, base.Height - 4);
		}

		protected virtual void SetPosTextBox()
		{
			var rect = GetContentRect();
			// The box sits a further pixel in on each side: a width of 100 gives a content width
			// of 96, so Left is 3 and Width is 94.
			TextBox.Left = rect.Left + 1;
			TextBox.Width = rect.Width - 2;
			if (TextBox.AutoSize)
			{
				// An auto-sized box is centred on the full control height: with Height 24 and a
				// box 16 high, Top is 4.
				TextBox.Top = (base.Height - TextBox.Height)/2;
				TextBox.Height = rect.Height;
			}
			else
			{
				// Otherwise it is centred in the content rect: top 2 plus half of 20 minus 16
				// gives 4.
				TextBox.Top = rect.Top + (rect.Height - TextBox.Height)/2;
			}
		}

		#endregion
	}
}
