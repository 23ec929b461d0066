using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	static internal class ImageSizeValidator
	{
		internal static bool ExceedsSizeLimit(string filePath, out int width, out int height)
		{
			// FileMode.Open throws if the file is missing. FileShare.Read lets others read the
			// file meanwhile, and the stream is closed after the check.
			using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return ExceedsSizeLimit(fileStream, out width, out height);
			}
		}

		internal static bool ExceedsSizeLimit(Stream stream, out int width, out int height)
		{
			return ReportsCore.Tools.ImageDimensions.ExceedsLimit(stream, out width, out height);
		}

		/// <summary>
		/// Checks image dimensions at <paramref name="filePath"/>
		/// </summary>
		/// <param name="filePath">Path to image file</param>
		/// <param name="owner">Owner window for MessageBox</param>
		/// <returns>true if image exceeds size limit and can not be processed</returns>
		internal static bool RejectIfTooLarge(string filePath, IWin32Window owner)
		{
			int width, height;
			if (!ExceedsSizeLimit(filePath, out width, out height))
				return false;

			// The message is formatted with width, height and ushort.MaxValue (65535), in that
			// order.
			MessageBox.Show(owner,
				string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.ImageTooLargeMessage,
					width, height, ushort.MaxValue),
				GrapeCity.ActiveReports.Design.Resources.CommonResources.ImageTooLargeCaption,
				MessageBoxButtons.OK, MessageBoxIcon.Warning);
			// True tells the caller the image was rejected and the user has been warned.
			return true;
		}
	}
}
