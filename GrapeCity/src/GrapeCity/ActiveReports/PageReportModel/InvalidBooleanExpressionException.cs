/*
 * Exception type with the standard constructor set: no arguments, a message, a message with an
 * inner exception, and the protected constructor that rebuilds an instance from SerializationInfo.
 * It adds no members of its own.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public class InvalidBooleanExpressionException : Exception
    {
        public InvalidBooleanExpressionException()
        {
        }

        public InvalidBooleanExpressionException(string message)
            : base(message)
        {
        }

        public InvalidBooleanExpressionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected InvalidBooleanExpressionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
