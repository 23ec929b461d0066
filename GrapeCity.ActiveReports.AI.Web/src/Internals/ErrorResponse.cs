/*
 * Error payload that pairs a message with an error code, both settable only at initialization.
 */
namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal sealed class ErrorResponse
    {
#nullable disable
        public string Error { get; init; }
        public string ErrorCode { get; init; }
#nullable restore
    }
}
