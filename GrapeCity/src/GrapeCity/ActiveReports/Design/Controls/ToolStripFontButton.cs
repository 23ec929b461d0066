/*
 * Draws a toolbar button as a bordered white box holding the current value's text in an 8.25-point
 * Tahoma font, and lets the user change that value through the supplied font editor. SelectValue
 * matches the editor's width to the button and runs EditValue with the button as provider. It
 * stores the result through Value, whose setter invalidates the button so the new text is painted.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
	using System.Drawing;
	using System.Windows.Forms;

	internal sealed class ToolStripFontButton : ToolStripDropDownButtonEx
	{
		private readonly BaseFontEditor _editor;
		private object _value;
		private readonly Font _defaultFont = new Font("Tahoma", 8.25f);

		/// <summary>
		/// Initializes a new instance of the ToolStripFontButton class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public ToolStripFontButton(BaseFontEditor editor)
		{
			this._editor = editor;
		}

		internal override object Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// A null value paints as an empty box.
			string name = this._value == null ? string.Empty : this._value.ToString();
			Rectangle contentRectangle = this.ContentRectangle;
			Pen rectPen = this.Enabled ? SystemPens.ActiveBorder : SystemPens.InactiveBorder;
			e.Graphics.DrawRectangle(rectPen, contentRectangle);
			// Shrinks the area inward by one pixel so the white fill leaves the border visible.
			contentRectangle.Inflate(-1, -1);
			if (!this.Enabled)
			{
				// When disabled, only the border is drawn, because this call is given an empty
				// string.
				ControlPaint.DrawStringDisabled(e.Graphics, string.Empty, _defaultFont, Color.FromKnownColor(KnownColor.ControlLight), contentRectangle, null);
				return;
			}
			e.Graphics.FillRectangle(Brushes.White, contentRectangle);
			e.Graphics.DrawString(name, _defaultFont, Brushes.Black, contentRectangle);
		}

		protected override object SelectValue()
		{
			// The width is set before EditValue runs, so the editor gets the button's current
			// width.
			this._editor.Width = this.Width;
			this.Value = this._editor.EditValue(this, this.Value);
			return this.Value;
		}
	}
}
