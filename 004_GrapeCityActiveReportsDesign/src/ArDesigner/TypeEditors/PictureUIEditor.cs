/*
 * Lets the user pick an image file in a modal open dialog and returns the file's contents as a
 * Base64 string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PictureUIEditor : UITypeEditor
	{
		/// <summary>
		/// Only one existing file with a valid path can be chosen. The whole file is read into
		/// memory at once, and cancelling returns value unchanged.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
			object value)
		{
			var fr = new OpenFileDialog
			{
				Filter = CommonResources.SectionImageFilesFilter,
				CheckFileExists = true,
				ValidateNames = true,
				CheckPathExists = true,
				Multiselect = false
			};
			return fr.ShowDialog() == DialogResult.OK ? Convert.ToBase64String(File.ReadAllBytes(fr.FileName)) : value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
