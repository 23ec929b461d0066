/*
 * Defines the exception for the object data source, built the same way as the JSON provider's.
 * Private constructors store an ErrorCodes name in Data["ErrorCode"], and the ErrorCode property
 * parses it back. Internal static members create a fresh instance with a localized message on each
 * use.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.ObjectDataSource
{
    /// <summary>
    /// The exception that is thrown when an error occurs while working with an object data source.
    /// </summary>
    [Serializable]
    public sealed class ObjectProviderException : DataException
    {
        /// <summary>
        /// Codes are stored and parsed by name, so renaming a member affects any exception already
        /// carrying the old name.
        /// </summary>
        public enum ErrorCodes
        {
            ObjectProviderNoDataNoLocateDataSource,
            // no source(command.ResourceLocator)
            ObjectProviderNoData,
            // no data provided
            ObjectProviderCommandTextInvalid,
            // command text invalid.
            ObjectProviderDoesNotSupportIEnumerable,
            // object does not support IEnumerable interface
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public ErrorCodes ErrorCode
        {
            // Needs the Data entry set by the coded constructors; the parameterless constructor
            // sets none.
            get { return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString()); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ObjectProviderException()
        {
        }

        private ObjectProviderException(ErrorCodes errorCode, string message) : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        private ObjectProviderException(ErrorCodes errorCode, string message, Exception innerException) : base(message,
            innerException)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// The base constructor restores Data, and the stored error code with it.
        /// </summary>
        private ObjectProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        internal static Exception NoDataNoLocateDataSourceException
        {
            get
            {
                return new ObjectProviderException(ErrorCodes.ObjectProviderNoDataNoLocateDataSource, Resources.LocalizedText09);
            }
        }

        internal static Exception NoDataException
        {
            get { return new ObjectProviderException(ErrorCodes.ObjectProviderNoData, Resources.LocalizedText13); }
        }

        /// <summary>
        /// The rejected command text is formatted into the message.
        /// </summary>
        internal static Exception CommandTextInvalidException(string commandText)
        {
            return new ObjectProviderException(ErrorCodes.ObjectProviderCommandTextInvalid,
                string.Format(Resources.LocalizedText11, commandText));
        }

        internal static Exception DoesNotSupportEnumerableException
        {
            get
            {
                return new ObjectProviderException(ErrorCodes.ObjectProviderDoesNotSupportIEnumerable, Resources.LocalizedText12);
            }
        }
    }
}
