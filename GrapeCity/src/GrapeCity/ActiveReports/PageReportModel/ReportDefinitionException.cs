using System;
using System.Globalization;

using System.Xml;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// An exception thrown when there is a problem with the report definition.
    /// </summary>
    [Serializable]
    public sealed class ReportDefinitionException : Exception
    {
        /// <summary>
        /// Some problems between report definition and rendering process
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// Two report items with the same name
            /// </summary>
            ContentReportNonUniqReportItemName,

            /// <summary>
            /// The theme could not be read
            /// </summary>
            UnableToReadTheme,

            /// <summary>
            /// A length value is out of range
            /// </summary>
            InvalidLengthUnitRange,

            /// <summary>
            /// A value of type integer is out of range
            /// </summary>
            InvalidIntegerRange,

            /// <summary>
            /// Value should be a positive non-zero value
            /// </summary>
            PostiveNonZeroValueRequired,
        }

        /// <summary>
        /// The code associated with this exception.
        /// </summary>
        /// <value>The error code.</value>
        public ErrorCodes ErrorCode { get { return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), (Data["ErrorCode"]).ToString()); } }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDefinitionException"/> class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ReportDefinitionException()
        {
        }

        internal ReportDefinitionException(string message) : base(message) { }
        /// <summary>
        /// Each factory stores the code under the same "ErrorCode" key that the ErrorCode property
        /// reads.
        /// </summary>
        private ReportDefinitionException(ErrorCodes errorCode, string message) : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }
        private ReportDefinitionException(ErrorCodes code, string message, Exception innerEx) : base(message, innerEx)
        {
            Data["ErrorCode"] = code.ToString();
        }
        /// <summary>
        /// Serialization constructor; any Data entries come back with the base state.
        /// </summary>
        private ReportDefinitionException(
       System.Runtime.Serialization.SerializationInfo info,
       System.Runtime.Serialization.StreamingContext context)
           : base(info, context) { }

        internal static ReportDefinitionException ContentReportNonUniqReportItemName(string reportItemName)
        {
            // Also stores the item name in Data so callers can get it without parsing the message.
            var ex = new ReportDefinitionException(ErrorCodes.ContentReportNonUniqReportItemName,
                                             string.Format(AssemblyResources.Resources.bpod, reportItemName))
                {
                    Data = { ["ItemName"] = reportItemName }
                };
            return ex;
        }

        internal static ReportDefinitionException InvalidLengthUnitRange(Length min, Length max)
        {
            // Limits are formatted with the invariant culture, so the message looks the same in
            // every locale.
            string message = string.Format(AssemblyResources.Resources.bpqz,
                    min.ToString(CultureInfo.InvariantCulture),
                    max.ToString(CultureInfo.InvariantCulture));
            // Stores the raw Min and Max values in Data next to the formatted message.
            return new ReportDefinitionException(ErrorCodes.InvalidLengthUnitRange, message) { Data = { ["Min"] = min, ["Max"] = max } };
        }

        internal static ReportDefinitionException InvalidIntegerRange(int min, int max)
        {
            string message = string.Format(AssemblyResources.Resources.bpqv,
                    min.ToString(CultureInfo.InvariantCulture),
                    max.ToString(CultureInfo.InvariantCulture));
            return new ReportDefinitionException(ErrorCodes.InvalidIntegerRange, message) { Data = { ["Min"] = min, ["Max"] = max } };
        }


        /// <summary>
        /// The double overload reuses the integer-range code and message format.
        /// </summary>
        internal static ReportDefinitionException InvalidIntegerRange(double min, double max)
        {
            string message = string.Format(AssemblyResources.Resources.bpqv,
                    min.ToString(CultureInfo.InvariantCulture),
                    max.ToString(CultureInfo.InvariantCulture));
            return new ReportDefinitionException(ErrorCodes.InvalidIntegerRange, message) { Data = { ["Min"] = min, ["Max"] = max } };
        }

        internal static ReportDefinitionException UnableToReadTheme(XmlException ex)
        {
            // The XML parse error is kept as InnerException for diagnosis.
            return new ReportDefinitionException(ErrorCodes.UnableToReadTheme,
                                                 AssemblyResources.Resources.bpvq, ex);
        }

        internal static ReportDefinitionException PostiveNonZeroValueRequired()
        {
            return new ReportDefinitionException(ErrorCodes.PostiveNonZeroValueRequired, AssemblyResources.Resources.bpuj);
        }
    }
}
