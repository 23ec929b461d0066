/*
 * Mounts one terminal endpoint at the configured path that takes a report item request, builds
 * data regions for it and writes them back as JSON. Options are built and validated once, when the
 * pipeline is set up, and their path is then fixed for the branch. On each request, RequestParser
 * decides whether to go on; on success DataRegionFactory produces the controls and
 * ControlsJsonWriter streams them to the response. Every failure ends as a JSON body made by
 * WriteErrorAsync, with either the parser's status or 500 for exceptions.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

using GrapeCity.ActiveReports.AI.Web.Configuration;
using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Internals;
using GrapeCity.ActiveReports.AI.Web.Models;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.ActiveReports.AI.Web.Extensions;

/// <summary>
/// Provides extension methods for configuring AI Reporting in an application pipeline.
/// </summary>
public static class AIReportingExtensions
{
    /// <summary>
    /// Configures AI Reporting endpoints and options for the application.
    /// </summary>
    /// <param name="app">The application builder to configure.</param>
    /// <param name="configure">Optional configuration action for customizing AI reporting options.</param>
    public static IApplicationBuilder UseAIReporting(
        this IApplicationBuilder app,
        Action<AIReportingOptions> configure = null)
    {
        var options = new AIReportingOptions();
        // With no delegate the defaults stand, so the branch is mounted at "/api/reporting/ai".
        configure?.Invoke(options);

        // Validation runs before Map, so the path it checks is the same one that gets registered.
        OptionsValidator.ValidateOptions(options);

        // Map matches requests whose path starts with this prefix, and Run ends the branch, so
        // these requests never reach middleware added after this call.
        app.Map(
            options.ApiEndPoint,
            builder => builder.Run(async context =>
            {
                try
                {
                    var parsedRequest = await RequestParser.ParseAsync(context);
                    // Parser failures keep the parser's own status; for example, a GET request
                    // yields 405 with error code "MethodNotAllowed".
                    if (!parsedRequest.IsSuccess)
                    {
                        await WriteErrorAsync(
                            context,
                            parsedRequest.FailureStatusCode,
                            parsedRequest.AIReportingErrorCode.ToString(),
                            parsedRequest.Message);
                        return;
                    }

                    await BuildDataRegions(context, parsedRequest.ReportItemType, parsedRequest.Request, app);
                }
                catch (AIReportingException exception)
                {
                    // Every AIReportingException becomes a 500 whatever its code, so a missing
                    // builder is reported as 500 with "DataRegionsBuilderNotFound".
                    await WriteErrorAsync(
                        context,
                        StatusCodes.Status500InternalServerError,
                        exception.ErrorCode.ToString(),
                        exception.Message);
                }
                catch (Exception exception)
                {
                    // Any other exception, including cancellation after the client aborts, is
                    // reported as DataRegionsBuildingError with the exception's own message.
                    await WriteErrorAsync(
                        context,
                        StatusCodes.Status500InternalServerError,
                        AIReportingErrorCode.DataRegionsBuildingError.ToString(),
                        exception.Message);
                }
            }));

        return app;
    }

    private static async Task BuildDataRegions(
        HttpContext context,
        ReportItemType reportItemType,
        ReportingRequest request,
        IApplicationBuilder app)
    {
        // ApplicationServices is the root service provider, so the builder is resolved from it and
        // not from the request scope.
        var response = await DataRegionFactory.BuildDataRegions(reportItemType, request, context, app.ApplicationServices);

        // The content type must be set before the body is written, because headers are sent with
        // the first body bytes; the status stays at its default of 200.
        context.Response.ContentType = "application/json";
        await ControlsJsonWriter.WriteAsync(response, context.Response.Body, context.RequestAborted);
    }

    private static async Task WriteErrorAsync(
        HttpContext context,
        int statusCode,
        string errorCode,
        string message)
    {
        // With no naming policy, the error body keeps the property names as declared instead of
        // camel-casing them.
        var serializerOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
        };

        context.Response.StatusCode = statusCode;
        context.Response.ContentType = "application/json";
        await JsonSerializer.SerializeAsync(
            context.Response.Body,
            new ErrorResponse { Error = message, ErrorCode = errorCode },
            serializerOptions);
    }
}
