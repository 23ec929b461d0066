using System.IO;
using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's data set routes: the shared data set list and one by id.
	/// Declared nowhere: written from DesignerRoutes, which calls it, on the context's resource provider (ResourceService
	/// over the configured repository); a resource that is not there ends in its not-found exception or a bare 404.
	/// </summary>
	internal static class DataSetService
	{
		public static ApiResult GetDataSetList(DataSourceContext config)
			=> ApiResult.Json(config.resourceAdapter.ListResources(ResourceType.SharedDataSet));

		public static ApiResult GetDataSet(string dataSetId, DataSourceContext config)
			=> Content(config.resourceAdapter.GetResource(new ResourceInfo(dataSetId, ResourceType.SharedDataSet)));

		internal static ApiResult Content(Stream stream) => stream == null ? ApiResult.NotFound : ApiResult.FileStream(stream);
	}
}
