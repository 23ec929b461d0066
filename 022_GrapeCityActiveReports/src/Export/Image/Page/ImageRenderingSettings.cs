using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Export.Image.Page
{
	using Drawing = System.Drawing;
	/// <summary>
	/// Settings for rendering image in bitmap images
	/// </summary>
	public sealed class ImageRenderingSettings
	{
		/// <summary>
		/// Settings for pagination
		/// </summary>
		public PageControllerSettings PageSettings { get; set; } = new PageControllerSettings();

		/// <summary>
		/// Watermark 
		/// </summary>
		public WatermarkSettings Watermark { get; set; } = new WatermarkSettings();

		/// <summary>
		/// Specifies the image format to use.
		/// </summary>
		public ImageFormats OutputFormat { get; set; }

		/// <summary>
		/// Specifies the image resolution by x-axis to use.
		/// </summary>
		public short DpiX { get; set; } = 96;

		/// <summary>
		/// Specifies the image resolution by y-axis to use.
		/// </summary>
		public short DpiY { get; set; } = 96;

		/// <summary>
		/// Specifies the TIFF compression type to use.
		/// </summary>
		public TiffCompressionType TiffCompression { get; set; } = TiffCompressionType.Lzw;

		/// <summary>
		/// Specifies whether dithering should be applied to the output image for TIFF format.
		/// </summary>
		public bool TiffDithering { get; set; } = false;

		/// <summary>
		/// Background color of the image.
		/// </summary>
		public Drawing.Color BackgroundColor { get; set; } = Drawing.Color.Transparent;

		/// <summary>
		/// Part of RDL that invokes rendering.
		/// </summary>
		public TargetDeviceKind Target { get; set; } = TargetDeviceKind.Export;
		
		/// <summary>
		/// Image quality for JPEG compression.
		/// </summary>
		public int JpegQuality { get; set; } = 90;
	}
}
