using System.IO;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Core.Document
{
  /// <summary>
  /// Provides capability to convert an image from different formats
  /// to the image format which is supported by ARDM application
  /// </summary>
  public interface IImageConverterService
  {
    /// <summary>
    /// This method makes a conversion to ImageData object.
    /// </summary>
    /// <param name="imageStream">Stream with image data.</param>
    /// <param name="allowedFormats">List of the image formats allowed to save.
    /// If this is null all formats are allowed.</param>
    /// <param name="fixRotation">If false is passed the original image size should be used.
    /// If  true is passed the image size should be fixed according to the image data.
    /// For example an image rotated 90 degree should be saved with changing width and height.</param>
    ImageData Convert(MemoryStream imageStream, ImageFormat[] allowedFormats, bool fixRotation);
  }
}
