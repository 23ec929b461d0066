/*
 * Carries the outcome of request parsing. Success holds the item type and the request, and Failure
 * holds an HTTP status, a message and an error code. Each factory sets only its own fields, so the
 * rest keep their defaults, such as a FailureStatusCode of 0 on success and a null Request on
 * failure. Because this is a struct, default(OperationResult) reads as a failure.
 */
using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Models;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal readonly struct OperationResult
    {
        public bool IsSuccess { get; init; }

        public ReportItemType ReportItemType { get; init; }

        public ReportingRequest? Request { get; init; }

        public int FailureStatusCode { get; init; }

        public string Message { get; init; }

        public AIReportingErrorCode AIReportingErrorCode { get; init; }

        public static OperationResult Success(ReportItemType reportItemType, ReportingRequest request)
            => new()
            {
                IsSuccess = true,
                ReportItemType = reportItemType,
                Request = request
            };

        public static OperationResult Failure(int statusCode, string message, AIReportingErrorCode aIReportingErrorCode)
            => new()
            {
                IsSuccess = false,
                FailureStatusCode = statusCode,
                Message = message,
                AIReportingErrorCode = aIReportingErrorCode,
            };
    }
}
