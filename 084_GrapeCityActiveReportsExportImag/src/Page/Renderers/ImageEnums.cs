using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Image.Internal;

namespace GrapeCity.ActiveReports.Export.Image.Page.Renderers
{
	/// <summary>
	/// Allows to specify the compression type for the tiff export 
	/// </summary>
	[TypeConverter(typeof(LocalizedEnumConverter))]
	public enum Compression
	{
		/// <summary>
		/// Specifies Ccitt3 compression type (effective compression scheme for documents containing mainly b&amp;w or grayscale images. Produces monochrome output.)
		/// </summary>
		[LocalizedDescription("Compression_Ccitt3")] Ccitt3 = 0,
		/// <summary>
		/// Specifies none compression type
		/// </summary>
		[LocalizedDescription("Compression_None")] None,
		/// <summary>
		/// Specifies run length compression type (applicable for black and white images)
		/// </summary>
		[LocalizedDescription("Compression_Rle")] Rle,
		/// <summary>
		/// Specifies Lzw compression type (applicable for images with more than one bit depth)
		/// </summary>
		Lzw,
		/// <summary>
		/// Specifies Ccitt4 compression type (applicable for black and white images)
		/// </summary>
		Ccitt4
	}

	/// <summary>
	/// Allows to specify the type of exported image
	/// </summary>
	[TypeConverter(typeof(LocalizedEnumConverter))]
	public enum ImageType
	{
		/// <summary>
		/// BMP (bitmap) image 
		/// </summary>
		[LocalizedDescription("ImageType_BMP")] BMP,
		/// <summary>
		/// GIF image
		/// </summary>
		[LocalizedDescription("ImageType_GIF")] GIF,
		/// <summary>
		/// JPEG image
		/// </summary>
		[LocalizedDescription("ImageType_JPEG")] JPEG,
		/// <summary>
		/// TIFF image
		/// </summary>
		[LocalizedDescription("ImageType_TIFF")] TIFF,
		/// <summary>
		/// PNG image
		/// </summary>
		[LocalizedDescription("ImageType_PNG")] PNG,
	}
}
