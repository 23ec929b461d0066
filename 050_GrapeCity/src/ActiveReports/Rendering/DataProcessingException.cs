using GrapeCity.ActiveReports.Rendering.Properties;
using System;
using static GrapeCity.Enterprise.Data.Expressions.ValidationResults;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering
{
    using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
    /// <summary>
    /// The exception that is thrown when data processing related error occured.
    /// </summary>
    [Serializable]
    public sealed class DataProcessingException : Exception
    {
        /// <summary>
        /// Data source and data set related error codes
        /// </summary>  
        public enum ErrorCodes
        {
            /// <summary>
            ///  The DataProvider element was not found.
            /// </summary>
            DataProviderNotFound,

            /// <summary>
            ///  The report does not contain a data source.
            /// </summary>
            DataProviderNotSpecified,

            /// <summary>
            /// The referenced shared dataset was not loaded.
            /// </summary>
            SharedDataSourceNotLoaded,

            /// <summary>
            /// The specified DataSource was not found.
            /// </summary>
            DataSourceNotFound,

            /// <summary>
            /// The connection string contains invalid expressions.
            /// </summary>
            InvalidConnectionStringExpression,

            /// <summary>
            /// The defined data parameter is invalid
            /// </summary>
            InvalidDataParameter
        }

        /// <summary>
        /// Gets error code.
        /// </summary>
        public ErrorCodes ErrorCode
        {
            get
            {
                // The code is kept in Data as its name and parsed back each time it is read.
                // Data["ErrorCode"] is only set by the internal constructor, so on an instance
                // made any other way the lookup returns null and ToString throws.
                return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());
            }
        }

        /// <summary>
        /// Parameterless constructor used for deserialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataProcessingException() { }

        /// <summary>
        /// A null arg leaves the resource message unformatted. Otherwise arg fills its
        /// placeholders, e.g. a message "Data provider '{0}' not found." with arg "Sql" gives "Data
        /// provider 'Sql' not found."
        /// </summary>
        internal DataProcessingException(ErrorCodes errorCode, string arg, string message) : base(arg != null ? string.Format(message, arg) : message)
        {
            // Stored as a string in Data rather than in a field, so the ErrorCode property reads
            // it back from there.
            Data["ErrorCode"] = errorCode.ToString();
            // Argument is only present when one was given, so a handler must allow for the key
            // being missing.
            if (arg != null)
            {
                Data["Argument"] = arg;
            }
        }

        private DataProcessingException(SerializationInfo info, StreamingContext context) : base(info,context){}

        /// <inheritdoc />
        public override string Message => base.Message;
        
        // data source messages

        internal static DataProcessingException DataSourceNotFound(string dataSourceName)
        {
            // This uses the DataProviderNotFound resource text while reporting the
            // DataSourceNotFound code.
            return new DataProcessingException(ErrorCodes.DataSourceNotFound, 
                dataSourceName, Resources.DataProviderNotFound);
        }

        /// <summary>
        /// Gets the exception that represents the error that occurs when using a shared dataset that was not loaded.
        /// </summary>
        /// <param name="dsRef">Name of the shared dataset.</param>
        /// <returns>A <see cref="DataProcessingException"/> containing error information.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The value is only used for the message.")]
        public static DataProcessingException SharedDataSourceNotLoaded(string dsRef)
        {
            return new DataProcessingException(ErrorCodes.SharedDataSourceNotLoaded,
                dsRef, Resources.SharedDataSourceNotLoaded);
        }

        /// <summary>
        /// Gets the exception that represents the error that occurs when a data provider is not specified in the data source.
        /// </summary>
        /// <param name="dataSetName">A data provider name that occurred the error.</param>
        /// <returns>A <see cref="DataProcessingException"/> containing error information.</returns>
        public static DataProcessingException DataProviderNotSpecified(string dataSetName)
        {
            return new DataProcessingException(ErrorCodes.DataProviderNotSpecified,
                dataSetName, Resources.DataProviderNotSpecified);
        }

        /// <summary>
        /// Gets the exception that represents the error that occurs when a data provider was not found.
        /// </summary>
        /// <param name="dataProviderName">Name of the data provider.</param>
        /// <returns>An exception containing error information.</returns>
        public static System.Exception DataProviderNotFound(string dataProviderName)
        {
            // Declared as returning System.Exception, so a caller must cast to read ErrorCode.
            return new DataProcessingException(ErrorCodes.DataProviderNotFound,
                dataProviderName , Resources.DataProviderNotFound);
        }
        
        // data set messages 

        /// <summary>
        /// Returns exception when defined data parameter is invalid
        /// </summary>
        /// <param name="parameterName">Parameter name</param>
        /// <returns>Returns exception when defined data parameter is invalid</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The value is only used for the message.")]
        public static DataProcessingException InvalidDataParameter(string parameterName)
        {
            return new DataProcessingException(ErrorCodes.InvalidDataParameter , 
                parameterName , Resources.InvalidDataParameter);
        }

        /// <summary>
        /// Returns exception when Connection string that is specified through the expression is Invalid
        /// </summary>
        /// <param name="dataSourceName">Name of the data source</param>
        /// <param name="errorDetails">Array of ErrorInformation</param>
        /// <returns>Returns exception when Connection string that is specified through the expression is Invalid</returns>
        internal static DataProcessingException InvalidConnectionStringExpression(string dataSourceName ,
            ErrorInformation[] errorDetails)
        {
            DataProcessingException dataProcessingException = new DataProcessingException(ErrorCodes.InvalidConnectionStringExpression, 
                dataSourceName , Resources.DataProcessingExceptionInvalidConnectionStringExpression );

            // This repeats the value already stored under Argument, under a key named for what it
            // holds. Add would throw if the key existed, but it is not set anywhere else.
            dataProcessingException.Data.Add("DataSourceName" , dataSourceName);

            // An empty errorDetails array stores null under FirstError. A null array throws before
            // the exception is returned.
            dataProcessingException.Data.Add("FirstError" , errorDetails.FirstOrDefault()?.ErrorMessage);

            return dataProcessingException;
        }
    }
}
