namespace GrapeCity.ActiveReports.AR.Data
{
    using System;

    /// <summary>
    /// The exception that is thrown by the Data Framework.
    /// </summary>
    public class DataSourceException : Exception
    {
        /// <summary>
        /// Represents the <see cref="DataSourceException"/> codes.
        /// </summary>
        public enum Codes
        {
            /// <summary>
            /// General error.
            /// </summary>
            General,
            /// <summary>
            /// Unable to create connection error.
            /// </summary>
            UnableToCreateConnection,
            /// <summary>
            /// Unable to open connection error.
            /// </summary>
            UnableToOpenConnection,
            /// <summary>
            /// Execute query error.
            /// </summary>
            ExecuteQueryError,
            /// <summary>
            /// Invalid connection string error.
            /// </summary>
            InvalidConnectionString,
            /// <summary>
            /// Unable to create command error.
            /// </summary>
            UnableToCreateCommand,
            /// <summary>
            /// Unable to retrieve schema error.
            /// </summary>
            UnableToRetreiveSchema,
            /// <summary>
            /// Schema provider unavailable error.
            /// </summary>
            SchemaProviderUnavaliable,
        }

        /// <summary>
        /// The exception code.
        /// </summary>
        public Codes Code { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public DataSourceException(string message) : base(message) 
        {
            // A message-only exception always carries the General code.
            Code = Codes.General;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceException"/> class.
        /// </summary>
        /// <param name="code"><see cref="DataSourceException.Codes"/> values.</param>
        public DataSourceException(Codes code) {
            // No message is passed to the base class here, so the text is the default exception
            // message and only the code tells the cause.
            Code = code;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceException"/> class.
        /// </summary>
        /// <param name="code"><see cref="DataSourceException.Codes"/> values.</param>
        /// <param name="message">Error message.</param>
        public DataSourceException(Codes code, string message) : base(message) {
            Code = code;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceException"/> class.
        /// </summary>
        /// <param name="code"><see cref="DataSourceException.Codes"/> values.</param>
        /// <param name="innerException">The <see cref="System.Exception"/> exception that is the cause of the current <see cref="DataSourceException"/> exception.</param>
        public DataSourceException(Codes code, Exception innerException) : base(innerException.Message, innerException) {
            Code = code;
        }
    }
}
