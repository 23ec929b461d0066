using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes a Static Image element
	/// </summary>
	public interface IImage : IStaticItem
	{
		/// <summary>
		/// Image Value or an expression defining the source of the image.
		/// </summary>
		object Value { get; }

		/// <summary>
		/// How the image is interpreted.
		/// </summary>
		ImageSource Source { get; }

		/// <summary>
		/// Identifies the mime type of the image.
		/// </summary>
		string MimeType { get; }

		/// <summary>
		/// How large an image should be drawn.
		/// </summary>
		ImageSizing Sizing { get; }

		/// <summary>
		/// How an image should be aligned horizontally.
		/// </summary>
		string HorizontalAlignment { get; }

		/// <summary>
		/// How an image should be aligned vertically.
		/// </summary>
		string VerticalAlignment { get; }
	}

	/// <summary>
	/// Image with exif orientation support.
	/// </summary>
	public interface IImageEx : IImage
	{
		/// <summary>
		/// Determines whether the image needs to be rotated accordingly to exif orientation. Applicable only to jpeg images.
		/// </summary>
		/// <remarks>
		/// It does not guarantee to be applied, only if it's value is encoded into image. 
		/// It's a feature for advanced users that cooperates with <see cref="Image.SetPreformedContentData(RdlDynamicReadOnlyStream)"/>.
		/// </remarks>
		bool ApplyExifOrientation { get; }
	}

}
