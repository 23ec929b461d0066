using GrapeCity.ActiveReports.Web.Designer;
using System.IO;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's image routes: the image list and one image by id with its MIME type.
	/// Declared nowhere: written from DesignerRoutes, which calls it, on the context's resource provider (ResourceService
	/// over the configured repository); a resource that is not there ends in its not-found exception or a bare 404.
	/// </summary>
	internal static class ImageService
	{
		public static ApiResult GetImagesList(DataSourceContext config)
			=> ApiResult.Json(config.resourceAdapter.ListResources(ResourceType.Image));

		public static ApiResult GetImage(string imageId, DataSourceContext config)
		{
			var stream = config.resourceAdapter.GetResource(new ResourceInfo(imageId, ResourceType.Image)) ?? throw new ImageNotFoundException();
			// The designer's image types by extension (ImageMimeTypes, empty for any other); anything else is bytes.
			var type = ImageMimeTypes.GetImageMimeType(Path.GetExtension(imageId));
			return ApiResult.FileStream(stream, type.Length == 0 ? "application/octet-stream" : type);
		}
	}
}
