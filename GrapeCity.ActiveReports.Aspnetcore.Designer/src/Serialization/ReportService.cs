using System.IO;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's report routes (declared nowhere: written from DesignerRoutes, which calls them): the report list,
	/// a report's definition as the designer's JSON, and saving, updating and deleting one, through the context's report
	/// storage (ReportDesignService over the configured store).
	/// </summary>
	internal static class ReportService
	{
		public static ApiResult GetReportsList(DataSourceContext config)
			=> ApiResult.Json(config.reportStoreAdapter.ListReports());

		public static ApiResult GetReportContent(string reportId, ReportType type, DataSourceContext config)
			=> ApiResult.FileStream(config.reportStoreAdapter.LoadReport(reportId, type));

		/// <summary>Answers the id the report was saved under.</summary>
		public static async Task<ApiResult> UpdateReportContent(ReportType type, Stream content, string reportId, DataSourceContext config)
			=> ApiResult.Json(await config.reportStoreAdapter.UpdateReport(type, reportId, content));

		/// <summary>Answers the id the store gave the new report (a temporary one for preview gets a fresh name).</summary>
		public static async Task<ApiResult> UploadReportContent(ReportType type, Stream content, string name, SaveSettings settings, DataSourceContext config)
			=> ApiResult.Json(await config.reportStoreAdapter.SaveReport(type, name, content, settings));

		public static ApiResult DeleteReportContent(string reportId, DataSourceContext config)
		{
			config.reportStoreAdapter.DeleteReport(reportId);
			return ApiResult.NoContent;
		}
	}
}
