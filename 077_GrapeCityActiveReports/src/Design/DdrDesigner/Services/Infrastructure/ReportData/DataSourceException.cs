using System;
using System.Data.Common;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    /// <summary>
    /// Represents a exception that is thrown by the component DataSourceValidator.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DataSourceException : Exception
    {
        /// <summary>
        /// Returns a DataSourceExceptionCode.
        /// </summary>
        public Codes Code { get; private set; }

        /// <summary>
        /// Initializes a new instance of the DataSourceException using the specified exceptions message.
        /// </summary>
        /// <param name="message">The message that indicates why the exceptions was thrown.</param>
        public DataSourceException(string message)
            : base(message)
        {
            // Codes.General marks an error raised only with a message, so callers switching on
            // Code still get a defined value.
            Code = Codes.General;
        }

        /// <summary>
        /// Initializes a new instance of the DataSourceException using the specified exceptions code.
        /// </summary>
        /// <param name="code">The exceptions code of the error.</param>
        public DataSourceException(Codes code)
            : base()
        {
            // The message comes from the base Exception default, so callers should rely on Code
            // rather than Message here.
            Code = code;
        }

        /// <summary>
        /// Initializes a new instance of the DataSourceException using the specified exceptions code.
        /// </summary>
        /// <param name="code">The exceptions code of the error.</param>
        /// <param name="message">The message that indicates why the exceptions was thrown.></param>
        public DataSourceException(Codes code, string message)
            : base(message)
        {
            // Code and message are kept independently; the message is not checked against the
            // code.
            Code = code;
        }

        /// <summary>
        /// Initializes a new instance of the DataSourceException using the specified exceptions code and base exceptions.
        /// </summary>
        /// <param name="code">Code of the error.</param>
        /// <param name="innerException">Base exceptions for wrapping.</param>
        public DataSourceException(Codes code, Exception innerException)
            : base(innerException.Message, innerException)
        {
            // The message is copied from innerException, so innerException must not be null or the
            // base call throws before Code is set.
            Code = code;
        }

        /// <summary>
        /// Represents an errors that are returned by DataSourceValidator.
        /// </summary>
        public enum Codes
        {
            /// <summary>
            /// General error.
            /// </summary>
            General,
            /// <summary>
            /// DBConnection could not be created.
            /// </summary>
            UnableToCreateConnection,
            /// <summary>
            /// DBConnection could not be opened.
            /// </summary>
            UnableToOpenConnection,
            /// <summary>
            /// Specified query could not be run.
            /// </summary>
            ExecuteQueryError,
            /// <summary>
            /// Specified connection string is incorrect.
            /// </summary>
            InvalidConnectionString,
            /// <summary>
            /// DbCommand could not be created.
            /// </summary>
            UnableToCreateCommand,
            /// <summary>
            /// Schema could not be retrieved.
            /// </summary>
            UnableToRetreiveSchema,
            /// <summary>
            /// Schema provider necessary for the specified data source is not installed.
            /// </summary>
            SchemaProviderUnavaliable
        }
    }
}
