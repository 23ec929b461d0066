/*
 * Checks whether image bytes, given as base64 text or a stream, load as a design-time image, and
 * shows a warning box for images a caller finds invalid.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static class ImageValidator
{
	public static void ShowInvalidImageMsgBox(IWin32Window owner)
	{
		MessageBox.Show(owner, CommonResources.InvalidImage, CommonResources.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
	}

	public static bool IsValid(this EmbeddedImage image, IFontsFactory fontsFactory)
	{
		// Base64 decoding runs before the try in IsValidImage, so malformed ImageData throws
		// FormatException to the caller instead of returning false.
		return IsValidImage(new MemoryStream(Convert.FromBase64String(image.ImageData)), image.MIMEType, fontsFactory);
	}

	public static bool IsValid(this EmbeddedImageFileArgs image, string mimeType, IFontsFactory fontsFactory)
	{
		return IsValidImage(new MemoryStream(Convert.FromBase64String(image.ImageData)), mimeType, fontsFactory);
	}

	public static bool IsValidImage(Stream data, string mimeType, IFontsFactory fontsFactory)
	{
		try
		{
			// Getting back the shared DesignImage.Empty instance counts as invalid.
			return !ReferenceEquals(DesignImage.FromStream(data, mimeType, fontsFactory), DesignImage.Empty);
		}
		catch
		{
			// Any exception while loading also means invalid.
			return false;
		}
	}
}
