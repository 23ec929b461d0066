using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Summary description for FontTypeEditor.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), SecurityCritical, SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode), PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
	public sealed class FontTypeEditor : UITypeEditor
	{
		#region FIELDS
		/// <summary>
		/// The Font dialog
		/// </summary>
		private FontDialog _fontDialog;
		#endregion	//	FIELDS

		/// <summary>
		/// Edits the specified object's value using the editor style indicated by the <see cref="UITypeEditor.GetEditStyle()">GetEditStyle()</see> method.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
		/// <param name="provider">An <see cref="IServiceProvider" /> that this editor can use to obtain services.</param>
		/// <param name="val">The object to edit.</param>
		/// <returns>The new value of the object. If the value of the object has not changed, this should return the same object it was passed.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
		{
			// One dialog is kept per editor instance and reused, so its options last between
			// edits.
			if (_fontDialog == null)
			{
				_fontDialog = new FontDialog();
			}
			GrapeCity.ActiveReports.Document.Drawing.Font font = val as GrapeCity.ActiveReports.Document.Drawing.Font;
			if (font != null)
			{
				// A new System.Drawing.Font is built from the value's fields, so the dialog opens
				// on the current font.
				_fontDialog.Font = new System.Drawing.Font(font.Name, font.Size,
					(System.Drawing.FontStyle)font.Style,
					(System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
			}
			// Cancelling returns the value as passed. OK always returns a new font object built
			// from the dialog's choice.
			if (_fontDialog.ShowDialog() == DialogResult.OK)
			{
				System.Drawing.Font f = _fontDialog.Font;
				val = new GrapeCity.ActiveReports.Document.Drawing.Font(f.Name, f.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle)f.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)f.Unit, f.GdiCharSet, f.GdiVerticalFont);
			}
			return val;
		}

		/// <summary>
		/// Gets the editor style used by the <see cref="EditValue(ITypeDescriptorContext,IServiceProvider,System.Object)">EditValue</see> method.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
		/// <returns>A <see cref="UITypeEditorEditStyle" />value that indicates the style of editor used by the <see cref="EditValue(ITypeDescriptorContext,IServiceProvider,System.Object)">EditValue</see> method. If the <see cref="UITypeEditor" /> does not support this method, then <see cref="GetEditStyle()">GetEditStyle</see> will return <see cref="UITypeEditorEditStyle.None" />.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
