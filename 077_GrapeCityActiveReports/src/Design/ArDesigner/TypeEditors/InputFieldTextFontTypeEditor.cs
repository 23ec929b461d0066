/*
 * Modal property-grid editor for an input field's text font. It converts Document.Drawing.Font to
 * System.Drawing.Font and back as FontTypeEditor does. Its dialog hides the Apply button, colour,
 * effects and vertical fonts, so it offers only name, size and style.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[PermissionSet(SecurityAction.InheritanceDemand, Name="FullTrust")]
	[SecurityPermission(SecurityAction.Demand, Flags=SecurityPermissionFlag.UnmanagedCode)]
	[SecurityCritical]
	public class InputFieldTextFontTypeEditor : UITypeEditor
	{
		private FontDialog _fontDialog;

		public override object EditValue(
			ITypeDescriptorContext context, IServiceProvider provider, object val)
		{
			// The restricted options are set once, when the dialog is first created, and stay in
			// force for later edits.
			if (_fontDialog == null)
			{
                _fontDialog = new FontDialog();
                _fontDialog.ShowApply = false;
                _fontDialog.ShowColor = false;
                _fontDialog.ShowEffects = false;
                _fontDialog.AllowVerticalFonts = false;
			}

			var f1 = val as ActiveReports.Document.Drawing.Font;
			if (f1 != null)
			{
				_fontDialog.Font = new System.Drawing.Font
                    (f1.Name, f1.Size, (System.Drawing.FontStyle)f1.Style, (System.Drawing.GraphicsUnit)f1.Unit, f1.GdiCharSet, f1.GdiVerticalFont);
			}

			// Only OK creates a new Font. Cancel returns the original value.
			if (_fontDialog.ShowDialog() == DialogResult.OK)
			{
				var f2 = _fontDialog.Font;
				val = new ActiveReports.Document.Drawing.Font(
					f2.Name, f2.Size, (Document.Drawing.FontStyle)f2.Style, (Document.Drawing.GraphicsUnit)f2.Unit, f2.GdiCharSet, f2.GdiVerticalFont);
			}
			return val;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
