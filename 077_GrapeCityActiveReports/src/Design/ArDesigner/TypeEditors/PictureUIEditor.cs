using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Design;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Lets the user pick an image file.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PictureUIEditor : UITypeEditor
	{
		/// <summary>
		/// This method presents the image file dialog to the user and returns
		/// the selected file's content as a Base64 string.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Only the one selected file is read, and its bytes are returned Base64-encoded in
			// place of the old value.
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = CommonResources.SectionImageFilesFilter;
			dialog.CheckFileExists = true;
			dialog.ValidateNames = true;
			dialog.CheckPathExists = true;
			dialog.Multiselect = false;

			// Cancelling the dialog keeps the existing value. A read error from File.ReadAllBytes
			// propagates to the caller.
			if (dialog.ShowDialog() == DialogResult.OK)
				return Convert.ToBase64String(File.ReadAllBytes(dialog.FileName));

			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
