/*
 * Checks image dimensions against a size limit and warns the user when the limit is exceeded. The
 * path overload opens the file read-only, letting other readers share it, and passes the stream to
 * the stream overload. The stream overload defers to ImageDimensions.ExceedsLimit.
 */
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ImageSizeValidator
	{
		internal static bool ExceedsSizeLimit(string filePath, out int width, out int height)
		{
			using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return ExceedsSizeLimit(stream, out width, out height);
			}
		}

		internal static bool ExceedsSizeLimit(Stream stream, out int width, out int height)
			=> ImageDimensions.ExceedsLimit(stream, out width, out height);

		internal static bool RejectIfTooLarge(string filePath, IWin32Window owner)
		{
			if (!ExceedsSizeLimit(filePath, out var width, out var height))
				return false;

			// The warning is filled with the measured width and height and the literal 65535.
			// Returning true tells the caller to reject the image.
			MessageBox.Show(
				owner,
				string.Format(CommonResources.ImageTooLargeMessage, width, height, 65535),
				CommonResources.ImageTooLargeCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
			return true;
		}
	}
}
