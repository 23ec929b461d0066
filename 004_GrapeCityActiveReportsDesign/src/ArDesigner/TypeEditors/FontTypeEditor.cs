/*
 * Lets the property grid edit report font values with the standard Windows font dialog. The
 * report's own Font type is converted to System.Drawing.Font to seed the dialog, and converted
 * back on OK. Two editors share this flow; the input-field variant hides the apply button, color,
 * effects and vertical fonts. Each editor keeps a single dialog and reuses it across edits.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Security;
using System.Windows.Forms;
using SRDM = GrapeCity.ActiveReports.Document.Drawing;


namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[SecurityCritical]
	public sealed class FontTypeEditor : UITypeEditor
	{
		private FontDialog _fontDialog;

		public override object EditValue(ITypeDescriptorContext context,
			IServiceProvider provider, object val)
		{
			// Created on first use and kept, so a value that is not a report font opens the dialog
			// with whatever font it last held.
			if (_fontDialog == null)
			{
				_fontDialog = new FontDialog();
			}
			if (val is SRDM.Font font)
			{
				_fontDialog.Font = new System.Drawing.Font(
						font.Name,
						font.Size,
						font.Style,
						font.Unit,
						font.GdiCharSet,
						font.GdiVerticalFont
					);
			}
			// Cancel returns val as passed in; OK always produces a new report Font, even when val
			// was null or of another type.
			if (_fontDialog.ShowDialog() == DialogResult.OK)
			{
				var dialogFont = _fontDialog.Font;
				val = new GrapeCity.ActiveReports.Document.Drawing.Font(
						dialogFont.Name,
						dialogFont.Size,
						dialogFont.Style,
						dialogFont.Unit,
						dialogFont.GdiCharSet,
						dialogFont.GdiVerticalFont
					);
			}
			return val;
		}

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[SecurityCritical]
	public class InputFieldTextFontTypeEditor : UITypeEditor
	{
		private FontDialog _fontDialog;

		public override object EditValue(ITypeDescriptorContext context,
			IServiceProvider provider, object val)
		{
			if (_fontDialog == null)
			{
				// These options are set only when the dialog is first built.
				_fontDialog = new FontDialog
				{
					ShowApply = false,
					ShowColor = false,
					ShowEffects = false,
					AllowVerticalFonts = false,
				};
			}
			if (val is SRDM.Font font)
			{
				_fontDialog.Font = new System.Drawing.Font(
						font.Name,
						font.Size,
						font.Style,
						font.Unit,
						font.GdiCharSet,
						font.GdiVerticalFont
					);
			}
			if (_fontDialog.ShowDialog() == DialogResult.OK)
			{
				var dialogFont = _fontDialog.Font;
				val = new GrapeCity.ActiveReports.Document.Drawing.Font(
						dialogFont.Name,
						dialogFont.Size,
						dialogFont.Style,
						dialogFont.Unit,
						dialogFont.GdiCharSet,
						dialogFont.GdiVerticalFont
					);
			}
			return val;
		}

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}
	}
}
