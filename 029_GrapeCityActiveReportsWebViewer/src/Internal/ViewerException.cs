/*
 * Defines the viewer's own exception, which can only be built through its static factory methods.
 * Each factory tags Data with an ErrorCode string taken from the nested enum, and some add extra
 * entries. Message is empty in every case, so callers read the error through Data keys such as
 * ErrorCode, Uri, Min and Max.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Web.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal sealed class ViewerException : Exception
    {
        public enum ErrorCodes
        {
            UnsupportedReportType,
            InvalidReportFormat,
            CannotObtainReportInfo,
            InvalidLengthUnitRange,
            InvalidSnapshotDigitalSignature,
            SnapshotHighVersion,
            ResourceNotFound,
        }

        private ViewerException(ErrorCodes code, string message = "") : base(message)
        {
            // The code is stored as its enum name, e.g. "ResourceNotFound", so consumers compare
            // strings rather than enum values.
            Data["ErrorCode"] = code.ToString();
        }

        private ViewerException(ErrorCodes code, string message, Exception innerException) : base(message, innerException)
        {
            Data["ErrorCode"] = code.ToString();
        }

        public static ViewerException ResourceNotFound(string resourceUri)
        {
            var ex = new ViewerException(ErrorCodes.ResourceNotFound);
            // Records which resource lookup failed, alongside the code.
            ex.Data["Uri"] = resourceUri;
            return ex;
        }

        public static ViewerException UnsupportedReportType()
        {
            return new ViewerException(ErrorCodes.UnsupportedReportType);
        }

        public static ViewerException InvalidReportFormat(Exception ex)
        {
            return new ViewerException(ErrorCodes.InvalidReportFormat, string.Empty, ex);
        }

        public static ViewerException CannotObtainReportInfo(Exception ex)
        {
            return new ViewerException(ErrorCodes.CannotObtainReportInfo, string.Empty, ex);
        }

        /// <summary>
        /// Copies the allowed range from the wrapped exception's Data; a missing Min or Max is
        /// copied as null.
        /// </summary>
        public static ViewerException ReportUnitRangeValidationError(Exception ex)
        {
            var myEx = new ViewerException(ErrorCodes.InvalidLengthUnitRange, string.Empty, ex);
            myEx.Data["Min"] = ex.Data["Min"];
            myEx.Data["Max"] = ex.Data["Max"];

            return myEx;
        }

        public static ViewerException InvalidSnapshotDigitalSignature()
        {
            return new ViewerException(ErrorCodes.InvalidSnapshotDigitalSignature);
        }

        public static ViewerException SnapshotHighVersion()
        {
            return new ViewerException(ErrorCodes.SnapshotHighVersion);
        }
    }
}
