using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Interface to provide image conversion
	/// </summary>
	public interface IImageConverterService
	{
		/// <summary>
		/// Converts image to one of specified formats
		/// </summary>
		/// <param name="imageStream">Image stream to convert</param>
		/// <param name="allowedFormats">List of possible format conversions</param>
		/// <param name="fixRotation">If true, fix image rotation according to EXIF data.</param>
		ImageData Convert(MemoryStream imageStream, ImageFormat[] allowedFormats, bool fixRotation);
	}
}
