/*
 * Lets the user pick one existing image file through a modal dialog and returns the file's bytes
 * as a Base64 string. If the dialog is cancelled, the previous value is returned.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <exclude />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PictureUIEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = CommonResources.SectionImageFilesFilter;
			openFileDlg.CheckFileExists = true;
			openFileDlg.ValidateNames = true;
			openFileDlg.CheckPathExists = true;
			openFileDlg.Multiselect = false;

			// The whole file is read into memory and encoded as is; the filter only limits which
			// files the dialog lists.
			if (openFileDlg.ShowDialog() == DialogResult.OK)
				return Convert.ToBase64String(File.ReadAllBytes(openFileDlg.FileName));
			else
				return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
