/*
 * Carries an error code and a description. The description is also passed to the base constructor,
 * so Message and Description return the same text.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.ErrorCodes;

namespace GrapeCity.ActiveReports.Design.AI.ReportFromImage.Exceptions
{
    public sealed class ReportFromImageException : Exception
    {
        public ReportFromImageException(ReportFromImageErrorCode errorCode, string description) : base(description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public ReportFromImageErrorCode ErrorCode { get; }

        public string Description { get; }
    }
}
