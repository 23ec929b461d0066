using System;

namespace GrapeCity.ActiveReports.AI.Web.Exceptions;

/// <summary>
/// Represents a domain-specific exception for AI Reporting operations.
/// </summary>
public sealed class AIReportingException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AIReportingException"/> class.
    /// </summary>
    /// <param name="errorCode">AIReporting-specific error code.</param>
    /// <param name="message">Human-readable error message.</param>
    public AIReportingException(AIReportingErrorCode errorCode, string message)
        : base(message)
    {
        // ErrorCode is set only here; the endpoint writes it out as the error category string.
        ErrorCode = errorCode;
    }

    /// <summary>
    /// Gets the AIReporting-specific error code associated with this exception.
    /// </summary>
    public AIReportingErrorCode ErrorCode { get; private set; }
}
