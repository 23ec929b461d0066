/*
 * Exception type that only forwards to Exception's constructors, including the protected
 * serialization constructor used when an instance is deserialized. It declares no data or
 * behaviour of its own.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public class InvalidLengthException : Exception
    {
        public InvalidLengthException()
        {
        }

        public InvalidLengthException(string message)
            : base(message)
        {
        }

        public InvalidLengthException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected InvalidLengthException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
