/*
 * Adds a middleware that answers requests at one fixed path by turning a JSON list of data-set
 * fields into generated report data regions. A request passes through method and query checks,
 * body deserialization and validation before a schema and two settings objects are built and a
 * DataRegionsOrchestrator runs the IDataRegionsBuilder taken from request services. Each outcome
 * is mapped to an HTTP status and written as JSON: a controls envelope on success, otherwise an
 * object with Error and ErrorCode. The Resolve helpers discard their success flag, so they must
 * only run after TryValidateRequest has rejected unknown units and languages.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Design.AI;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using static GrapeCity.ActiveReports.PageReportModel.Length;
using GrapeCity.ActiveReports.Rdl.Json;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.ActiveReports.AI.Assistance;

internal static class ElectronAIReportingExtensions
{
    /// <summary>
    /// Compared case-insensitively with the whole request path, so "/API/Reporting/AI" matches
    /// while a trailing slash or any sub-path falls through to the next middleware.
    /// </summary>
    private const string EndpointPath = "/api/reporting/ai";
    /// <summary>
    /// Case-insensitive binding lets clients send camelCase keys such as "dataSet" or "fields"
    /// against the PascalCase properties of AIReportingRequest.
    /// </summary>
    private static readonly JsonSerializerOptions RequestSerializerOptions = new()
    {
        PropertyNameCaseInsensitive = true
    };
    /// <summary>
    /// Used only to turn each generated report item into a JsonElement, so the item is embedded as
    /// a nested object rather than as a string.
    /// </summary>
    private static readonly JsonSerializerOptions ReportSerializerOptions = ReportJsonSerializer.GetSerializerOptions(false);

    /// <summary>
    /// A matched request never calls next, so the pipeline ends here for that path; register this
    /// before any middleware that should not see these requests.
    /// </summary>
    public static IApplicationBuilder UseElectronAIReporting(this IApplicationBuilder app)
    {
        app.Use(async (context, next) =>
        {
            // Path.Value may be null; string.Equals then returns false and the request is passed
            // on untouched.
            if (!string.Equals(context.Request.Path.Value, EndpointPath, StringComparison.OrdinalIgnoreCase))
            {
                await next();
                return;
            }

            await HandleRequestAsync(context);
        });

        return app;
    }

    /// <summary>
    /// Checks run in a fixed order (method, type query, body, validation, builder service) and the
    /// first failure writes its error and stops; for example a GET with a bad type gets 405, not
    /// 400.
    /// </summary>
    private static async Task HandleRequestAsync(HttpContext context)
    {
        try
        {
            if (!HttpMethods.IsPost(context.Request.Method))
            {
                await WriteErrorAsync(context, StatusCodes.Status405MethodNotAllowed, "MethodNotAllowed", "Method is not allowed.");
                return;
            }

            if (!TryParseReportItemType(context.Request.Query["type"], out var reportItemType))
            {
                await WriteErrorAsync(context, StatusCodes.Status400BadRequest, "InvalidDataRegionType", "Invalid value was specified for data region type.");
                return;
            }

            var request = await ReadRequestAsync(context);
            if (request is null)
            {
                await WriteErrorAsync(context, StatusCodes.Status400BadRequest, "RequestInIncorrectFormat", "Request is in an incorrect format.");
                return;
            }

            if (!TryValidateRequest(request, out var validationError))
            {
                await WriteErrorAsync(context, StatusCodes.Status400BadRequest, validationError!.ErrorCode, validationError.Error);
                return;
            }

            var dataRegionsBuilder = context.RequestServices.GetService<IDataRegionsBuilder>();
            if (dataRegionsBuilder is null)
            {
                await WriteErrorAsync(context, StatusCodes.Status400BadRequest, "DataRegionsBuilderNotFound", "IDataRegionsBuilder not found in dependency injection container.");
                return;
            }

            // The null-forgiving operators hold because TryValidateRequest already rejected null
            // field lists, blank names, blank types and any type ResolveFieldType maps to null.
            var schema = request.Fields!
                .Select(field => new SchemaField(field.Name, ResolveFieldType(field.Type!)))
                .ToArray();
            // Passing RequestAborted lets the builder stop work when the client disconnects.
            var buildSettings = new BuildSettings(
                reportItemType,
                schema,
                context.RequestAborted,
                ResolveCulture(request.Language));
            var converterSettings = new ConverterSettings(
                schema,
                request.DataSet,
                new DefaultNameCreationService(),
                ResolveUnit(request.Unit),
                null);
            var orchestrator = new DataRegionsOrchestrator();
            var result = await orchestrator.BuildAsync(dataRegionsBuilder, new DataRegionsBuilderSettings(buildSettings, converterSettings));

            // Timeout becomes 504 and builder errors become 400; any other result type throws and
            // ends in the catch block as a 500.
            switch (result.ResultType)
            {
                case ResultType.Success:
                    await WriteSuccessAsync(context, reportItemType, result.ReportItems);
                    return;
                case ResultType.Error:
                    await WriteErrorAsync(context, StatusCodes.Status400BadRequest, "DataRegionsBuildingError", result.Message);
                    return;
                case ResultType.Timeout:
                    await WriteErrorAsync(context, StatusCodes.Status504GatewayTimeout, "RequestTimedOut", "The request to generate data regions timed out.");
                    return;
                default:
                    throw new InvalidOperationException($"Unsupported AI reporting result type: {result.ResultType}.");
            }
        }
        catch (Exception exception)
        {
            // Only the exception type and message are logged; the client receives a fixed generic
            // message.
            Console.Error.WriteLine($"AI reporting request failed: {exception.GetType().Name}: {exception.Message}");

            // Once the body has started streaming, status and headers can no longer change, so the
            // failure is only logged; otherwise Headers.Clear drops any content type or header set
            // before the throw.
            if (!context.Response.HasStarted)
            {
                context.Response.Headers.Clear();
                await WriteErrorAsync(context, StatusCodes.Status500InternalServerError, "AIRequestFailed", "AI request failed.");
            }
        }
    }

    /// <summary>
    /// Returns null only for malformed JSON or a literal null body; cancellation and I/O exceptions
    /// propagate to the caller's catch block.
    /// </summary>
    private static async Task<AIReportingRequest?> ReadRequestAsync(HttpContext context)
    {
        try
        {
            return await JsonSerializer.DeserializeAsync<AIReportingRequest>(
                context.Request.Body,
                RequestSerializerOptions,
                context.RequestAborted);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Reports only the first problem found; a missing Unit or Language is valid and means the
    /// default.
    /// </summary>
    private static bool TryValidateRequest(AIReportingRequest request, out AIReportingError? validationError)
    {
        if (string.IsNullOrWhiteSpace(request.DataSet))
        {
            validationError = new AIReportingError("DataSet cannot be null or empty.", "InvalidDataSet");
            return false;
        }

        if (request.Fields is null || request.Fields.Count == 0)
        {
            validationError = new AIReportingError("Fields must contain at least one value.", "InvalidFields");
            return false;
        }

        foreach (var field in request.Fields)
        {
            // A null array entry, as in "fields":[null], is reported as a missing name.
            if (field is null || string.IsNullOrWhiteSpace(field.Name))
            {
                validationError = new AIReportingError("Field name cannot be null or empty.", "InvalidFields");
                return false;
            }

            if (string.IsNullOrWhiteSpace(field.Type))
            {
                validationError = new AIReportingError($"The \"{field.Name}\" field cannot be null or empty for the Type field.", "InvalidFields");
                return false;
            }

            // Example: "DateTime " trims and lowercases to "datetime" and resolves to DateTime,
            // while "float" resolves to null and yields UnsupportedFieldType.
            if (ResolveFieldType(field.Type) is null)
            {
                validationError = new AIReportingError(
                    $"Field type '{field.Type}' is not supported. Supported types are: string, int, long, double, decimal, bool, datetime.",
                    "UnsupportedFieldType");
                return false;
            }
        }

        if (!TryResolveUnit(request.Unit, out _))
        {
            validationError = new AIReportingError($"Measurement unit '{request.Unit}' is not a recognized value.", "UnsupportedUnit");
            return false;
        }

        if (!TryResolveCulture(request.Language, out _))
        {
            validationError = new AIReportingError(
                $"Language '{request.Language}' is not supported. Supported values are: English, Japanese, Chinese, Korean.",
                "UnsupportedLanguage");
            return false;
        }

        validationError = null;
        return true;
    }

    /// <summary>
    /// Matching trims and ignores case, so " Chart " parses as Chart; a missing query value gives
    /// null and fails.
    /// </summary>
    private static bool TryParseReportItemType(string? value, out DataRegionBuilderType reportItemType)
    {
        switch (value?.Trim().ToLowerInvariant())
        {
            case "table":
                reportItemType = DataRegionBuilderType.Table;
                return true;
            case "tablix":
                reportItemType = DataRegionBuilderType.Tablix;
                return true;
            case "chart":
                reportItemType = DataRegionBuilderType.Chart;
                return true;
            default:
                reportItemType = default;
                return false;
        }
    }

    private static Type? ResolveFieldType(string value)
        => value.Trim().ToLowerInvariant() switch
        {
            "string" => typeof(string),
            "int" => typeof(int),
            "long" => typeof(long),
            "double" => typeof(double),
            "decimal" => typeof(decimal),
            "bool" => typeof(bool),
            "datetime" => typeof(DateTime),
            _ => null
        };

    /// <summary>
    /// Relies on prior validation; for an unrecognized value the ignored out value is still Inches.
    /// </summary>
    private static Unit ResolveUnit(string? value)
    {
        TryResolveUnit(value, out var unit);
        return unit;
    }

    /// <summary>
    /// Only null, meaning the key was omitted, defaults to Inches; an empty or blank string trims
    /// to "" and is rejected, so "Unit":"" fails validation while leaving it out succeeds.
    /// </summary>
    private static bool TryResolveUnit(string? value, out Unit unit)
    {
        switch (value?.Trim().ToLowerInvariant())
        {
            case null:
            case "inches":
                unit = Unit.Inches;
                return true;
            case "centimeters":
                unit = Unit.Centimeters;
                return true;
            default:
                unit = Unit.Inches;
                return false;
        }
    }

    private static System.Globalization.CultureInfo ResolveCulture(string? value)
    {
        TryResolveCulture(value, out var culture);
        return culture;
    }

    /// <summary>
    /// As with units, only an omitted language defaults to en-US; "" is rejected, and unknown
    /// values give InvariantCulture with false. Each call creates a new CultureInfo.
    /// </summary>
    private static bool TryResolveCulture(string? value, out System.Globalization.CultureInfo culture)
    {
        switch (value?.Trim().ToLowerInvariant())
        {
            case null:
            case "english":
                culture = new System.Globalization.CultureInfo("en-US");
                return true;
            case "japanese":
                culture = new System.Globalization.CultureInfo("ja-JP");
                return true;
            case "chinese":
                culture = new System.Globalization.CultureInfo("zh-CN");
                return true;
            case "korean":
                culture = new System.Globalization.CultureInfo("ko-KR");
                return true;
            default:
                culture = System.Globalization.CultureInfo.InvariantCulture;
                return false;
        }
    }

    /// <summary>
    /// Every control carries the same type string, the enum name, so a "tablix" request yields
    /// "Tablix" in the output.
    /// </summary>
    private static Task WriteSuccessAsync(HttpContext context, DataRegionBuilderType reportItemType, IEnumerable<ReportItemDescriptor> reportItems)
    {
        var type = reportItemType.ToString();
        // Select is lazy; each report item is serialized only when the envelope itself is
        // serialized below.
        var controls = reportItems.Select(item => new ControlResponse(
            type,
            item.Description,
            JsonSerializer.SerializeToElement(item.ReportItem, ReportSerializerOptions)));
        context.Response.StatusCode = StatusCodes.Status200OK;
        context.Response.ContentType = "application/json";

        // Default serializer options are used here; the JsonPropertyName attributes alone fix the
        // lowercase "controls", "type", "description" and "reportItem" keys.
        return context.Response.WriteAsync(JsonSerializer.Serialize(new ControlsEnvelope(controls)));
    }

    /// <summary>
    /// The error body always has the PascalCase keys "Error" and "ErrorCode" set by attributes,
    /// unlike the lowercase keys of the success body.
    /// </summary>
    private static Task WriteErrorAsync(HttpContext context, int statusCode, string? errorCode, string? error)
    {
        context.Response.StatusCode = statusCode;
        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(JsonSerializer.Serialize(new AIReportingError(error, errorCode)));
    }

    /// <summary>
    /// Every member is nullable so that incomplete bodies still deserialize and are rejected by
    /// TryValidateRequest with a specific error code instead of a format error.
    /// </summary>
    private sealed class AIReportingRequest
    {
        public string? DataSet { get; set; }
        public List<FieldDescriptor>? Fields { get; set; }
        public string? Unit { get; set; }
        public string? Language { get; set; }
    }

    /// <summary>
    /// Type holds the raw type name such as "int" or "datetime", mapped to a CLR type by
    /// ResolveFieldType.
    /// </summary>
    private sealed class FieldDescriptor
    {
        public string? Name { get; set; }
        public string? Type { get; set; }
    }

    private sealed record ControlsEnvelope([property: JsonPropertyName("controls")] IEnumerable<ControlResponse> Controls);
    private sealed record ControlResponse(
        [property: JsonPropertyName("type")] string Type,
        [property: JsonPropertyName("description")] string? Description,
        [property: JsonPropertyName("reportItem")] JsonElement ReportItem);
    private sealed record AIReportingError(
        [property: JsonPropertyName("Error")] string? Error,
        [property: JsonPropertyName("ErrorCode")] string? ErrorCode);
}
