/*
 * Edits a report Font property through a modal FontDialog limited to name, size and style. The
 * report Font is converted to a System.Drawing.Font for the dialog, and the result is converted
 * back when the user confirms.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Summary description for InputFieldTextFontTypeEditor.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), SecurityCritical, SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode), PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
	public class InputFieldTextFontTypeEditor : UITypeEditor
	{
		/// <summary>
		/// The Font dialog
		/// </summary>
		private FontDialog _fontDialog;

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
		{
			if (_fontDialog == null)
			{
				// The dialog is created on first use and kept by this editor, so later edits reuse
				// it along with its last font.
				_fontDialog = new FontDialog { ShowApply = false,ShowColor = false,ShowEffects = false,AllowVerticalFonts = false };
			}
			GrapeCity.ActiveReports.Document.Drawing.Font font = val as GrapeCity.ActiveReports.Document.Drawing.Font;
			// A value that is not a report Font leaves the dialog showing its previous font.
			if (font != null)
			{
				_fontDialog.Font = new System.Drawing.Font(font.Name, font.Size,
					(System.Drawing.FontStyle)font.Style,
					(System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
			}
			if (_fontDialog.ShowDialog() == DialogResult.OK)
			{
				System.Drawing.Font f = _fontDialog.Font;
				// Style and unit are cast between the two enum types, which relies on their
				// numeric values matching. Cancel returns the original value.
				val = new GrapeCity.ActiveReports.Document.Drawing.Font(f.Name, f.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle)f.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)f.Unit, f.GdiCharSet, f.GdiVerticalFont);
			}
			return val;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// The Modal style makes the grid show an ellipsis button.
			return UITypeEditorEditStyle.Modal;
		}
	}
}
