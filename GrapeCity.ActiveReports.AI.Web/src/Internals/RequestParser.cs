/*
 * Checks an incoming request in a fixed order: POST method, then the "type" query value, then the
 * JSON body, then RequestValidator. The first check that fails returns a Failure result, so later
 * checks are skipped and, for example, the body is never read for a GET request or an unknown
 * type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Models;
using GrapeCity.ActiveReports.AI.Web.Resources;

using Microsoft.AspNetCore.Http;

namespace GrapeCity.ActiveReports.AI.Web.Internals;

internal static class RequestParser
{
    public static async Task<OperationResult> ParseAsync(HttpContext context)
    {
        if (!HttpMethods.IsPost(context.Request.Method))
        {
            return OperationResult.Failure(
                StatusCodes.Status405MethodNotAllowed,
                AIReportingErrorMessages.MethodNotAllowed,
                AIReportingErrorCode.MethodNotAllowed);
        }

        // The parse ignores case, so "table" and "Table" both match; a missing "type" gives a null
        // string, parsing fails, and the result is 400 InvalidDataRegionType. Numeric text such as
        // "0" also parses.
        var parsed = Enum.TryParse<ReportItemType>((string)context.Request.Query["type"], true, out var reportItemType);
        if (!parsed)
        {
            return OperationResult.Failure(
                StatusCodes.Status400BadRequest,
                AIReportingErrorMessages.InvalidDataRegionType,
                AIReportingErrorCode.InvalidDataRegionType);
        }

        ReportingRequest specificationRequest;
        try
        {
            // Only JsonException is turned into a 400 here; cancellation and other errors
            // propagate to the endpoint's handler.
            specificationRequest = await JsonSerializer.DeserializeAsync<ReportingRequest>(context.Request.Body, _requestDeserializerOptions, context.RequestAborted);
        }
        catch (JsonException)
        {
            return InvalidRequestFormat();
        }

        // A body holding only the JSON literal null deserializes to null and gets the same format
        // error.
        if (specificationRequest is null)
        {
            return InvalidRequestFormat();
        }

        // Runs only after deserialization succeeds; any exception it raises goes on to the
        // endpoint's catch blocks.
        RequestValidator.ValidateRequest(specificationRequest);

        return OperationResult.Success(reportItemType, specificationRequest);
    }

    private static OperationResult InvalidRequestFormat()
    {
        return OperationResult.Failure(
            StatusCodes.Status400BadRequest,
            AIReportingErrorMessages.RequestInIncorrectFormat,
            AIReportingErrorCode.RequestInIncorrectFormat);
    }

    /// <summary>
    /// Shared by all requests: property names match regardless of case, and enum values are read
    /// from their names.
    /// </summary>
    private static readonly JsonSerializerOptions _requestDeserializerOptions = new()
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };
}
