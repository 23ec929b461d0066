/*
 * A tool strip button that shows the current value's text in a white, bordered box. It edits that
 * value through a BaseFontEditor drop-down.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed partial class ToolStripFontButton : ToolStripDropDownButtonEx
	{
		public ToolStripFontButton(BaseFontEditor service)
		{
			_defaultFont = new Font("Tahoma", (float)8.25);
            _editor = service;
		}

		#region Properties
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal override object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				this.Invalidate();
			}
		}
		#endregion

		#region Overriden methods
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);
			string font = _value != null ? _value.ToString() : string.Empty;
			Rectangle r = this.ContentRectangle;
			Pen p = this.Enabled ? SystemPens.ActiveBorder : SystemPens.InactiveBorder;
			pe.Graphics.DrawRectangle(p, r);
			r.Inflate(-1, -1);
			if (!this.Enabled)
			{
				// When disabled, only the border and an empty disabled string are drawn, so the
				// value text is hidden.
				ControlPaint.DrawStringDisabled(pe.Graphics, string.Empty, _defaultFont, 
					Color.FromKnownColor(KnownColor.ControlLight), r, null);
				return;
			}
			pe.Graphics.FillRectangle(Brushes.White, r);
			pe.Graphics.DrawString(font, _defaultFont, Brushes.Black, r);
		}
		protected override object SelectValue()
		{
            // Matching the editor width to the button lets the drop-down line up with it.
            _editor.Width = this.Width;
			// Assigning through Value invalidates the button, so the new text is painted.
			Value = _editor.EditValue(this, Value); 			

			return Value;
		}
		#endregion
	}
}
