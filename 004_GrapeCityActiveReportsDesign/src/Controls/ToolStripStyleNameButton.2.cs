/*
 * A tool strip button that shows the current style name in a white, bordered box and edits it
 * through a StyleNameEditor drop-down. It also serves as the editor's service provider. It returns
 * the base class's editor service and item services first, then falls back to the designer host
 * for everything else.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed partial class ToolStripStyleNameButton : ToolStripDropDownButtonEx, IServiceProvider
	{
		public ToolStripStyleNameButton(StyleNameEditor editor, Designer designer)
		{
            _defaultFont = new Font("Tahoma", (float)8.25);
            _editor = editor;
            _designer = designer;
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
			// The value's ToString is drawn as-is, and a null value draws an empty box.
			string font = _value != null ? _value.ToString() : string.Empty;
			Rectangle r = this.ContentRectangle;
			Pen  p = this.Enabled ? SystemPens.ActiveBorder : SystemPens.InactiveBorder;
			pe.Graphics.DrawRectangle(p, r);
			r.Inflate(-1, -1);
			if (!this.Enabled)
			{
				ControlPaint.DrawStringDisabled(pe.Graphics, string.Empty, _defaultFont, 
					Color.FromKnownColor(KnownColor.ControlLight), r, null);
				return;
			}
			pe.Graphics.FillRectangle(Brushes.White, r);
			pe.Graphics.DrawString(font, _defaultFont, Brushes.Black, r);
		}
		protected override object SelectValue()
		{
            // The editor's drop-down is sized to the button's width before editing starts.
            _editor.Width = this.Width;
            Value = _editor.EditValue(this, Value);

			return Value;
		}
		#endregion
        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            // The base lookup answers IWindowsFormsEditorService with this button, so the
            // drop-down stays hosted here.
            var result = base.GetService(serviceType);
            if (result != null)
                return result;
            // Other services the editor asks for, such as designer services, come from the
            // designer host.
            return _designer.DesignerHost.GetService(serviceType);
        }

        #endregion
    }
}
