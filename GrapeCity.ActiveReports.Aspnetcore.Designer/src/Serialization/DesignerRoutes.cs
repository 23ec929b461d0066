/*
 * Registers the designer's HTTP endpoints on an application. A middleware first checks the license
 * on each request. Unless the license is active, it writes an embedded HTML page and never calls
 * the rest of the pipeline, so the routes behind it are reached only with an active license. The
 * router then maps list and content endpoints for reports, images, themes, datasets, shared data
 * sources and master reports, all under routePrefix. Each endpoint hands the same
 * DataSourceContext to a service class. Data-source test and schema endpoints exist only when
 * enabledDataApi is set, and template endpoints only when allowCustomData is set.
 */
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;
using Microsoft.AspNetCore.Http;
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using System.Reflection;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class DesignerRoutes
    {
        public static void Configure(IApplicationBuilder app, DataSourceContext config, string routePrefix)
        {
            // This middleware is added before UseRouter, so it runs before any designer route.
            app.Use(async (context, next) =>
            {
                var licenseState = LicenseChecker.CheckLicense();
                if (licenseState != LicenseChecker.LicenseState.Active)
                {
                    // InAppropriate serves StandardLicense.html, and every other non-active state
                    // serves NoLicense.html.
                    var fileName = licenseState == LicenseChecker.LicenseState.InAppropriate ? "StandardLicense.html" : "NoLicense.html";
                    var reportStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);
                    using (reportStream)
                    {
                        context.Response.ContentType = "text/html";
                        // next is not awaited on this branch, so the request ends with this HTML
                        // page as its body.
                        await reportStream.CopyToAsync(context.Response.Body);
                    }
                }
                else
                {
                    await next();
                }
            });

            app.UseRouter(appRouter =>
            {
                // The prefix is joined as is: for example, "/api" gives "/api/reports/list", and a
                // trailing slash in the prefix would produce "//".
                appRouter.Get(routePrefix + "/reports/list", () => ReportService.GetReportsList(config));

                appRouter.MapGet(routePrefix + "/reports/{reportId}/content", async context =>
                {
                    string reportId = (string)context.GetRouteValue("reportId");
                    // type is null when the query lacks it, and GetReportType receives that null
                    // unchanged.
                    string type = context.Request.Query.ContainsKey("type") ? context.Request.Query["type"].ToString() : null;
                    await ReportService.GetReportContent(reportId, GetReportType(type), config).WriteTo(context.Response);
                });

                appRouter.MapPut(routePrefix + "/reports/{reportId}/content", async context =>
                {
                    string reportId = (string)context.GetRouteValue("reportId");
                    string type = context.Request.Query.ContainsKey("type") ? context.Request.Query["type"].ToString() : null;
                    // The request body is handed to UpdateReportContent as a stream, and the
                    // result is written only after the update finishes.
                    var actionResult = await ReportService.UpdateReportContent(GetReportType(type), context.Request.Body, reportId, config);
                    await actionResult.WriteTo(context.Response);
                });

                appRouter.MapPost(routePrefix + "/reports/content", async context =>
                {
                    var settings = SaveSettings.None;
                    // IsTemporary is set only when the value parses as true: for example, "True"
                    // or "true" sets it, while "false", "1" or an absent key leave
                    // SaveSettings.None.
                    if (context.Request.Query.ContainsKey("isTemporary")
                        && bool.TryParse(context.Request.Query["isTemporary"], out var temporary) && temporary)
                        settings |= SaveSettings.IsTemporary;
                    string name = null;
                    // Without a name query value, null is passed on to UploadReportContent.
                    if (context.Request.Query.ContainsKey("name")) name = context.Request.Query["name"].ToString();
                    string type = context.Request.Query.ContainsKey("type") ? context.Request.Query["type"].ToString() : null;
                    var actionResult = await ReportService.UploadReportContent(GetReportType(type), context.Request.Body, name, settings, config);
                    await actionResult.WriteTo(context.Response);
                });

                appRouter.Delete(routePrefix + "/reports/{reportId}/content", (string reportId) => ReportService.DeleteReportContent(reportId, config));

                appRouter.Get(routePrefix + "/images/list", () => ImageService.GetImagesList(config));
                appRouter.Get(routePrefix + "/images/{imageId}/content", (string imageId) => ImageService.GetImage(imageId, config));

                appRouter.Get(routePrefix + "/themes/list", () => ThemeService.GetThemesList(config));
                appRouter.Get(routePrefix + "/themes/{themeId}/content", (string themeId) => ThemeService.GetThemeContent(themeId, config));

                appRouter.Get(routePrefix + "/datasets/list", () => DataSetService.GetDataSetList(config));
                appRouter.Get(routePrefix + "/datasets/{dataSetId}/content", (string dataSetId) => DataSetService.GetDataSet(dataSetId, config));

                appRouter.Get(routePrefix + "/shareddatasource/list", () => SharedDataSourceService.GetSharedDataSourceList(config));

                // The flag is read once, while the routes are built, so it decides at startup
                // whether these endpoints exist.
                if (config.enabledDataApi)
                {
                    // The three POSTs are chained on the same router, and Schema is chosen by the
                    // type of the request object.
                    appRouter.Post(routePrefix + "/datasource/test", (DataSourceConnection ds) => DataSourceService.TestConnection(config, ds))
                        .Post(routePrefix + "/dataset/schema", (DataSetSchemaRequest query) => DataSourceService.Schema(config, query))
                        .Post(routePrefix + "/datasource/schema", (DataSourceSchemaRequest ds) => DataSourceService.Schema(config, ds));
                }

                appRouter.Get(routePrefix + "/master-reports/list", () => MasterReportService.GetMasterReportsList(config));
                appRouter.Get(routePrefix + "/master-reports/{reportId}/content", (string reportId) => MasterReportService.GetReportContent(reportId, config));

                // The template list, content and thumbnail routes exist only when allowCustomData
                // is true while the routes are built.
                if (config.allowCustomData)
                {
                    appRouter.Get(routePrefix + "/templates/list", () => TemplateService.GetTemplatesList(config))
                        .Get(routePrefix + "/templates/{templateId}/content", (string templateId) => TemplateService.GetTemplateContent(templateId, config))
                        .Get(routePrefix + "/templates/{templateId}/thumbnail", (string templateId) => TemplateService.GetTemplateThumbnail(templateId, config));
                }
            });
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower: for example, "RDLX" gives Rdlx and
        /// "Rdlx-Master" gives RdlxMaster, while any other value, such as "pdf", throws
        /// NotSupportedException.
        /// </summary>
        private static ReportType GetReportType(string value)
        {
            switch (value.ToLower())
            {
                case "rpx":
                    return ReportType.Rpx;
                case "rdlx":
                    return ReportType.Rdlx;
                case "rdlx-master":
                    return ReportType.RdlxMaster;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
