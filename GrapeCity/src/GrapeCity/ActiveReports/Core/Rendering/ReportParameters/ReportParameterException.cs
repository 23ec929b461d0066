/*
 * An exception for report parameter processing that carries one of the ErrorCodes values. The code
 * is stored as its name string in Exception.Data under the "ErrorCode" key and is parsed back into
 * the enum each time ErrorCode is read.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
    /// <summary>
    /// Represents report_parameter pipeline exception
    /// </summary>
    [Serializable]
    public sealed class ReportParameterException : Exception
    {
        /// <summary>
        /// Available Error codes as strings
        /// </summary>
        public enum ErrorCodes
        {
            BlankValueAssignedToNonBlankParameter,
            InvalidDataTypeForParameter,
            NullValueAssignedToNonNullableParameter,
            ParameterValueIsNotValid,
            ParameterNotValidated,
            CyclicParameter,
            UnknownError
        }

        /// <summary>
        /// Returns error code
        /// </summary>
        public ErrorCodes ErrorCode
        {
            // Only the internal constructor writes this key, so instances created through the
            // other constructors have no stored code to parse.
            get { return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString()); }
        }

        /// <inheritdoc />
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ReportParameterException() : base()
        {
        }

        internal ReportParameterException(string message, ErrorCodes errorCode)
            : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <inheritdoc />
        protected ReportParameterException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
