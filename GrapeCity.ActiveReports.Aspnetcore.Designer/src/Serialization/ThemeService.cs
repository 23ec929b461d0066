using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's theme routes: the theme list and one theme as the designer's JSON.
	/// Declared nowhere: written from DesignerRoutes, which calls it, on the context's resource provider (ResourceService
	/// over the configured repository); a resource that is not there ends in its not-found exception or a bare 404.
	/// </summary>
	internal static class ThemeService
	{
		public static ApiResult GetThemesList(DataSourceContext config)
			=> ApiResult.Json(config.resourceAdapter.ListResources(ResourceType.Theme));

		public static ApiResult GetThemeContent(string themeId, DataSourceContext config)
			=> ApiResult.FileStream(config.resourceAdapter.GetResource(new ResourceInfo(themeId, ResourceType.Theme)) ?? throw new ThemeNotFoundException());
	}
}
