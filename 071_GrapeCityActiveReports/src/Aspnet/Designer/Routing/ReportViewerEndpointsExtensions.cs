/*
 * Exposes the report designer's HTTP API on an OWIN pipeline behind a licence gate, and turns
 * exceptions into JSON error responses. Configure first adds a middleware that checks the licence
 * on each request, then maps routes for reports, images, themes, datasets, shared data sources and
 * master reports. Data-API routes and template routes are added only when flags on the
 * DataSourceContext are set, and every handler passes that same config object to a service.
 * ErrorHandlingMiddleware wraps the next pipeline step and classifies a thrown exception by its
 * type, or failing that by its Source and type name, into an ErrorCode and HTTP status.
 * ApiException lets calling code pick that ErrorCode directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Designer;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Xml;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Owin;

namespace GrapeCity.ActiveReports.Aspnet.Designer.Routing
{
    // The designer store's exception (the viewer has one of the same name).
    using ReportNotFoundException = GrapeCity.ActiveReports.Web.Designer.ReportNotFoundException;

    /// <summary>
    /// Each Configure call appends one licence middleware and a full route set to the builder, and
    /// all of them share the config and prefix passed in.
    /// </summary>
    internal static class ReportApiRoutes
    {
        /// <summary>
        /// routePrefix is joined to paths that start with '/', so "/api" gives "/api/reports/list".
        /// A prefix with a trailing slash produces a double slash.
        /// </summary>
        public static void Configure(
            IAppBuilder app, DataSourceContext config, string routePrefix)
        {
            // This is registered before any route, and OWIN runs middleware in registration order,
            // so it sees each request first.
            app.Use(async (context, next) =>
            {
                // The licence is checked on every request before any route runs, so no endpoint
                // below is reachable until the check returns Active.
                LicenseChecker.LicenseState licenseState = LicenseChecker.CheckLicense();
                if (licenseState != LicenseChecker.LicenseState.Active)
                {
                    // InAppropriate selects the standard-licence page, and every other non-Active
                    // state gets the no-licence page.
                    string resourceName = licenseState == LicenseChecker.LicenseState.InAppropriate ? "StandardLicense.html" : "NoLicense.html";
                    // The page is read from a manifest resource of the executing assembly and
                    // copied as the body. No status code is set here.
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        context.Response.ContentType = "text/html";
                        await stream.CopyToAsync(context.Response.Body);
                    }

                    // The pipeline stops here, so next() is never called and the request does not
                    // reach any endpoint while the licence is not active.
                    return;
                }

                // Control passes down the pipeline to the routes only on an Active licence.
                await next();
            });
            // Reports
            app
                .Get(routePrefix + "/reports/list", () => ReportService.GetReportsList(config))
                .MapGet(routePrefix + "/reports/{reportId}/content", async context =>
                {
                    // reportId comes from the route template segment, and the type comes from the
                    // query string, where it can be absent.
                    var reportId = (string)context.GetRouteValue("reportId");
                    var type = context.Request.Query.Get("type")?.ToString();
                    // The query type text is turned into a ReportType before the service call, and
                    // the service result writes itself to the response.
                    await ReportService.GetReportContent(reportId, GetReportType(type), config)
                        .WriteTo(context.Response);
                })
                .MapPut(routePrefix + "/reports/{reportId}/content", async context =>
                {
                    var reportId = (string)context.GetRouteValue("reportId");
                    // The outer await waits for the service call to finish, and the inner result's
                    // WriteTo is then awaited. The raw request body stream becomes the new report
                    // content.
                    await (await ReportService.UpdateReportContent(
                            GetReportType(context.Request.Query.Get("type")?.ToString()),
                            context.Request.Body, reportId, config))
                        .WriteTo(context.Response);
                })
                .MapPost(routePrefix + "/reports/content", async context =>
                {
                    // The out variable for bool.TryParse is needed only to read the isTemporary
                    // flag.
                    bool temporary;
                    SaveSettings settings = SaveSettings.None;
                    // The flag is set only when the value is present, parses, and is true. For
                    // example, "TRUE" sets IsTemporary, while "false", "1" or a missing value
                    // leave settings as None.
                    if (context.Request.Query.Get("isTemporary") != null
                        && bool.TryParse(context.Request.Query["isTemporary"], out temporary) && temporary)
                    {
                        settings |= SaveSettings.IsTemporary;
                    }

                    // When the name query value is absent, name stays null and the service
                    // receives null.
                    string name = null;
                    if (context.Request.Query.Get("name") != null)
                        name = context.Request.Query["name"].ToString();

                    // The upload takes the request body stream along with the optional name and
                    // the save flags.
                    await (await ReportService.UploadReportContent(
                            GetReportType(context.Request.Query.Get("type")?.ToString()),
                            context.Request.Body, name, settings, config))
                        .WriteTo(context.Response);
                })
                .Delete(routePrefix + "/reports/{reportId}/content", (string reportId) => ReportService.DeleteReportContent(reportId, config));

            // Images
            app
                .Get(routePrefix + "/images/list", () => ImageService.GetImagesList(config))
                .Get(routePrefix + "/images/{imageId}/content", (string imageId) => ImageService.GetImage(imageId, config));

            // Themes
            app
                .Get(routePrefix + "/themes/list", () => ThemeService.GetThemesList(config))
                .Get(routePrefix + "/themes/{themeId}/content", (string themeId) => ThemeService.GetThemeContent(themeId, config));

            // DataSets
            app
                .Get(routePrefix + "/datasets/list", () => DataSetService.GetDataSetList(config))
                .Get(routePrefix + "/datasets/{dataSetId}/content", (string dataSetId) => DataSetService.GetDataSet(dataSetId, config));

            // SharedDataSources
            app
                .Get(routePrefix + "/shareddatasource/list", () => SharedDataSourceService.GetSharedDataSourceList(config));

            // DataSource / DataSet schema retrieval endpoints
            if (config.enabledDataApi)
            {
                // These data-designer endpoints are registered only when
                // the data API is enabled. Without it, these paths are never mapped.
                app
                    .Post(routePrefix + "/datasource/test", (DataSourceConnection model) => DataSourceService.TestConnection(config, model))
                    .Post(routePrefix + "/dataset/schema", (DataSetSchemaRequest model) => DataSourceService.Schema(config, model))
                    .Post(routePrefix + "/datasource/schema", (DataSourceSchemaRequest model) => DataSourceService.Schema(config, model));
            }

            // MasterReports
            app
                .Get(routePrefix + "/master-reports/list", () => MasterReportService.GetMasterReportsList(config))
                .Get(routePrefix + "/master-reports/{reportId}/content", (string reportId) => MasterReportService.GetReportContent(reportId, config));

            // Templates
            if (config.allowCustomData)
            {
                // The template routes exist only when custom data is allowed. Otherwise,
                // these paths are never mapped.
                app
                    .Get(routePrefix + "/templates/list", () => TemplateService.GetTemplatesList(config))
                    .Get(routePrefix + "/templates/{templateId}/content", (string templateId) => TemplateService.GetTemplateContent(templateId, config))
                    .Get(routePrefix + "/templates/{templateId}/thumbnail", (string templateId) => TemplateService.GetTemplateThumbnail(templateId, config));
            }
        }

        /// <summary>
        /// The report type is matched case-insensitively after lowering. For example, "RDLX-Master"
        /// gives RdlxMaster, while any unlisted value such as "rdl" throws NotSupportedException.
        /// </summary>
        private static ReportType GetReportType(string type)
        {
            switch (type.ToLower())
            {
                case "rdlx":
                    return ReportType.Rdlx;
                case "rdlx-master":
                    return ReportType.RdlxMaster;
                case "rpx":
                    return ReportType.Rpx;
                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    /// <summary>
    /// This OWIN middleware is built around the next application function and converts exceptions
    /// thrown below it into JSON error bodies.
    /// </summary>
    internal class ErrorHandlingMiddleware
    {
        /// <summary>
        /// This is the rest of the pipeline, which is invoked with the same environment dictionary.
        /// </summary>
        private readonly System.Func<IDictionary<string, object>, Task> next;

        public ErrorHandlingMiddleware(System.Func<IDictionary<string, object>, Task> next)
        {
            this.next = next;
        }

        /// <summary>
        /// AggregateException must be caught before the general case so that its InnerException,
        /// not the wrapper, is classified. Only that single inner exception is reported.
        /// </summary>
        public async Task Invoke(IDictionary<string, object> environment)
        {
            try
            {
                await next(environment);
            }
            catch (System.AggregateException e)
            {
                // A new OwinContext over the same environment gives typed access to the response
                // for writing the error.
                await HandleError(new OwinContext(environment), e.InnerException);
            }
            catch (System.Exception ex)
            {
                await HandleError(new OwinContext(environment), ex);
            }
        }

        /// <summary>
        /// Exception types are tested in a fixed order and the first match wins. Status and code
        /// are then written as the response.
        /// </summary>
        static Task HandleError(IOwinContext context, System.Exception exception)
        {
            // These are the defaults for anything matched below without an explicit status: 500
            // and UnknownError. Only the not-found branches and the XML or JSON not-found codes
            // change the status.
            var status = HttpStatusCode.InternalServerError;
            var code = ErrorCode.UnknownError;

            // An ApiException keeps status 500 and reports the ErrorCode it was constructed with.
            if (exception is ApiException)
            {
                // API exceptions
                code = (exception as ApiException).ErrorCode;
            }
            else if (exception is ReportNotFoundException)
            {
                // Report Designer
                status = HttpStatusCode.NotFound;
                code = ErrorCode.ReportNotFound;
            }
            else if (exception is InvalidReportContentException)
            {
                code = ErrorCode.InvalidReportContent;
            }
            else if (exception is ThemeNotFoundException)
            {
                status = HttpStatusCode.NotFound;
                code = ErrorCode.ThemeNotFound;
            }
            else if (exception is InvalidThemeContentException)
            {
                code = ErrorCode.InvalidThemeContent;
            }
            else if (exception is ImageNotFoundException)
            {
                status = HttpStatusCode.NotFound;
                code = ErrorCode.ImageNotFound;
            }
            else if (exception is GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException)
            {
                // The XML and JSON provider branches delegate both status and code to helpers that
                // set both out values.
                GetXmlError((exception as XmlDataProviderException).ErrorCode, out status, out code);
            }
            else if (exception is GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException)
            {
                GetJsonError((exception as GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException).ErrorCode, out status, out code);
            }
            else if (exception is System.InvalidOperationException)
            {
                System.InvalidOperationException invOperationExc = (System.InvalidOperationException)exception;
                // TargetSite is the method that threw. If that method belongs to SqlCommand, the
                // error is SqlError no matter what Source says.
                if (invOperationExc.TargetSite.DeclaringType == typeof(System.Data.SqlClient.SqlCommand))
                {
                    code = ErrorCode.SqlError;
                }
                else
                {
                    // Otherwise the lowered Source, by default the name of the raising assembly,
                    // is keyword-matched. An InvalidOperationException whose source matches no
                    // keyword is reported as InvalidDataSource instead of UnknownError.
                    GetExceptionErrorCode(exception.Source.ToLower(), out code);
                    if (code == ErrorCode.UnknownError)
                    {
                        code = ErrorCode.InvalidDataSource;
                    }
                }
            }
            else
            {
                // Unknown errors
                GetExceptionErrorCode(exception.Source.ToLower(), out code);
                // If Source yields no keyword, the full type name is tried next. For example,
                // "system.xml.xmlexception" contains "xml" and gives XmlError with status 500.
                if (code == ErrorCode.UnknownError)
                    GetExceptionErrorCode(exception.GetType().FullName.ToLower(), out code);
            }


            // Serialize exception as JSON
            var message = JsonSerializer.Serialize(new { message = exception.Message, type = code.ToString() });
            // The body is a JSON object with "message" (the exception text) and "type" (the enum
            // name, for example "ImageNotFound").
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = (int)status;
            // The write task is returned rather than awaited here, and Invoke awaits it.
            return context.Response.WriteAsync(message);
        }

        /// <summary>
        /// Callers pass lowercase text. Checks run in order, so "sql" wins over all others, and
        /// text containing both "oledb" and "json" gives OledbError. "xpath" counts as XML.
        /// </summary>
        private static void GetExceptionErrorCode(string message, out ErrorCode errorCode)
        {
            if (message.Contains("sql"))
            {
                errorCode = ErrorCode.SqlError;
            }
            else
            {
                if (message.Contains("oledb"))
                    errorCode = ErrorCode.OledbError;
                else if (message.Contains("odbc"))
                    errorCode = ErrorCode.OdbcError;
                else if (message.Contains("xml") || message.Contains("xpath"))
                    errorCode = ErrorCode.XmlError;
                else if (message.Contains("json"))
                    errorCode = ErrorCode.JsonError;
                else
                {
                    // UnknownError signals that no keyword matched, and callers use it to fall
                    // back to another string or to a different code.
                    errorCode = ErrorCode.UnknownError;
                }
            }
        }

        /// <summary>
        /// This maps XML provider codes to a designer error code and HTTP status. Only a missing resource
        /// changes the status to 404, and everything else stays at 500.
        /// </summary>
        private static void GetXmlError(XmlDataProviderException.ErrorCodes errorCode, out HttpStatusCode status, out ErrorCode designerErrorCode)
        {
            // Status is preset to 500 so that only the not-found case needs to override it, and
            // both out parameters are assigned on every path.
            status = HttpStatusCode.InternalServerError;
            switch (errorCode)
            {
                case XmlDataProviderException.ErrorCodes.ResourceNotFound:
                    status = HttpStatusCode.NotFound;
                    designerErrorCode = ErrorCode.DataSourceNotFound;
                    break;
                default:
                    designerErrorCode = ErrorCode.XmlError;
                    break;
            }
        }
        /// <summary>
        /// This maps JSON provider codes the same way as GetXmlError. There is no InvalidQuery
        /// case, so every code except a missing data source becomes JsonError with status 500.
        /// </summary>
        private static void GetJsonError(JsonDataProviderException.ErrorCodes errorCode, out HttpStatusCode status, out ErrorCode designerErrorCode)
        {
            // The same preset is used here, so JsonDataSourceNotFound is the only JSON code that
            // yields 404 with DataSourceNotFound.
            status = HttpStatusCode.InternalServerError;
            switch (errorCode)
            {
                case JsonDataProviderException.ErrorCodes.JsonDataSourceNotFound:
                    status = HttpStatusCode.NotFound;
                    designerErrorCode = ErrorCode.DataSourceNotFound;
                    break;
                default:
                    designerErrorCode = ErrorCode.JsonError;
                    break;
            }
        }
    }

    /// <summary>
    /// Code that throws this chooses the ErrorCode the client sees, and HandleError passes it
    /// through unchanged with status 500.
    /// </summary>
    internal class ApiException : System.Exception
    {
        /// <summary>
        /// The code is set once in the constructor and exposed read-only.
        /// </summary>
        private readonly ErrorCode errorCode;

        public ErrorCode ErrorCode
        {
            get { return errorCode; }
        }

        public ApiException(string message, ErrorCode errorCode) : base(message)
        {
            this.errorCode = errorCode;
        }
    }
}
