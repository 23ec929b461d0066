/*
 * Defines the viewer's domain exception. It can only be built through static factory methods, one
 * for each ErrorCodes member, because both constructors are private. Each instance stores its
 * code's member name in Data["ErrorCode"], so handlers can tell failures apart without the
 * message, which the factories leave empty. Factories that take an exception keep it as
 * InnerException.
 */
using GrapeCity.ActiveReports.Web.Viewer.Services;
using System;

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
            SnapshotHighVersion
        }

        private ViewerException(ErrorCodes code, string inst = "") : base(inst)
        {
            this.Data["ErrorCode"] = code.ToString();
        }

        private ViewerException(ErrorCodes code, string inst, Exception inner) : base(inst, inner)
        {
            this.Data["ErrorCode"] = code.ToString();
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

        public static ViewerException ReportUnitRangeValidationError(Exception ex)
        {
            // The initializer adds Min and Max after the constructor has stored ErrorCode, so all
            // three entries are present. Both values are copied as-is from the inner exception's
            // Data, and ex must not be null because its Data is read here.
            return new ViewerException(ErrorCodes.InvalidLengthUnitRange, string.Empty, ex)
            {
                Data =
                {
                    { "Min", ex.Data["Min"] },
                    { "Max", ex.Data["Max"] }
                }
            };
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
