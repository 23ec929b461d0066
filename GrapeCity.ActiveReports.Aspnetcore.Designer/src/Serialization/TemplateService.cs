using System.Linq;
using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's report template routes: the repository's reports, one as the designer's JSON, and the thumbnail its
	/// descriptor carries. Declared nowhere: written from DesignerRoutes, which calls it, on the context's resource
	/// provider (ResourceService over the configured repository); a template that is not there answers 404.
	/// </summary>
	internal static class TemplateService
	{
		public static ApiResult GetTemplatesList(DataSourceContext config)
			=> ApiResult.Json(config.resourceAdapter.ListResources(ResourceType.Report));

		public static ApiResult GetTemplateContent(string templateId, DataSourceContext config)
			=> DataSetService.Content(config.resourceAdapter.GetResource(new ResourceInfo(templateId, ResourceType.Report)));

		public static ApiResult GetTemplateThumbnail(string templateId, DataSourceContext config)
		{
			var thumbnail = config.resourceAdapter.DescribeResources(new[] { new ResourceInfo(templateId, ResourceType.Report) })
				.OfType<ReportResourceDescriptor>().FirstOrDefault()?.Thumbnail;
			return thumbnail?.Data == null ? ApiResult.NotFound : ApiResult.File(thumbnail.Data, thumbnail.ContentType ?? "image/png");
		}
	}
}
