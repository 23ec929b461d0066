using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's master report routes: the list and one by id.
	/// Declared nowhere: written from DesignerRoutes, which calls it, on the context's resource provider (ResourceService
	/// over the configured repository); a resource that is not there ends in its not-found exception or a bare 404.
	/// </summary>
	internal static class MasterReportService
	{
		public static ApiResult GetMasterReportsList(DataSourceContext config)
			=> ApiResult.Json(config.resourceAdapter.ListResources(ResourceType.MasterReport));

		public static ApiResult GetReportContent(string reportId, DataSourceContext config)
			=> DataSetService.Content(config.resourceAdapter.GetResource(new ResourceInfo(reportId, ResourceType.MasterReport)));
	}
}
