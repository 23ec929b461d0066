// Written from its caller, the Editor attribute of Backdrop.Picture (a chart Drawing.Image): opens an image
// file and shows the current picture as a thumbnail in the property grid.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Editors
{
	/// <summary>
	/// Picks the picture of a backdrop from an image file.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PictureEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Image files|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.emf;*.wmf|All files|*.*";
				if (dialog.ShowDialog() != DialogResult.OK)
					return value;
				// The file is read whole, so it is not kept open by the image.
				using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(dialog.FileName)))
					return GrapeCity.ActiveReports.Chart.Drawing.Image.FromStream(stream);
			}
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			GrapeCity.ActiveReports.Chart.Drawing.Image picture = e.Value as GrapeCity.ActiveReports.Chart.Drawing.Image;
			if (picture == null)
				return;
			using (System.Drawing.Image image = GdiConversions.ToGdiImage(picture))
				e.Graphics.DrawImage(image, e.Bounds);
		}
	}
}
