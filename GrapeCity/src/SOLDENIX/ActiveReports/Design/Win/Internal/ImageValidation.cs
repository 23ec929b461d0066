/*
 * Checks whether image data can be loaded as a designer image. The two extension overloads decode
 * base64 data and hand a stream and MIME type to IsValidImage, which reports success as a bool.
 */
using System;
using System.IO;
using ARClass2 = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ImageValidation
	{
		/// <summary>
		/// Shows a warning dialog with a single OK button.
		/// </summary>
		public static void ShowInvalidImageMsgBox() => MessageBox.Show(ARClass2.InvalidImage, ARClass2.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

		public static bool IsValid(this GrapeCity.ActiveReports.PageReportModel.EmbeddedImage embeddedImage, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory input)
		{
			// Base64 decoding happens outside the try block in IsValidImage, so malformed base64
			// throws a FormatException instead of returning false.
			MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(embeddedImage.ImageData));
			return IsValidImage(inputStream, embeddedImage.MIMEType, input);
		}

		public static bool IsValid(
			this GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.EmbeddedImageFileArgs embeddedImage, string mimeType, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory input)
		{
			// The MIME type comes from the caller here and not from the image arguments.
			MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(embeddedImage.ImageData));
			return IsValidImage(inputStream, mimeType, input);
		}

		public static bool IsValidImage(Stream inputStream, string mimeType, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory)
		{
			try
			{
				// The data is valid only when FromStream returns something other than
				// DesignImage.Empty; any exception while loading counts as invalid.
				return GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage.FromStream(inputStream, mimeType, fontsFactory) != GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignImage.Empty;
			}
			catch
			{
				return false;
			}
		}
	}
}
