/*
 * A transparent container that keeps its inner auto-sized label centered both ways. Each change of
 * text or size recomputes the label's position. When the label is wider than the container,
 * characters are trimmed from the end and "..." is appended until it fits.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class TitleBarLabel : UserControl
	{
		private string _text;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Bindable(true)]
		public override string Text
		{
			get => _text;
			set
			{
				_text = value;
				UpdateLabel();
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Bindable(true)]
		public override System.Drawing.Font Font
		{
			get => base.Font;
			// The inner label gets the same font, so its auto-sized width measures the text as
			// drawn.
			set => base.Font = _label.Font = value;
		}

		public TitleBarLabel()
		{
			InitializeComponent();
			UpdateLabel();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateLabel();
		}

		private void UpdateLabel()
		{
			// The full text is tried first; because the label auto-sizes, its Width now reflects
			// that text.
			_label.Text = _text;

			// For example, a width of 524 and a label of 80 give a left of 222; a label of 600
			// gives a negative value and takes the truncation branch.
			var left = (this.Width - _label.Width) / 2;
			if (left >= 0)
			{
				_label.Left = left;
			}
			else
			{
				_label.Left = 0;
				var text = _text;
				// Drops one character per pass and stops at the first fit. If nothing fits, the
				// loop ends with the text empty and the label showing only "...".
				while (!string.IsNullOrEmpty(text))
				{
					text = text.Substring(0, text.Length - 1);
					_label.Text = text + "...";
					if (_label.Width <= this.Width)
						break;
				}
			}

			var top = (this.Height - _label.Height) / 2;
			_label.Top = top;
		}

		protected override void WndProc(ref Message m)
		{
			// Same transparent hit-test handling as TitleBar, so mouse input over the title goes
			// to the window beneath.
			if (m.Msg == 0x84)
			{
				m.Result = (IntPtr)(-1);
				return;
			}
			base.WndProc(ref m);
		}
	}
}
