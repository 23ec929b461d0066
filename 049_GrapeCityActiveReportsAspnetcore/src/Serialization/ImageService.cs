using GrapeCity.ActiveReports.Web.Designer;
using System.IO;
using GrapeCity.ActiveReports.Web.Viewer.Internal;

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
			// The viewer's image types by extension (MimeTypes answers HTML for any other); anything else is bytes.
			var type = MimeTypes.Ext2Mime(Path.GetExtension(imageId).ToLowerInvariant());
			return ApiResult.FileStream(stream, type == MimeTypes.TextHtml ? "application/octet-stream" : type);
		}
	}
}
