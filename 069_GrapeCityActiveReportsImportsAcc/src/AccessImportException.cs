using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Imports.Access
{
    /// <summary>
    /// The exception that is throwned when there is problem to convert report form MS Access to ActiveReports. 
    /// </summary>
    [Serializable]
    public class AccessImportException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the AccessImportException
        /// class with a specified error message.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        internal AccessImportException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AccessImportException
        /// class with a specified error message and a reference to the
        /// inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that caused the error.</param>
        internal AccessImportException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AccessImportException class 
        /// with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected AccessImportException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
