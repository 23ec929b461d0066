using GrapeCity.ActiveReports.Web.Designer;
using Microsoft.AspNetCore.StaticFiles;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's image routes: the image list and one image by id with its MIME type.
	/// Declared nowhere: written from DesignerRoutes, which calls it, on the context's resource provider (ResourceService
	/// over the configured repository); a resource that is not there ends in its not-found exception or a bare 404.
	/// </summary>
	internal static class ImageService
	{
		private static readonly FileExtensionContentTypeProvider ContentTypes = new FileExtensionContentTypeProvider();

		public static ApiResult GetImagesList(DataSourceContext config)
			=> ApiResult.Json(config.resourceAdapter.ListResources(ResourceType.Image));

		public static ApiResult GetImage(string imageId, DataSourceContext config)
		{
			var stream = config.resourceAdapter.GetResource(new ResourceInfo(imageId, ResourceType.Image)) ?? throw new ImageNotFoundException();
			return ApiResult.FileStream(stream, ContentTypes.TryGetContentType(imageId, out var type) ? type : "application/octet-stream");
		}
	}
}
