/*
 * A borderless-arrow color button whose drop-down is a ColorEditor. It edits a Color that starts
 * as ControlDark.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal partial class ToolStripDropDownColorButton : ToolStripDropDownButtonEx
	{
		public ToolStripDropDownColorButton(IServiceProvider serviceProvider)
		{
			_value = Color.FromKnownColor(KnownColor.ControlDark);
            // Uses the shared editor from a registered ColorEditorService when one exists, and
            // otherwise creates its own.
            var colorEditorService = serviceProvider.GetService(typeof(ColorEditorService)) as ColorEditorService;
            if (colorEditorService == null)
                _colorEditor = new ColorEditor();
            else
                _colorEditor = colorEditorService.Editor;

            this.ShowDropDownArrow = false;
		}

		#region ToolStripItem overrides
		protected override Size DefaultSize
		{
			get
			{
                // 20x22 is the size at 96 DPI, scaled for the current screen.
                return DpiScaler.ScaleToCurrentDpi(new Size(20, 22));
			}
		}
		#endregion

		#region ToolStripDropDownButtonEx overrides
		protected override object SelectValue()
		{
			// Passing this button as the provider makes the editor open its drop-down through the
			// base class's DropDownControl.
			_value = (Color)_colorEditor.EditValue(this, _value);
			return _value;
		}
		#endregion

		#region Editor
		private ColorEditor _colorEditor = null;
		#endregion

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
				// Null is ignored because it cannot be cast to the Color value type.
				if (value == null)
				{
					return ;
				}
				_value = (Color)value;
			}
		}
		#endregion
	}
}
