/*
 * Lets a property grid edit an image-typed property through a modal open-file dialog. GetEditStyle
 * reports Modal, and EditValue reads the chosen file into memory and builds the new value by
 * calling the property type's FromStream(Stream) method through reflection.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Standard UITypeEditor to support section's Image properties.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ImageUIEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			OpenFileDialog dlg = new OpenFileDialog()
			{
				Filter = CommonResources.SectionImageFilesFilter,
				CheckFileExists = true,
				CheckPathExists = true,
				ValidateNames = true,
				Multiselect = false
			};

			// Cancelling hands back the incoming value, so the property stays unchanged.
			if (dlg.ShowDialog() != DialogResult.OK)
				return value;

			using (var s = new MemoryStream(File.ReadAllBytes(dlg.FileName)))
			{
#pragma warning disable PC001 // API not supported on all platforms
				// If the property type has no public FromStream taking a Stream, the ?. makes the
				// new value null.
				return context.PropertyDescriptor.PropertyType.GetMethod("FromStream", new Type[] { typeof(Stream) })?
					.Invoke(null, new object[] { s });
#pragma warning restore PC001 // API not supported on all platforms
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
