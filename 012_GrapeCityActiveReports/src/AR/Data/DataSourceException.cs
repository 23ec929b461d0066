/*
 * Defines the exception the data layer raises for data source failures, pairing a message with a
 * Codes value that classifies the failure; constructors given no code use General.
 */
using GrapeCity.ActiveReports.AR.Data;
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.AR.Data
{
    [Serializable]
    public class DataSourceException : Exception
    {
        public enum Codes
        { 
            General=0,
            UnableToCreateConnection,
            UnableToOpenConnection,
            ExecuteQueryError,
            InvalidConnectionString,
            UnableToCreateCommand,
            UnableToRetreiveSchema,
            SchemaProviderUnavaliable
        }

        public DataSourceException.Codes Code { get; private set; }

        public DataSourceException(string message) : base(message)
        {
            Code = Codes.General;
        }

        /// <summary>
        /// With no message argument, the base Exception supplies its default message.
        /// </summary>
        public DataSourceException(DataSourceException.Codes code)
        {
            Code = code;
        }

        public DataSourceException(DataSourceException.Codes code, string message):base (message)
        {
            Code = code;
        }

        /// <summary>
        /// The inner exception must not be null, because its Message becomes this exception's
        /// message.
        /// </summary>
        public DataSourceException(DataSourceException.Codes code, Exception innerException) :
            base(innerException.Message, innerException)
        {
            Code = code;
        }

        protected DataSourceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
