/*
 * Lets a property grid replace an image-like property by choosing a file. The modal edit style
 * gives the property an ellipsis button. EditValue shows a single-file open dialog, reads the file
 * into memory and builds the new value with the property type's FromStream(Stream) method.
 * Cancelling returns the old value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// UI editor for images
	/// </summary>
	public class ImageUIEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var dialog = new OpenFileDialog
			{
				Filter = CommonResources.SectionImageFilesFilter,
				CheckFileExists = true,
				CheckPathExists = true,
				ValidateNames = true,
				Multiselect = false
			};

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                using (var ms = new MemoryStream(File.ReadAllBytes(dialog.FileName)))
                {
                    // The method is looked up by reflection and invoked with no target object, so
                    // it must be static. If the type has no such method, the result is null rather
                    // than the old value.
                    return context.PropertyDescriptor.PropertyType.GetMethod("FromStream",
                        new[] { typeof(Stream)})?.Invoke(null, new[] { ms });
                }
            }
            return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
