/*
 * Checks whether image data can be loaded as a design image, and shows a warning dialog when it
 * cannot. The two IsValid extensions decode the base64 ImageData into a memory stream and pass it,
 * with a MIME type, to IsValidImage.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ImageValidation
	{
		public static void ShowInvalidImageMsgBox()
		{
			MessageBox.Show(CommonResources.InvalidImage, CommonResources.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		public static bool IsValid(this EmbeddedImage image, IFontsFactory fontsFactory) =>
			IsValidImage(new MemoryStream(Convert.FromBase64String(image.ImageData)), image.MIMEType, fontsFactory);

		public static bool IsValid(this GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.EmbeddedImageFileArgs image,
			string mimeType, IFontsFactory fontsFactory) =>
			IsValidImage(new MemoryStream(Convert.FromBase64String(image.ImageData)), mimeType, fontsFactory);

		/// <summary>
		/// An image is valid when DesignImage.FromStream returns something other than
		/// DesignImage.Empty. Any exception from that load gives false.
		/// </summary>
		public static bool IsValidImage(Stream stream, string mimeType, IFontsFactory fontsFactory)
		{
			try
			{
				return DesignImage.FromStream(stream, mimeType, fontsFactory) != DesignImage.Empty;
			}
			catch
			{
				return false;
			}
		}
	}
}
